/*
 * Mirrors the Win32 DEVMODE structure byte for byte through explicit offsets. Strings are Unicode
 * with 32 two-byte characters, so dmDeviceName fills bytes 0–63 and dmSpecVersion starts at 64.
 * Two unions share storage. Bytes 76–91 hold either the printer fields from dmOrientation to
 * dmPrintQuality or the display fields dmPosition, dmDisplayOrientation and dmDisplayFixedOutput,
 * and dmDisplayFlags shares offset 180 with dmNup. The printer fields are private, so other code
 * reaches those bytes only through the display fields. dmFormName spans 102–165, which puts
 * dmLogPixels at 166.
 */
using System.Runtime.InteropServices;

namespace PenSoft
{
	[StructLayout(LayoutKind.Explicit, CharSet = CharSet.Unicode)]
	internal struct DEVMODE
	{
		public const int CCHDEVICENAME = 32;
		public const int CCHFORMNAME = 32;

		[FieldOffset(0)]
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string dmDeviceName;

		[FieldOffset(64)]
		public short dmSpecVersion;

		[FieldOffset(66)]
		public short dmDriverVersion;

		[FieldOffset(68)]
		public short dmSize;

		[FieldOffset(70)]
		public short dmDriverExtra;

		[FieldOffset(72)]
		public DM dmFields;

		[FieldOffset(76)]
		private short dmOrientation;

		[FieldOffset(78)]
		private short dmPaperSize;

		[FieldOffset(80)]
		private short dmPaperLength;

		[FieldOffset(82)]
		private short dmPaperWidth;

		[FieldOffset(84)]
		private short dmScale;

		[FieldOffset(86)]
		private short dmCopies;

		[FieldOffset(88)]
		private short dmDefaultSource;

		[FieldOffset(90)]
		private short dmPrintQuality;

		[FieldOffset(76)]
		public POINTL dmPosition;

		[FieldOffset(84)]
		public int dmDisplayOrientation;

		[FieldOffset(88)]
		public int dmDisplayFixedOutput;

		[FieldOffset(92)]
		public short dmColor;

		[FieldOffset(94)]
		public short dmDuplex;

		[FieldOffset(96)]
		public short dmYResolution;

		[FieldOffset(98)]
		public short dmTTOption;

		[FieldOffset(100)]
		public short dmCollate;

		/// <summary>
		/// The form name begins at 102 in the native layout. A string field cannot sit there (a
		/// reference must be pointer-aligned, or the type does not load), so it is a fixed buffer.
		/// </summary>
		[FieldOffset(102)]
		public unsafe fixed char dmFormName[CCHFORMNAME];

		[FieldOffset(166)]
		public short dmLogPixels;

		[FieldOffset(168)]
		public int dmBitsPerPel;

		[FieldOffset(172)]
		public int dmPelsWidth;

		[FieldOffset(176)]
		public int dmPelsHeight;

		[FieldOffset(180)]
		public int dmDisplayFlags;

		[FieldOffset(180)]
		public int dmNup;

		[FieldOffset(184)]
		public int dmDisplayFrequency;
	}
}
