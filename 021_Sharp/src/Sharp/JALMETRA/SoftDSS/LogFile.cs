/*
 * Keeps an in-memory list of log entries, each a boxed time value with a message, for a log file
 * whose path is built from a name prefix. Both constructors run LogFileIni, which builds the path,
 * selects UTF-16 encoding and clears both flags. It also creates the empty entry list and a native
 * critical section in unmanaged memory.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace Sharp.JALMETRA.SoftDSS
{
	internal class LogItem
	{
		/// <summary>
		/// Any struct can be passed as the time, for example a DateTime, and it is boxed into the
		/// ValueType field.
		/// </summary>
		public LogItem(ValueType dt, string message)
		{
			logTime = dt;
			logMessage = message;
		}
		public ValueType logTime;		// ログ時間
		public string logMessage;			// ログメッセージ
	}

	internal unsafe partial class LogFile : IDisposable
	{
		public LogFile(string name)
		{
			LogFileIni(name);
		}
		public LogFile()
		{
			LogFileIni("log-");
		}
		public bool OutputLogFlag
		{
			get { return m_fOutputLog; }
			set { m_fOutputLog = value; }
		}
		public bool EndToWriteFlag
		{
			get { return m_fEndToWrite; }
			set { m_fEndToWrite = value; }
		}

		private void LogFileIni(string name)
		{
			// ログファイル名を作成する
			m_logFilePath = makeLogFilePath(name);
			m_logFileEnc = Encoding.GetEncoding("Unicode");
			m_fOutputLog = false;
			m_fEndToWrite = false;
			m_logArray = new List<LogItem>();
			// Memory from AllocHGlobal is not moved by the garbage collector, so this pointer
			// stays valid for native calls. The section must be initialized, as on the next line,
			// before it is entered.
			m_pcsOutput = (_RTL_CRITICAL_SECTION*)Marshal.AllocHGlobal(sizeof(_RTL_CRITICAL_SECTION)).ToPointer();
			InitializeCriticalSection(m_pcsOutput);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool A_0)
		{
			if (!A_0)
			{
				ReleaseUnmanaged();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private static void InitializeCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection)
		{
			Module1.InitializeCriticalSection(lpCriticalSection);
		}

		private string m_logFilePath;
		private Encoding m_logFileEnc;
		private List<LogItem> m_logArray;	// ログ格納用データ
		private _RTL_CRITICAL_SECTION* m_pcsOutput;
		// 各フラグ
		private bool m_fOutputLog;		// ログを出力する
		private bool m_fEndToWrite;		// ログの出力に成功
	}
}
