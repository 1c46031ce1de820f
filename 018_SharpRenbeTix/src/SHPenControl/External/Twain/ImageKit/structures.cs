/*
 * Declares plain structs for ImageKit TWAIN image metadata, data-source identity and scan
 * settings. None carries a StructLayout attribute, so C# gives them sequential layout, and field
 * order and types fix the marshaled native layout; reordering, inserting or retyping a field
 * shifts every later offset.
 */
using System.Runtime.InteropServices;

namespace Sharp.RenbeTix.SHPenControl.External.Twain.ImageKit
{
	public struct IKIMAGE_INFO
	{
		public short BitCount;
		public short PalCount;
		public short Mask1632;
		public int Xdpi;
		public int Ydpi;
		public int Width;
		public int Height;
		public int WidthByte;
		/// <summary>
		/// In struct marshaling a bool field defaults to a four-byte Win32 BOOL, not one byte.
		/// </summary>
		public bool Gray;
		public int ImageSize;
		public short ImageType;
	}

	public struct IKSCAN_DATASOURCEINFO
	{
		public ushort ProtocolMajor;
		public ushort ProtocolMinor;
		/// <summary>
		/// ByValTStr with SizeConst 34 marshals an inline fixed buffer of 34 characters including
		/// the terminator, so longer text is cut; the following ushort length field is not filled
		/// in by the marshaler.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=34)]
		public string Manufacturer;
		public ushort ManufacturerLen;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=34)]
		public string ProductFamily;
		public ushort ProductFamilyLen;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=34)]
		public string ProductName;
		public ushort ProductNameLen;
		public ushort SourceMajor;
		public ushort SourceMinor;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=34)]
		public string SourceVersionInfo;
		public ushort SourceVersionInfoLen;
	}

	public struct IKSCAN_EXEC
	{
		public ushort seSize;
		public ushort PixelType;
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;
		public int XResolution;
		public int YResolution;
		public float XScaling;
		public float YScaling;
		public ushort BitDepth;
		public short Brightness;
		public short Contrast;
		public float Gamma;
		public short Highlight;
		public short Threshold;
		public short Shadow;
		public short Indicator;
		public short ScanMode;
		/// <summary>
		/// Unlike the fixed buffers in IKSCAN_DATASOURCEINFO, these string fields have no
		/// MarshalAs, so by default they marshal as pointers to separately allocated strings.
		/// </summary>
		public string ScanDsName;
		public ushort UiMode;
		public ushort UnitMode;
		public ushort UnitFlag;
		public short PageCount;
		public ushort Orientation;
		public ushort TransferMode;
		public ushort Compression;
		public ushort PaperSize;
		public ushort BitDepthReduction;
		public string HalfTone;
		public ushort FileFormat;
		public short JpegQuality;
		public string FileName;
		public ushort ImageFilter;
		public ushort NoiseFilter;
		public ushort DropoutColor;
		public ushort BorderDetection;
		public ushort Deskew;
		public ushort ScanningSpeed;
		public ushort MoireFilter;
		public ushort Sharpness;
		public ushort RotateBack;
		public ushort ExtUiMode;
		public ushort DynamicThreshold;
		public float ColorBWRatio;
		public ushort IgnoreBackColor;
	}
}
