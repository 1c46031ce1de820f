namespace Sharp.RenbeTix.SHPenData.Types
{
	/// <summary>
	/// Most enums in this file start at one, so a zero value means unset.
	/// </summary>
	public enum AlignTypes
	{
		Horizontal = 1,
		Vertical
	}

	public enum BackgroundTypes
	{
		White = 1,
		Transparent
	}

	public enum ClipboardDataTypes
	{
		None = 0,
		Object = 1,
		Page,
		Text,
		Bitmap
	}

	public enum FigureTypes
	{
		Unknown,
		Circle,
		Square,
		Triangle1,
		Triangle2,
		Rhombus,
		Trapezoid,
		Parallelogram,
		RoundedRectangle,
		FigureRecognition
	}

	/// <summary>
	/// Tif and Tiff are mixed case unlike the others; string comparisons against them must be case
	/// insensitive or they will not match.
	/// </summary>
	public struct FileTypeString
	{
		public const string Unknown = "UNKNOWN";
		public const string Sws = "SWS";
		public const string Pdf = "PDF";
		public const string Bmp = "BMP";
		public const string Jpeg = "JPEG";
		public const string Jpg = "JPG";
		public const string Png = "PNG";
		public const string Tif = "Tif";
		public const string Tiff = "Tiff";
		public const string Swsx = "SWSX";
		public const string Swso = "SWSO";
		public const string Pmdb = "PMDB";
	}

	/// <summary>
	/// Tiff is last, so Tif and Tiff map to one value; Jpg has no value of its own apart from Jpeg.
	/// </summary>
	public enum FileTypes
	{
		Unknown = -1,
		Sws = 1,
		Pdf,
		Bmp,
		Jpeg,
		Png,
		Swsx,
		Swso,
		Pmdb,
		Tiff
	}

	public enum FitTypes
	{
		NONE,
		Center,
		FitSheet,
		Arrange,
		Horizontal,
		Vertical
	}

	public enum PenTypes
	{
		Normal = 1,
		Stylus,
		Brush,
		Marker,
		Figure
	}

	public enum NoteTypes
	{
		Unknown,
		Swsx,       //	Beldera paper sheet files (.swsx)
		Sws,        //	Beldera journal files (.sws)
		Pdf,        //	Adobe PDF (.pdf)
		Image,      //	Standard image formats (.bmp, .png, .jpeg, .jpg, .tiff, .tif)
		Word,       //	MS-Word 2007[x] formats (.docx, .docm, .dotx, .dotm)
		Excel,      //	MS-Excel 2007[x] formats (.xlsx, .xlsm, .xltx, .xltm)
		PowerPoint  //	MS-PowerPoint 2007[x] formats (.pptx, .pptm, .potx, .potm)
	}

	public enum ObjectTypes
	{
		Pen = 1,
		Line,
		Text,
		Image,
		Figure,
		Group,
		/// <summary>
		/// Text taken from handwriting; searched together with Text.
		/// </summary>
		ExtractedText
	}

	/// <summary>
	/// None is -1 so Open is zero and the default value.
	/// </summary>
	public enum OpenTypes
	{
		/// <summary>
		/// Undefined file type.
		/// </summary>
		None    = -1,
		/// <summary>
		/// Open new file. Current page will be replaced.
		/// </summary>
		Open    = 0,
		/// <summary>
		/// Import all pages from other file.
		/// </summary>
		Import,
		/// <summary>
		/// Import top page of other file.
		/// </summary>
		Add
	}

	public enum OrderTypes
	{
		Forefront = 1,
		Front,
		Rear,
		Rearmost
	}

	/// <summary>
	/// Unknown is zero and Flat is set to one; Arrow2 and Square are ordered unlike
	/// DrawingPointStyle.
	/// </summary>
	public enum PointStyleTypes
	{
		Unknown,
		Flat = 1,
		Arrow1,
		Arrow2,
		Square,
		Rhombus,
		Circle
	}

	public enum NoteSortTypes
	{
		None = 1,
		NameAscending,
		NameDescending,
		ViewDateAscending,
		ViewDateDescending,
		UpdateDateAscending,
		UpdateDateDescending
	}

	public enum StyleMiddle
	{
		Solid,
		Dotted1,
		Dotted2,
		Broken1,
		Dashed1,
		Broken2,
		Dashed2,
		Chain
	}

	public enum SortTypes
	{
		None = 1,
		Ascending,
		Descending
	}

	/// <summary>
	/// Values of PageData.PageType (an int column of the page tables): 0 a normal page, 1 a sticky note.
	/// </summary>
	public static class PageTypes
	{
		public const int Normal = 0;
		public const int StickyNote = 1;
	}

	/// <summary>
	/// Fit types of a page background as the note defaults compare them. Decimation is the fit that
	/// keeps no background image, which FitTypes calls NONE.
	/// </summary>
	public static class BackgroundFitTypes
	{
		public const FitTypes Decimation = FitTypes.NONE;
	}
}
