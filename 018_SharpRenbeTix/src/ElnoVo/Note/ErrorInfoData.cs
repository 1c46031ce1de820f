using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenControl;

namespace Sharp.RenbeTix.ElnoVo.Note
{
    /// <summary>
    /// Change of contents of NullableTextInfoData
    /// </summary>
    public class NullableTextInfoData
    {
        /// <summary>Text:text</summary>
        public string Text { get; set; }
        /// <summary>Word color:fontColor</summary>
        public System.Nullable<System.Windows.Media.Color> FontColor { get; set; }
        /// <summary>Character font name:fontName</summary>
        public string FontName { get; set; }
        /// <summary>Character size:fontSize</summary>
        public System.Nullable<double> FontSize { get; set; }
        /// <summary>Whether to set Character and width to Bold:fontBold</summary>
        public System.Nullable<bool> FontBold { get; set; }
        /// <summary>Whether it is character italics:fontItalic</summary>
        public System.Nullable<bool> FontItalic { get; set; }
        /// <summary>Whether it is an underline character:fontUnderline</summary>
        public System.Nullable<bool> FontUnderline { get; set; }
        /// <summary>Transmittance:opacity</summary>
        public System.Nullable<double> Opacity { get; set; }
        /// <summary>Background color:backgroundColor</summary>
        public System.Nullable<System.Windows.Media.Color> BackgroundColor { get; set; }
        /// <summary>Position and size:objectRect</summary>
        public System.Nullable<Rect> Rectangle { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public NullableTextInfoData()
        {
            // Every property starts as null, meaning "not specified", so a caller can set only the
            // attributes it wants to change.
            Text = null;
            FontColor = null;
            FontName = null;
            FontSize = null;
            FontBold = null;
            FontItalic = null;
            FontUnderline = null;
            Opacity = null;
            BackgroundColor = null;
            Rectangle = null;
        }

        /// <summary>
        /// Fills every property from the text object, so none stay null. A null source throws a
        /// parameter error.
        /// </summary>
        internal NullableTextInfoData(TextData data)
        {
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            Text = data.Text;
            // Only the Color of each brush is kept, so the brush's other settings are lost.
            FontColor = data.FontColor.Color;
            FontName = data.FontName;
            FontSize = data.FontSize;
            FontBold = data.FontBold;
            FontItalic = data.FontItalic;
            FontUnderline = data.FontUnderline;
            Opacity = data.Opacity;
            BackgroundColor = data.BackgroundColor.Color;
            Rectangle = data.ObjectRect;
        }
    }

    /// <summary>TextConvertInfo Data  of the contents</summary>
    public class TextConvertInfo
    {
        /// <summary>
        /// Holds text properties together with a separate rectangle, so it may differ from
        /// TextProperty.Rectangle.
        /// </summary>
        public TextInfoData TextProperty { get; set; }
        public Rect ObjectRect { get; set; }

        public TextConvertInfo()
        {
        }
        public TextConvertInfo(TextInfoData textProperty, Rect objectRect)
        {
            TextProperty = textProperty;
            ObjectRect = objectRect;
        }
    }

    /// <summary>ImageInfoData  of the contents</summary>
    public class ImageInfoData
    {
        /// <summary>Position and size:objectRect</summary>
        public Rect Rectangle;
        /// <summary>Expansion and contraction rate (horizontal):scaleX</summary>
        public Double ScaleX;
        /// <summary>Expansion and contraction rate (longitudinal direction):scaleY</summary>
        public Double ScaleY;
        /// <summary>Drawn in the crop area and its range (Only the image of the object):trimedRect</summary>
        public Rect TrimedRect;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ImageInfoData(Rect objectRect, double scaleX, double scaleY, Rect trimedRect)
        {
            Rectangle = objectRect;
            ScaleX = scaleX;
            ScaleY = scaleY;
            TrimedRect = trimedRect;
        }

        /// <summary>
        /// Copies position, magnification and crop area from the image object. A null source throws
        /// a parameter error.
        /// </summary>
        internal ImageInfoData(ImageData data)
        {
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            Rectangle = data.ObjectRect;
            // The X and Y of Magnification become the horizontal and vertical scale rates.
            ScaleX = data.Magnification.X;
            ScaleY = data.Magnification.Y;
            TrimedRect = data.TrimedRect;
        }
    }

    /// <summary>PenInfoData of the contents</summary>
    public class PenInfoData
    {
        /// <summary>Type of pen:penType</summary>
        public SHPenData.Types.PenTypes PenType;
        /// <summary>Stroke properties</summary>
        public DrawingAttributes Attribute;

        /// <summary>
        ///Constructor.
        /// </summary>
        public PenInfoData()
        {
        }

        /// <summary>
        /// Drawing attributes come from the pen data at construction time, so later changes to the
        /// pen are not seen here.
        /// </summary>
        internal PenInfoData(PenData data)
        {
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            PenType = data.PenType;
            Attribute = data.GetDrawingAttributes();
        }
    }

    /// <summary>Figure:FigureInfoData about the data</summary>
    public class FigureInfoData
    {
        /// <summary>Kinds of figure:figuretype</summary>
        public Sharp.RenbeTix.SHPenData.Types.FigureTypes Figuretype;
        /// <summary>Line Color:lineColor</summary>
        public Color LineColor;
        /// <summary>Background color:backColor</summary>
        public Color BackColor;
        /// <summary>ratio:styleMiddle</summary>
        public List<double> StyleMiddle;
        /// <summary>Line thickness:thickness</summary>
        public double Thickness;
        /// <summary>Strokes:strokes</summary>
        public StrokeData Strokes;
        /// <summary>Transmittance:opacity</summary>
        public double Opacity;

        /// <summary>
        /// Constructor.
        /// </summary>
        public FigureInfoData()
        {
        }

        /// <summary>
        /// The fill colour is stored as BackColor. StyleMiddle and Strokes are shared references to
        /// the source, so changes to them show up in both.
        /// </summary>
        internal FigureInfoData(FigureData data)
        {
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            Figuretype = data.Figuretype;
            LineColor = data.LineColor.Color;
            BackColor = data.FillColor.Color;
            StyleMiddle = data.StyleMiddle;
            Thickness = data.Thickness;
            Strokes = data.Strokes;
            Opacity = data.Opacity;
        }
    }

    /// <summary>Line:information on LineInfoData</summary>
    public class LineInfoData
    {
        /// <summary> Line Color:lineColor</summary>
        public Color LineColor;
        /// <summary>Shape of the beginning:styleStart</summary>
        public SHPenData.Types.PointStyleTypes StyleStart;
        /// <summary>Shape in the middle:styleMiddle</summary>
        public List<double> StyleMiddle;
        /// <summary>Shape at the end:styleEnd</summary>
        public SHPenData.Types.PointStyleTypes StyleEnd;
        /// <summary>Line thickness:thickness</summary>
        public double Thickness;
        /// <summary>Coordinates of the beginning:point1</summary>
        public double X1 = double.NaN;
        /// <summary>Coordinates of the beginning:point1</summary>
        public double Y1 = double.NaN;
        /// <summary>Coordinates of the end:point2	</summary>
        public double X2 = double.NaN;
        /// <summary>Coordinates of the end:point2	</summary>
        public double Y2 = double.NaN;

        /// <summary>
        /// Constructor.
        /// </summary>
        public LineInfoData()
        {
        }

        /// <summary>
        /// End points are passed in separately because they are not read from the line data.
        /// StyleMiddle is shared with the source by reference.
        /// </summary>
        internal LineInfoData(LineData data, Point p1, Point p2)
        {
            if (data == null)
                throw new SHPenException(SHPenException.Errors.Parameter);

            LineColor = data.LineColor.Color;
            StyleStart = data.StyleStart;
            StyleMiddle = data.StyleMiddle;
            StyleEnd = data.StyleEnd;
            Thickness = data.Thickness;

            X1 = p1.X;
            X2 = p2.X;
            Y1 = p1.Y;
            Y2 = p2.Y;
        }
    }

    /// <summary>TextInfoData of the contents</summary>
    public class TextInfoData
    {
        /// <summary>Text:text</summary>
        public string Text;
        /// <summary>Word color:fontColor</summary>
        public Color FontColor;
        /// <summary>Character font name:fontName</summary>
        public string FontName;
        /// <summary>Character size:fontSize</summary>
        public double FontSize;
        /// <summary>whether to set Character and width to Bold:fontBold</summary>
        public bool FontBold;
        /// <summary>Whether it is the character italics:fontItalic</summary>
        public bool FontItalic;
        /// <summary>Whether it is an underline character:fontUnderline</summary>
        public bool FontUnderline;
        /// <summary>Transmittance:opacity</summary>
        public double Opacity;
        /// <summary>Background color:backgroundColor</summary>
        public Color BackgroundColor;
        /// <summary>Position and size:objectRect</summary>
        public Rect Rectangle;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public TextInfoData()
        {
        }

        /// <summary>
        /// Same mapping as NullableTextInfoData, but into non-nullable fields, for use when all
        /// attributes are known.
        /// </summary>
        internal TextInfoData(TextData data)
        {
            if (data == null)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            Text = data.Text;
            FontColor = data.FontColor.Color;
            FontName = data.FontName;
            FontSize = data.FontSize;
            FontBold = data.FontBold;
            FontItalic = data.FontItalic;
            FontUnderline = data.FontUnderline;
            Opacity = data.Opacity;
            BackgroundColor = data.BackgroundColor.Color;
            Rectangle = data.ObjectRect;
        }
    }

    /// <summary>CanvasInfoData of the contents</summary>
    class CanvasInfoData
    {
        public CanvasInfoData()
        {
        }
    }
}
