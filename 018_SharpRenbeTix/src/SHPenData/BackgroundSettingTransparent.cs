/*
 * Defines a background that is always transparent: its color always reads back as
 * Colors.Transparent, and SetColor rejects every color by returning false without storing
 * anything. An image and a fit mode can still be supplied.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public class BackgroundSettingTransparent : BackgroundSetting
{
    public BackgroundSettingTransparent()
        : base( BackgroundTypes.Transparent, FitTypes.NONE )
    {
    }

    public BackgroundSettingTransparent( FitTypes bgType, BitmapData bgImage = null )
        : base( BackgroundTypes.Transparent, bgType, bgImage )
    {
    }

    public override ColorData onGetColor()
    {
        return new ColorData( Colors.Transparent );
    }
    public override bool onSetColor( ColorData color ) => false;
}

}
