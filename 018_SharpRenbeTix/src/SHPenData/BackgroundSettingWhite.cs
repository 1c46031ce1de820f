/*
 * Defines a background with a stored color that SetColor can replace. Any image goes to the base
 * class, and the public BitmapImage constructor first wraps it in a BitmapEntity tagged with its
 * file type.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class BackgroundSettingWhite : BackgroundSetting
{
    /// <summary>
    /// Stays null when the parameterless constructor is used, so onGetColor then returns null
    /// rather than a default color.
    /// </summary>
    private ColorData BgColor;

    public BackgroundSettingWhite()
        : base( BackgroundTypes.White, FitTypes.NONE )
    {
    }

    public BackgroundSettingWhite( System.Windows.Media.Color bgColor )
        : base( BackgroundTypes.White, FitTypes.NONE )
    {
        BgColor = new ColorData( bgColor );
    }

    public BackgroundSettingWhite( System.Windows.Media.Color bgColor, FitTypes bgType, BitmapImage bgImage, FileTypes bgFileType )
        : base( BackgroundTypes.White, bgType, new BitmapEntity( bgImage, bgFileType ) )
    {
        BgColor = new ColorData( bgColor );
    }

    internal BackgroundSettingWhite( System.Windows.Media.Color bgColor, FitTypes bgType, BitmapData bgImage )
        : base( BackgroundTypes.White, bgType, bgImage )
    {
        BgColor = new ColorData( bgColor );
    }

    public override ColorData onGetColor()
    {
        return BgColor;
    }
    public override bool onSetColor( ColorData color )
    {
        // Null is refused with false and the current color is kept. Any other value is stored as
        // the same instance, so later changes made through the caller's reference show up here.
        if( color == null )
            return false;
        BgColor = color;
        return true;
    }
}


}
