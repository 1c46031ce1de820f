/*
 * Builds cabinet archives by calling the Windows File Compression Interface (FCI) in cabinet.dll
 * through P/Invoke. The FCI context is created lazily from CabInfo on the first AddFile,
 * FlushFolder or FlushCabinet. FlushCabinet writes the archive and then disposes the context. FCI
 * never touches files directly: it calls back into this class for memory, open, read, write, seek,
 * close, delete and temp names. Each opened stream is stored under a small integer that is handed
 * back to FCI as its file handle. Status and placement callbacks are relayed as events whose
 * Result lets a handler abort or resize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Sharp.RenbeTix.SHPenControl.CabLib
{
	/// <summary>Whether a placed file continues from the previous cabinet.</summary>
	public enum Continuation
	{
		Start = 0,
		Continued = 1
	}

	/// <summary>Cabinet parameters (the FCI CCAB structure).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class CabInfo
	{
		public int MaxCabinetSize;
		public int MaxFolderSize;
		public int HeaderReserve;
		public int FolderReserve;
		public int DataReserve;
		public int CabinetNumber;
		public int DiskNumber;
		public int FailOnIncompressible;
		public short SetId;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string DiskName = string.Empty;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string CabName = string.Empty;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] private string cabPath = string.Empty;

		/// <summary>Output folder; FCI expects it to end with a separator.</summary>
		public string CabPath
		{
			get { return cabPath; }
			// Appends a backslash when one is missing, so "out" becomes "out\". A null or empty
			// value is stored as given.
			set { cabPath = string.IsNullOrEmpty(value) || value.EndsWith("\\") ? value : value + "\\"; }
		}
	}

	/// <summary>Error information filled by FCI (the ERF structure).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public class CabError
	{
		public int ErrorCode;
		public int ErrorType;
		public int HasError;
	}

	/// <summary>FDI notification block (FDINOTIFICATION).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public class FdiNotification
	{
		public int cb;
		public IntPtr psz1;
		public IntPtr psz2;
		public IntPtr psz3;
		public IntPtr UserData;
		public IntPtr hf;
		public short date;
		public short time;
		public short attribs;
		public short setID;
		public short iCabinet;
		public short iFolder;
		public int fdie;
	}

	/// <summary>FDI decrypt block (FDIDECRYPT).</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct FdiDecrypt
	{
		public FdiDecryptType DecryptType;
		public IntPtr UserData;
		public IntPtr Data;
		public int DataSize;
		public int Flags;
	}

	public class ProgressEventArgs : EventArgs
	{
		public object UserData { get; internal set; }
		/// <summary>FileAdded: compressed size of the block.</summary>
		public int CompressedBlockSize { get; internal set; }
		/// <summary>FileAdded: uncompressed size of the block.</summary>
		public int UncompressedBlockSize { get; internal set; }
		/// <summary>FolderComplete: bytes copied so far.</summary>
		public int FolderBytesCopied { get; internal set; }
		/// <summary>FolderComplete: size of the folder.</summary>
		public int FolderSize { get; internal set; }
		/// <summary>-1 aborts; for CabinetComplete, a new cabinet size.</summary>
		public int Result { get; set; }
	}

	public class FilePlacedEventArgs : EventArgs
	{
		public Continuation Continuation { get; internal set; }
		/// <summary>-1 aborts.</summary>
		public int Result { get; set; }
	}

	/// <summary>Arguments of NextCabinetEventHandler; a cabinet made here never spans a next one.</summary>
	public class NextCabinetEventArgs : EventArgs
	{
	}

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFilePlacedDelegate([In, Out] CabInfo cabInfo, [MarshalAs(UnmanagedType.LPStr)] string fileName, int fileSize, bool continuation, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileReadDelegate(IntPtr hf, [Out] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer, int cb, ref int err, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool FciGetNextCabinetDelegate([In, Out] CabInfo cabInfo, int previousCabinetSize, IntPtr userData);

	/// <summary>
	/// Builds cabinet files through Windows' File Compression Interface in cabinet.dll. Files are
	/// handed to FCI by path; the callbacks keep FCI's file handles as managed streams.
	/// </summary>
	public class CabCompressor : IDisposable
	{
		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCICreate")]
		static extern IntPtr FCICreate([In, Out] CabError erf, FciFilePlacedDelegate fnFilePlaced, FciMemAllocDelegate fnAlloc,
			FciMemFreeDelegate fnFree, FciFileOpenDelegate fnOpen, FciFileReadDelegate fnRead, FciFileWriteDelegate fnWrite,
			FciFileCloseDelegate fnClose, FciFileSeekDelegate fnSeek, FciFileDeleteDelegate fnDelete,
			FciGetTempFileDelegate fnTempFile, [In, Out] CabInfo ccab, IntPtr userData);
		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIAddFile", CharSet = CharSet.Ansi)]
		static extern bool FCIAddFile(IntPtr hfci, string sourceFile, string fileName, bool execute,
			FciGetNextCabinetDelegate fnNextCabinet, FciStatusDelegate fnStatus, FciGetOpenInfoDelegate fnOpenInfo, short compression);
		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIFlushFolder")]
		static extern bool FCIFlushFolder(IntPtr hfci, FciGetNextCabinetDelegate fnNextCabinet, FciStatusDelegate fnStatus);
		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIFlushCabinet")]
		static extern bool FCIFlushCabinet(IntPtr hfci, bool getNextCab, FciGetNextCabinetDelegate fnNextCabinet, FciStatusDelegate fnStatus);
		[DllImport("cabinet.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "FCIDestroy")]
		static extern bool FCIDestroy(IntPtr hfci);

		public event FilePlacedEventHandler FilePlaced;
		public event ProgressEventHandler FileAdded;
		public event ProgressEventHandler FolderComplete;
		public event ProgressEventHandler CabinetComplete;

		public object UserData { get; set; }
		public CabInfo CabInfo { get; private set; }

		readonly CabError error = new CabError();
		/// <summary>
		/// Maps the integer handles given to FCI to the streams behind them. Entries are removed in
		/// OnClose, and any left over are closed in Dispose.
		/// </summary>
		readonly Dictionary<int, Stream> streams = new Dictionary<int, Stream>();
		/// <summary>
		/// Starts at 1 so no stream handle is 0, and -1 stays free to report a failed open.
		/// </summary>
		int nextHandle = 1;
		IntPtr context = IntPtr.Zero;

		// Kept in fields so the collector does not free delegates FCI still calls.
		readonly FciFilePlacedDelegate filePlaced;
		readonly FciMemAllocDelegate memAlloc;
		readonly FciMemFreeDelegate memFree;
		readonly FciFileOpenDelegate fileOpen;
		readonly FciFileReadDelegate fileRead;
		readonly FciFileWriteDelegate fileWrite;
		readonly FciFileCloseDelegate fileClose;
		readonly FciFileSeekDelegate fileSeek;
		readonly FciFileDeleteDelegate fileDelete;
		readonly FciGetTempFileDelegate tempFile;
		readonly FciGetNextCabinetDelegate nextCabinet;
		readonly FciStatusDelegate status;
		readonly FciGetOpenInfoDelegate openInfo;

		public CabCompressor()
		{
			CabInfo = new CabInfo();
			filePlaced = OnFilePlaced;
			// Native memory requested by FCI is served from the process heap and released by the
			// matching free callback.
			memAlloc = cb => Marshal.AllocHGlobal(cb);
			memFree = mem => Marshal.FreeHGlobal(mem);
			fileOpen = OnOpen;
			fileRead = OnRead;
			fileWrite = OnWrite;
			fileClose = OnClose;
			fileSeek = OnSeek;
			fileDelete = OnDelete;
			tempFile = OnTempFile;
			nextCabinet = OnNextCabinet;
			status = OnStatus;
			openInfo = OnOpenInfo;
		}

		IntPtr Context
		{
			get
			{
				if (context == IntPtr.Zero)
				{
					// CabInfo is handed over when the context is created, so its fields must be
					// set before the first call that reaches this property.
					context = FCICreate(error, filePlaced, memAlloc, memFree, fileOpen, fileRead, fileWrite, fileClose, fileSeek, fileDelete, tempFile, CabInfo, IntPtr.Zero);
					if (context == IntPtr.Zero)
						throw new IOException("FCICreate failed: " + error.ErrorCode);
				}
				return context;
			}
		}

		/// <summary>Adds a file under the name it gets in the cabinet.</summary>
		public void AddFile(string sourceFile, string nameInCabinet, bool execute, FciCompression compression)
		{
			// On failure FCI fills the error structure, and its code is carried in the IOException
			// message.
			if (!FCIAddFile(Context, sourceFile, nameInCabinet, execute, nextCabinet, status, openInfo, (short)compression))
				throw new IOException("FCIAddFile failed: " + error.ErrorCode);
		}

		public void FlushFolder()
		{
			if (!FCIFlushFolder(Context, nextCabinet, status))
				throw new IOException("FCIFlushFolder failed: " + error.ErrorCode);
		}

		/// <summary>Writes the cabinet and ends this compressor's context.</summary>
		public void FlushCabinet()
		{
			// false tells FCI not to continue into a following cabinet.
			if (!FCIFlushCabinet(Context, false, nextCabinet, status))
				throw new IOException("FCIFlushCabinet failed: " + error.ErrorCode);
			// After this the context is gone. A later AddFile would create a fresh context and
			// start a new cabinet.
			Dispose();
		}

		public void Dispose()
		{
			if (context != IntPtr.Zero)
			{
				// Destroyed before the streams are closed, and reset so a second Dispose does
				// nothing.
				FCIDestroy(context);
				context = IntPtr.Zero;
			}
			foreach (var s in streams.Values) s.Dispose();
			streams.Clear();
		}

		int OnFilePlaced(CabInfo cab, string fileName, int fileSize, bool continuation, IntPtr pv)
		{
			var e = new FilePlacedEventArgs { Continuation = continuation ? Continuation.Continued : Continuation.Start };
			if (FilePlaced != null) FilePlaced(this, e);
			// Result stays 0 unless a handler sets it. Returning -1 makes FCI abort.
			return e.Result;
		}

		int OnStatus(FciStatus type, int cb1, int cb2, IntPtr pv)
		{
			var e = new ProgressEventArgs { UserData = UserData };
			switch (type)
			{
				case FciStatus.File:
					e.CompressedBlockSize = cb1;
					e.UncompressedBlockSize = cb2;
					if (FileAdded != null) FileAdded(this, e);
					break;
				case FciStatus.Folder:
					e.FolderBytesCopied = cb1;
					e.FolderSize = cb2;
					if (FolderComplete != null) FolderComplete(this, e);
					break;
				case FciStatus.Cabinet:
					// For a finished cabinet, cb2 is the size FCI proposes. Presetting Result to
					// it means a handler that does nothing keeps that size.
					e.Result = cb2;
					if (CabinetComplete != null) CabinetComplete(this, e);
					// A handler that sets Result to 0 also gets the proposed size back; any other
					// value replaces it.
					return type == FciStatus.Cabinet && e.Result == 0 ? cb2 : e.Result;
			}
			return e.Result;
		}

		/// <summary>No next cabinet: one cabinet holds everything (MakeCab sets a size that is never reached).</summary>
		bool OnNextCabinet(CabInfo cab, int previousSize, IntPtr pv)
		{
			// Refusing every next cabinet keeps all files in a single archive.
			return false;
		}

		IntPtr Add(Stream s)
		{
			int handle = nextHandle++;
			streams[handle] = s;
			return new IntPtr(handle);
		}

		IntPtr OnOpen(string fileName, int oflag, int pmode, ref int err, IntPtr pv)
		{
			try
			{
				// _O_CREAT 0x100, _O_TRUNC 0x200, _O_WRONLY 1, _O_RDWR 2
				FileMode mode = (oflag & 0x100) != 0 ? ((oflag & 0x200) != 0 ? FileMode.Create : FileMode.OpenOrCreate) : FileMode.Open;
				// For example, oflag 0x302 (create, truncate, read/write) gives FileMode.Create
				// with ReadWrite, and oflag 0 gives Open with Read.
				System.IO.FileAccess access = (oflag & 3) == 0 ? System.IO.FileAccess.Read : ((oflag & 3) == 1 ? System.IO.FileAccess.Write : System.IO.FileAccess.ReadWrite);
				// ReadWrite sharing lets FCI open the same file again, for example a temp file,
				// while an earlier handle is still open.
				return Add(new FileStream(fileName, mode, access, FileShare.ReadWrite));
			}
			catch (Exception)
			{
				err = Marshal.GetLastWin32Error();
				// -1 is the failure handle FCI checks for. err carries the last Win32 error value.
				return new IntPtr(-1);
			}
		}

		IntPtr OnOpenInfo(string fileName, ref short date, ref short time, ref short attribs, ref int err, IntPtr pv)
		{
			try
			{
				var info = new FileInfo(fileName);
				DateTime t = info.LastWriteTime;
				// Packs the time stamp in MS-DOS date format: years since 1980 in the high bits,
				// month in bits 5 to 8, day in the low 5 bits.
				date = (short)(((t.Year - 1980) << 9) | (t.Month << 5) | t.Day);
				// DOS time keeps seconds in 2-second steps, so 13:45:30 packs as
				// (13<<11)|(45<<5)|15 = 28079.
				time = (short)((t.Hour << 11) | (t.Minute << 5) | (t.Second / 2));
				// Only the read-only, hidden, system and archive bits are kept for the cabinet
				// entry.
				attribs = (short)(info.Attributes & (FileAttributes.ReadOnly | FileAttributes.Hidden | FileAttributes.System | FileAttributes.Archive));
				return Add(new FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read, FileShare.Read));
			}
			catch (Exception)
			{
				err = 2;
				return new IntPtr(-1);
			}
		}

		int OnRead(IntPtr hf, byte[] buffer, int cb, ref int err, IntPtr pv)
		{
			// Returns the number of bytes actually read, which is 0 at end of file.
			try { return streams[hf.ToInt32()].Read(buffer, 0, cb); }
			catch (Exception) { err = 5; return -1; }
		}

		int OnWrite(IntPtr hf, byte[] buffer, int cb, ref int err, IntPtr pv)
		{
			// The whole buffer is written, so the full count cb is reported back on success.
			try { streams[hf.ToInt32()].Write(buffer, 0, cb); return cb; }
			catch (Exception) { err = 5; return -1; }
		}

		int OnClose(IntPtr hf, ref int err, IntPtr pv)
		{
			Stream s;
			// An unknown handle is reported as an error instead of throwing inside a native
			// callback.
			if (streams.TryGetValue(hf.ToInt32(), out s))
			{
				s.Dispose();
				streams.Remove(hf.ToInt32());
				return 0;
			}
			err = 6;
			return -1;
		}

		int OnSeek(IntPtr hf, int dist, int seektype, ref int err, IntPtr pv)
		{
			// FCI's seek types 0, 1 and 2 line up with SeekOrigin Begin, Current and End. The new
			// position is returned as an int.
			try { return (int)streams[hf.ToInt32()].Seek(dist, (SeekOrigin)seektype); }
			catch (Exception) { err = 5; return -1; }
		}

		int OnDelete(string fileName, ref int err, IntPtr pv)
		{
			try { File.Delete(fileName); return 0; }
			catch (Exception) { err = 5; return -1; }
		}

		bool OnTempFile(IntPtr tempName, int cbTempName, IntPtr pv)
		{
			string name = Path.GetTempFileName();
			// GetTempFileName creates an empty file to reserve the name. Deleting it leaves a
			// unique name that FCI then creates itself.
			File.Delete(name);
			byte[] bytes = Encoding.Default.GetBytes(name + "\0");
			// The ANSI bytes include the terminating zero. If they do not fit the buffer FCI
			// supplied, false is returned and nothing is copied.
			if (bytes.Length > cbTempName) return false;
			Marshal.Copy(bytes, 0, tempName, bytes.Length);
			return true;
		}
	}
}
