/*
 * Describes a freehand pen object on a page: pen type, color, thickness, text, ink strokes and a
 * curve-fitting flag. GetDrawingAttributes derives WPF ink attributes from these fields.
 * SetStylusTip adjusts the attributes already on each stroke according to the pen type. AddTest
 * fills the strokes with synthetic ink for the serialization check.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;

using Sharp.RenbeTix.SHPenData.Types;
using System.Windows.Media;

namespace Sharp.RenbeTix.SHPenData
{

[Serializable]
internal class PenData : BaseData
{
    public PenTypes PenType;
    public ColorData LineColor;
    public double Thickness;
    public string Text;
    public StrokeData Strokes;
    public bool FitToCurve;

    public PenData(
		Rect rect, 
		Dimension mag, 
		double rotate, 
		double opacity, 
		int order, 
		long createdate, 

		PenTypes type, 
		ColorData lineColor, 
		double thickness,
		string text,
        StrokeData strokes,
        bool fitToCurve)

        : base( rect, mag, rotate, opacity, order, createdate )
    {
        PenType = type;
        LineColor = lineColor;
        Thickness = thickness;
        Text = text;
        Strokes = strokes;
        FitToCurve = fitToCurve;
    }

    public DrawingAttributes GetDrawingAttributes()
    {
        var attr = new DrawingAttributes();
        var color = LineColor.Color;
        // Opacity from 0 to 1 becomes the alpha byte by truncation, so 0.5 gives 127. This
        // replaces the stored color's own alpha.
        byte opacity = (byte)(Opacity * 255.0);
        attr.Color = System.Windows.Media.Color.FromArgb(opacity,color.R, color.G, color.B);
        attr.Height = Thickness;
        attr.Width = Thickness;
        // Markers draw with a rectangular tip and all other types with an ellipse. Only the Stylus
        // type honors pressure here.
        attr.StylusTip = (PenType == PenTypes.Marker ? StylusTip.Rectangle : StylusTip.Ellipse );
        attr.FitToCurve = FitToCurve;
        attr.IgnorePressure = ( PenType == PenTypes.Stylus ? false : true );

        return attr;
    }

    public void AddTest()
    {
        // Adds 100 strokes of 100 points each, with stroke i running straight from (i, 0) to (i,
        // 99). Strokes must not be null.
        for ( int i = 0; i < 100; i++ )
        {
            var col = new StylusPointCollection();
            for ( int j = 0; j < 100; j++ )
            {
                col.Add( new StylusPoint( i, j ) );
            }

            Strokes.Add( new Stroke( new System.Windows.Input.StylusPointCollection( col ) ) );
        }
    }

    /// <summary>マーカーのみ・筆圧が有効であればストロークの傾きを変更する</summary>
    public void SetStylusTip()
    {
        foreach( var stroke in Strokes )
        {
            // マーカーのみの最適化適用判定
            if( PenType == PenTypes.Marker )
            {
                var start = stroke.StylusPoints.First();
                var end = stroke.StylusPoints.Last();
                var dx = end.X - start.X;
                // Rotates the tip to the angle from the first point to the last, so (0,0) to
                // (10,10) gives 45 degrees. Markers also ignore pressure.
                var deg = Math.Atan2( end.Y - start.Y, dx ) * 180 / Math.PI;

                var trans = new Matrix();
                trans.Rotate( deg );
                stroke.DrawingAttributes.StylusTipTransform = trans;
                stroke.DrawingAttributes.IgnorePressure = true;
            }
            // 筆圧の有り無しで Matrix 固定判定
            else if( PenType == PenTypes.Stylus || PenType == PenTypes.Brush )
            {
                // Stylus and Brush strokes honor pressure and Normal strokes ignore it. Any other
                // pen type leaves the stroke's attributes unchanged.
                stroke.DrawingAttributes.IgnorePressure = false; ;
            }
            else if( PenType == PenTypes.Normal )
            {
                stroke.DrawingAttributes.IgnorePressure = true;
            }
        }
    }
}

}
