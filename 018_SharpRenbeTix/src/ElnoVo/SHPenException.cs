/*
 * Defines the library's error exception, where each error code maps to a fixed message and every
 * constructor logs that message on a background task. Get turns any exception into this type. It
 * logs the exception and maps out-of-memory and access-denied errors to matching codes, unwraps
 * reflection-invocation wrappers, and falls back to System. A static event lets code announce that
 * data identified by an ID should be reverted.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Sharp.RenbeTix.ElnoVo {
	[Serializable]
	public class SHPenException : Exception {

		public enum Errors {
			System = 1,
			NotSupported,
			Parameter,
			FileNotFound,
			FileFormat,
			FileAccess,
			FileLock,
			DBAccess,
			DBVersionUnknown,
			RecognitionInitialize,
			UnRecognition,
			ObjectCountOver,
			ImageObjectCountOver,
			PageCountOver,
			Xml,
			OutOfMemory,
			StickyNoteCountOver,
			None,
		}
		private Errors _error;
		public Errors ErrorCode
		{
			get
			{
				return _error;
			}
		}
		/// <summary>
		/// Constructors index this table directly, so each Errors value needs an entry or
		/// construction throws KeyNotFoundException.
		/// </summary>
		private static Dictionary<Errors, string> ErrorMessage = new Dictionary<Errors, string>() {
			{Errors.System, "system error."},
			{Errors.NotSupported, "not supported."},
			{Errors.Parameter, "parameter error."},
			{Errors.FileNotFound, ":file not found."},
			{Errors.FileFormat, "file format error."},
			{Errors.FileAccess, "file access error."},
			{Errors.FileLock, "file lock error."},
			{Errors.DBAccess, "db access error."},
			{Errors.DBVersionUnknown, "db version unknown."},
			{Errors.RecognitionInitialize, "the ink recognizer could not be loaded."},
			{Errors.UnRecognition, "recognition error."},
			{Errors.ObjectCountOver, "object count over."},
			{Errors.ImageObjectCountOver, "image object count over."},
			{Errors.PageCountOver, "page count over."},
			{Errors.Xml, "xml error."},
			{Errors.OutOfMemory, "out of memory error."},
			{Errors.StickyNoteCountOver, "sticky note page count over."},
			{Errors.None, "none."},
		};
		private const string Separater = "-------------------------------------";

		private static string GetExceptionTitle(string title)
		{
			// For title "x" this yields a newline, the dash line, a newline, "x", a newline and
			// the dash line, which frames the title in the log.
			return Environment.NewLine + Separater + Environment.NewLine + title + Environment.NewLine + Separater;
		}
		private void NewException(string message = null)
		{
			// The task is not awaited and any logging exception is swallowed, so logging can never
			// make construction fail.
			var task = Task.Factory.StartNew(() => {
						try {
							SHPenUtility.Logger.Exception(GetExceptionTitle(this.Message));
						} catch { }
					});
		}

		public SHPenException() {
			NewException();
		}
		public SHPenException(Errors error) 
			: base(ErrorMessage[error]) {
			_error = error;
			NewException();
		}

		public SHPenException(Errors error, Exception innerException)
			: base(ErrorMessage[error], innerException) {
			// The wrapped exception's type, message and details are logged at once, before the
			// background log of this exception's own message.
			SHPenUtility.Logger.Exception(GetExceptionTitle(innerException.GetType() + ":" + innerException.Message));
			SHPenUtility.Logger.Exception(innerException);
			_error = error;
			NewException();
		}
		public static Exception Get(Exception e) {
			try{
				Exception shpenEx;
				// Its message was logged at construction, so only the stack trace is added and the
				// same instance is returned.
				if(e is SHPenException){
					shpenEx = e as SHPenException;
					SHPenUtility.Logger.Exception(Environment.NewLine + e.StackTrace);
				}else {
					SHPenUtility.Logger.Exception(GetExceptionTitle(e.GetType() + ":" + e.Message));
					SHPenUtility.Logger.Exception(e);
					if (e is OutOfMemoryException) {
						shpenEx = new SHPenException(Errors.OutOfMemory);
					} else if (e is UnauthorizedAccessException) {
						shpenEx = new SHPenException(Errors.FileAccess);
					} else if (e is System.Reflection.TargetInvocationException && e.InnerException != null) {
						// Recurses on the wrapped exception, so an invocation wrapper around
						// UnauthorizedAccessException yields FileAccess.
						shpenEx = Get(e.InnerException);
					} else {
						shpenEx = new SHPenException(Errors.System);
					}
				}
				return shpenEx;
			}catch{
				// If logging or mapping throws, the original exception is returned so it is not
				// lost.
				return e;
			}
			
		}

		internal enum RevertType {
			DeleteData,
		}

		/// <summary>
		/// Handlers receive the exception, possibly null, as sender; with no subscriber a push does
		/// nothing.
		/// </summary>
		internal static System.EventHandler<RevertEventArgs> RevertException;
		internal void PushRevert(SHPenData.ID id, RevertType type) {
			PushRevert(id, type, this);
		}
		internal static void PushRevert(SHPenData.ID id, RevertType type, Exception e = null) {
			try {
				if (RevertException != null) {
					RevertException(e, new RevertEventArgs(id, type));
				}
			} catch (Exception ex) {
				// A handler's failure is converted through Get, so callers mostly see this type.
				throw Get(ex);
			}
		}

		/// <summary>
		/// Only the base exception data is serialized; _error is not added to info.
		/// </summary>
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}
	}
}
