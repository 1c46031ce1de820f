/*
 * Enumerates print options. ColorTypes, DuplexTypes and NUpTypes start at one, OrientationTypes
 * starts at zero, and PositionTypes keeps zero for None.
 */
using System.Drawing;
using System.Media;
using System.Windows.Media;

namespace Sharp.RenbeTix.SHPenExternal.Print
{
	public enum ColorTypes
	{
		Color = 1,
		Monochrome = 2
	}

	public enum DuplexTypes
	{
		Simplex = 1,
		Horizontal = 2,
		Vertical = 3
	}

	public enum NUpTypes
	{
		Normal = 1,
		TwoUp = 2,
		/// <summary>
		/// FourUp is 3, not 4, so the value is an ordinal rather than a pages-per-sheet count.
		/// </summary>
		FourUp = 3
	}

	public enum OrientationTypes
	{
		Horizontal,
		Vertical
	}
	
	public enum PositionTypes
	{
		None = 0,
		CenterTop = 1,
		CenterBottom = 2,
		LeftTop = 3,
		LeftBottom = 4,
		RightTop = 5,
		RightBottom = 6
	}
}
