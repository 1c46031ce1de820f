using System;

namespace Sharp.RenbeTix.SHPenControl.CabLib
{
	/// <summary>
	/// Algorithm bits sit in the low nibble and parameters in higher bits, e.g. Lzx with a window
	/// of 0x10 is 0x03 | (0x10 &lt;&lt; ShiftLzxWindow) = 0x1003.
	/// </summary>
	[Flags]
	public enum FciCompression
	{
		/// <summary>
		/// Masks off algorithm bits.
		/// </summary>
		MaskType        = 0X0F,
		/// <summary>
		/// Archived file is not compressed
		/// </summary>
		None            = 0X00,
		/// <summary>
		/// Deflate (MSZIP) compression used for archived file.
		/// </summary>
		MsZip           = 0X01,
		/// <summary>
		/// Archived file uses Quantum compression. Make sure <see cref="MaskQuantumLevel"/>
		/// and <see cref="MaskQuantumMem"/> are also OR'ed in, since Quantum requires
		/// these values to be sent when creating an archive.
		/// </summary>
		Quantum         = 0X02,
		/// <summary>
		/// LZX compression (32-bit version of LZH compression. Make sure to OR 
		/// <see cref="MaskLzxWindow"/> since this parameter is required by the LZX
		/// algorithm when creating an archive file.
		/// </summary>
		Lzx             = 0X03,
		/// <summary>
		/// Maximum algorithm identifier
		/// </summary>
		Bad             = 0X0F,
		/// <summary>
		/// Masks off LZX parameter bits
		/// </summary>
		MaskLzxWindow   = 0X1F00,
		/// <summary>
		/// LZX window range, already shifted into place: 0x0F to 0x15 before the shift of 8.
		/// </summary>
		LzxWindowLo     = 0x0F00,
		LzxWindowHi     = 0x1500,
		ShiftLzxWindow  = 0X08,
		/// <summary>
		/// Quantum level range 1 to 7, shifted left by 4 into bits 4 to 7.
		/// </summary>
		MaskQuantumLevel= 0X00F0,
		QuantumLevelLo  = 0X0010,
		QuantumLevelHi  = 0X0070,
		ShiftQuantumLevel= 0X04,
		/// <summary>
		/// Shares bits 8 to 12 with MaskLzxWindow, so Quantum memory and LZX window are never set
		/// together.
		/// </summary>
		MaskQuantumMem  = 0X1F00,
		QuantumMemLo    = 0X0A00,
		QuantumMemHi    = 0X1500,
		ShiftQuantumMem = 0X08,
		/// <summary>
		/// Top three bits are reserved and should stay zero.
		/// </summary>
		MaskReserved    = 0XE000, 
	}

	/// <summary>
	///		Represents the FCI error types. Available through the err parameter of
	///		the FCI callback functions. 
	/// </summary>
	public enum FciError
	{
		/// <summary>
		/// No error. Return FCI_ERROR_NONE from fnFCIFilePlaced if
		/// everything is okay and the operation can continue.
		/// </summary>
		None        = 0,
		/// <summary>
		/// Cannot open (but not create) the source file. Bad path?
		/// </summary>
		OpenSrc     = 1,
		/// <summary>
		/// Error reading from the source file during compression read calls.
		/// So, the user file didn't exist or was corrupted.
		/// </summary>
		ReadSrc     = 2,
		/// <summary>
		/// Memory could not be allocated for CabLib. Use the operating system's
		/// GetLastError function to obtain the actual windows error.
		/// </summary>
		AllocFail   = 3,
		/// <summary>
		/// Error creating the temporary file used by CabLib during compression.
		/// Did you specify a valid temporary path in CabInfo?
		/// </summary>
		TempFile    = 4,
		/// <summary>
		/// A compression type other than FciCompression.None, FciCompression.MsZip,
		/// FciCompression.Quantum, or FciCompression.Lzx was specified while creating
		/// an archive.
		/// </summary>
		BadCompressionType = 5,
		/// <summary>
		/// The parameter for the cabinet file to be created either has an invalid
		/// value or is otherwise incorrect. Check that everything is spelled correctly
		/// and in the correct case. Also verify that the CabInfo values are properly set.
		/// </summary>
		CabFile     = 6,
		/// <summary>
		/// The filePlaced function in CabInfo returns 
		/// FciError.UserAbort to stop CabLib from executing.
		/// </summary>
		UserAbort   = 7,
		/// <summary>
		/// Values are the fixed native error codes, so numbers must not change.
		/// </summary>
		MciFail     = 8
	}

	/// <summary>
	///		Enumerates the file types Sharp.RenbeTix.SHPenControl.CabLib passes the file status notification callback.
	/// </summary>
	public enum FciStatus {
		/// <summary>
		/// Sharp.RenbeTix.SHPenControl.CabLib is about to place a file in the cabinet.
		/// </summary>
		File,
		/// <summary>
		/// Sharp.RenbeTix.SHPenControl.CabLib is about to begin a new reservoir block (or part of one) in 
		/// the cabinet.
		/// </summary>
		Folder,
		/// <summary>
		/// Sharp.RenbeTix.SHPenControl.CabLib is about to write cabinet data to the output stream.
		/// </summary>
		Cabinet
	}
}
