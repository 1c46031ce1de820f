/*
 * Describes a text box object on a page: font name, size and color, bold, italic and underline
 * flags, a background color, an alignment type and the text itself. These sit on top of BaseData's
 * placement fields, and every value is stored as passed.
 */
using System;
using System.Windows;

using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class TextData : BaseData
{
    public string FontName;
    public double FontSize;
    public ColorData FontColor;
    public bool FontBold;
    public bool FontItalic;
    public bool FontUnderline;
    public AlignTypes AlignType;
    public string Text;

    public ColorData BackgroundColor;


    public TextData(
		Rect rect, 
		Dimension mag, 
		double rotate, 
		double opacity, 
		int order, 
		long createdate, 

		string fontName,
		double fontSize, 
		ColorData fontColor, 
		bool bold, 
		bool italic, 
		bool underline, 

        ColorData backgroundColor,
		AlignTypes align,
		string text )
        : base( rect, mag, rotate, opacity, order, createdate )
    {
        FontName = fontName;
        FontSize = fontSize;
        FontColor = fontColor;
        FontBold = bold;
        FontItalic = italic;
        FontUnderline = underline;
        BackgroundColor = backgroundColor;
        AlignType = align;
        Text = text;
    }
}

}
