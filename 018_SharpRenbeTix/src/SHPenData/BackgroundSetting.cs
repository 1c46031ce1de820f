/*
 * Holds the background settings for a page: a fixed background kind, a fit mode, an optional
 * image, and a color whose storage is left to subclasses. GetColor and SetColor only forward to
 * the abstract onGetColor and onSetColor hooks, so each subclass decides whether its color is
 * stored or fixed. GetImageFileName builds the stored file name for the background image from the
 * page id.
 */
using System;
using System.Linq;

using Sharp.RenbeTix.SHPenUtility;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public abstract class BackgroundSetting : DataDefinition
{
    /// <summary>
    /// Prefix passed to ImageUtility.GetFileName for every page-specific background image name
    /// built here.
    /// </summary>
    public const string BackgroudPrefix = "TMP_";
    public readonly BackgroundTypes BackgroundType;
    public FitTypes BgFitType;
    public BitmapData BgImage;

    protected BackgroundSetting( BackgroundTypes type, FitTypes bgType, string bgImagePath = null )
    {
        BackgroundType = type;
        BgFitType = bgType;
        // A null, empty or whitespace path leaves no image, so GetImageFileName then returns an
        // empty string unless wildcard mode is asked for.
        if( string.IsNullOrWhiteSpace( bgImagePath ) )
            BgImage = null;
        else
            BgImage = new BitmapReference( bgImagePath );
    }

    protected BackgroundSetting( BackgroundTypes type, FitTypes bgType, BitmapData bgImage )
    {
        BackgroundType = type;
        BgFitType = bgType;
        BgImage = bgImage;
    }

    /// <summary>画像のファイル名を取得する</summary>
    public string GetImageFileName( string pageId, bool isWild = false )
    {
        // Wildcard mode ignores BgImage and uses ".*" as the extension, giving a name that matches
        // the page's background file whatever its format.
        if ( isWild )
        {
            string extWild = ".*";
            return ImageUtility.GetFileName( BackgroudPrefix, pageId, extWild );
        }
        if ( BgImage != null )
        {
            string ext = ImageUtility.GetExtention( BgImage.ImageType );
            BitmapReference BgImageReference = BgImage as BitmapReference;
            if ( BgImageReference != null )
            {
                // A referenced image whose path contains this marker keeps its own file name.
                // Every other image, referenced or not, gets the prefix plus the page id plus the
                // extension for its type.
                if ( BgImageReference.FilePath.Contains( "DEFAULT_TMEPLATE" ) )
                    return BgImageReference.FileName;
                else 
                    return ImageUtility.GetFileName( BackgroudPrefix, pageId, ext );
            }
            return ImageUtility.GetFileName( BackgroudPrefix, pageId, ext );


        }

        return string.Empty;
    }

    public ColorData GetColor()
    {
        return onGetColor();
    }

    public bool SetColor( ColorData color )
    {
        return onSetColor( color );
    }
    public abstract ColorData onGetColor();
    public abstract bool onSetColor( ColorData color );
}

}
