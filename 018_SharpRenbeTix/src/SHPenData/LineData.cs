/*
 * Describes a line object on a page: its color, its thickness, start and end point styles such as
 * arrow heads, and a dash pattern list for the middle. These are layered on BaseData's placement
 * fields, and values are stored exactly as passed.
 */
using System;
using System.Windows;
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class LineData : BaseData
{
    public ColorData LineColor;
    public double Thickness;
    public PointStyleTypes StyleStart;
    public List<double> StyleMiddle;
    public PointStyleTypes StyleEnd;

    public LineData( 
		Rect rect, 
		Dimension mag, 
		double rotate, 
		double opacity, 
		int order, 
		long createdate, 

		ColorData lineColor, 
		double thickness, 
		PointStyleTypes styleStart,
		List<double> styleMiddle,
		PointStyleTypes styleEnd )
        : base( rect, mag, rotate, opacity, order, createdate )
    {
        LineColor = lineColor;
        Thickness = thickness;
        StyleStart = styleStart;
        StyleMiddle = styleMiddle;
        StyleEnd = styleEnd;
    }
}

}
