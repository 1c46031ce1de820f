/*
 * Enumerates internal drawing-item options: text alignment, line dash style, line end style,
 * figure shape and sheet element kind, each numbered from zero.
 */
namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
	internal enum DrawTextAlign
	{
		Horizontal,
		Vertical
	}

	internal enum DrawingLineStyle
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

	/// <summary>
	/// Order differs from SHPenData.Types.PointStyleTypes, where Flat starts at one and Arrow2
	/// precedes Square, so convert by name, not by value.
	/// </summary>
	internal enum DrawingPointStyle
	{
		Flat,
		Arrow1,
		Square,
		Arrow2,
		Rhombus,
		Circle
	}

	internal enum DrawingSubType
	{
		Circle,
		Square,
		Triangle,
		Rhombus,
		Triangle2,
		Trapezoid,
		Parallelogram,
		RoundSquare
	}

	internal enum SheetElementType
	{
		Pen,
		Image,
		Line,
		Drawing,
		Text,
		Group
	}
}
