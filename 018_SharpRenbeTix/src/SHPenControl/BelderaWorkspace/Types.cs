/*
 * Enumerates internal Beldera workspace options for empty values, backgrounds, encoding and
 * formats.
 */
namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace
{
	internal enum AcceptEmpty
	{
		Must,
		Allow,
		Deny
	}

	internal enum BackGroundType
	{
		Image,
		Color,
		Transparent
	}

	internal enum EncodingType
	{
		None,
		Base64
	}

	/// <summary>
	/// None is last here, so an unset ImageFormat defaults to Jpeg rather than None.
	/// </summary>
	internal enum ImageFormat
	{
		Jpeg,
		Png,
		None
	}

	internal enum TextFormat
	{
		Utf8,
		None
	}
}
