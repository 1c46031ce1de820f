/*
 * Describes a shape object on a page: the figure kind, outline and fill colors, line thickness, a
 * dash pattern list and optional strokes, layered on BaseData's placement fields. Lists and colors
 * are stored as the same instances that were passed in.
 */
using System;
using System.Windows;
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class FigureData : BaseData
{
    public FigureTypes Figuretype;
    public ColorData LineColor;
    public ColorData FillColor;
    public double Thickness;
    public List<double> StyleMiddle;
    public StrokeData Strokes;

    public FigureData(
		Rect rect, 
		Dimension mag, 
		double rotate, 
		double opacity, 
		int order, 
		long createdate, 

        FigureTypes type,
		ColorData lineColor, 
		ColorData fillColor, 
		double thickness,
		List<double> styleMiddle,
		StrokeData strokes )
		: base( rect, mag, rotate, opacity, order, createdate )
    {
        Figuretype = type;
        LineColor = lineColor;
        FillColor = fillColor;
        Thickness = thickness;
        StyleMiddle = styleMiddle;
        Strokes = strokes;
    }
}

}
