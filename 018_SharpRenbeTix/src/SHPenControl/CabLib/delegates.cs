using System;
using System.Runtime.InteropServices;

namespace Sharp.RenbeTix.SHPenControl.CabLib
{
#region Delegates
	/// <summary>
	///     Represents the method that will handle one of the Sharp.RenbeTix.SHPenControl.CabLib event.
	/// </summary>
	public delegate void FilePlacedEventHandler(object sender, FilePlacedEventArgs e);

	/// <summary>
	///     Represents the method that will handle the Sharp.RenbeTix.SHPenControl.CabLib event.
	/// </summary>
	public delegate void NextCabinetEventHandler(object sender, NextCabinetEventArgs e);

	/// <summary>
	///     Represents the method that will handle the Sharp.RenbeTix.SHPenControl.CabLib event.
	/// </summary>
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileCloseDelegate(IntPtr hf, ref int err, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileDeleteDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, ref int err,
		IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FciFileOpenDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, int oflag, int pmode,
		ref int err, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileSeekDelegate(IntPtr hf, int dist, int seektype, ref int err, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciFileWriteDelegate(IntPtr hf, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] buffer, int cb, ref int err,
		IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FciGetOpenInfoDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, ref short rDate,
		ref short rTime, ref short attribs, ref int err, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate bool FciGetTempFileDelegate(IntPtr tempName, int cbTempName, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FciMemAllocDelegate(int cb);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FciMemFreeDelegate(IntPtr memory);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FciStatusDelegate(FciStatus typeStatus, int cb1, int cb2, IntPtr userData);

	/// <summary>
	///     internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiDecryptDelegate(ref FdiDecrypt fdid);

	/// <summary>
	/// Order matters: values are passed to native code by position, so reordering changes what the
	/// callback receives.
	/// </summary>
	public enum FdiDecryptType
	{
		NewCabinet,
		NewFolder,
		Decrypt
	}

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiFileCloseDelegate(IntPtr hf);

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FdiFileOpenDelegate([MarshalAs(UnmanagedType.LPStr)] string fileName, int oflag, int pmode);

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiFileSeekDelegate(IntPtr hf, int dist, int seektype);

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiFileWriteDelegate(IntPtr hf, [In] [MarshalAs(UnmanagedType.LPArray, ArraySubType=UnmanagedType.U1, SizeParamIndex=2)] byte[] buffer,
		int cb);

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr FdiMemAllocDelegate(int numBytes);

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void FdiMemFreeDelegate(IntPtr mem);

	/// <summary>
	///     Notification types passed to an FDI client notification function.
	/// </summary>
	public enum FdiNotificationType
	{
		/// <summary>
		/// Order matters: native code sends these as plain integers starting at zero, so members
		/// must not be reordered or inserted.
		/// </summary>
		CabinetInfo,
		PartialFile,
		CopyFile,
		CloseFileInfo,
		NextCabinet,
		Enumerate
	}

	/// <summary>
	///     Internal delegate definition for Sharp.RenbeTix.SHPenControl.CabLib.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate int FdiNotifyDelegate(FdiNotificationType fdint, FdiNotification fdin);
#endregion
}
