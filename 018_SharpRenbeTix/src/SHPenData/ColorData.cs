/*
 * Stores a color as four separate ARGB bytes and rebuilds a WPF Color from them on each read of
 * the Color property. It can be built from a Color or from a string.
 */
using System;
using System.Windows.Media;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class ColorData
{
    private byte a;
    private byte r;
    private byte g;
    private byte b;

    public Color Color
    {
        get { return Color.FromArgb( a, r, g, b ); }
        set
        {
            a = value.A;
            r = value.R;
            g = value.G;
            b = value.B;
        }
    }

    public ColorData( Color color )
    {
        a = color.A;
        r = color.R;
        g = color.G;
        b = color.B;
    }

    public ColorData( string color )
    {
        var sysColor = GetColor( color );
        a = sysColor.A;
        r = sysColor.R;
        g = sysColor.G;
        b = sysColor.B;
    }

    public Color GetColor( string color )
    {
        Color res;
        // A null, empty or whitespace string gives fully transparent black, with all four channels
        // at 0. Any other string goes through ColorConverter, which throws for text it cannot
        // parse.
        if( string.IsNullOrWhiteSpace( color ) )
        {
            res = Color.FromArgb( 0, 0, 0, 0 );
        }
        else
        {
            res = (Color)ColorConverter.ConvertFromString( color );
        }

        return res;
    }
}

}
