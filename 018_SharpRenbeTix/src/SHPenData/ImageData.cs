/*
 * Describes an image object on a page: the original bitmap, an optional trimmed bitmap and the
 * trim rectangle. Its helpers name the image files from an object id with the OBJ_ prefix, and the
 * trimmed file also gets an _TRIM suffix on the id.
 */
using System;
using System.Windows;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
internal class ImageData : BaseData
{
    public const string ObjectPrefix = "OBJ_";
    public const string ObjectTrimImage = "_TRIM";

    public BitmapData Image;
    public BitmapData TrimedImage;
    public Rect  TrimedRect;

    public ImageData(
		Rect rect,
		Dimension mag,
		double rotate,
		double opacity,
		int order,
		long createdate,
        
		Rect trimRect, 
		BitmapData image, 
		BitmapData trimImage = null )
		: base( rect, mag, rotate, opacity, order, createdate )
    {
        Image = image;
        TrimedImage = trimImage;
        TrimedRect = trimRect;
    }

    /// <summary>画像のファイル名を取得する</summary>
    public string GetImageFileName( string objectId, bool isWild = false )
    {
        // Wildcard mode uses ".*" as the extension, so the name matches the object's image file in
        // any format.
        if( isWild )
        {
            string extWild = ".*";
            return ImageUtility.GetFileName( ObjectPrefix, objectId, extWild );
        }
        if( Image != null )
        {
            string ext = ImageUtility.GetExtention( Image.ImageType );
            return ImageUtility.GetFileName( ObjectPrefix, objectId, ext ); 

        }
        return string.Empty;
    }

    /// <summary>トリミング画像のファイル名を取得する</summary>
    public string GetTrimedFileName( string objectId , bool isWild = false)
    {
        if( isWild )
        {
            string extWild = ".*";
            return ImageUtility.GetFileName( ObjectPrefix, objectId + ObjectTrimImage, extWild );
        }
        // A trimmed name is returned only when TrimedImage exists. Its extension is taken from
        // Image's file type, so Image must be set as well.
        if( TrimedImage != null )
        {
            string ext = ImageUtility.GetExtention( Image.ImageType );
            return ImageUtility.GetFileName( ObjectPrefix, objectId + ObjectTrimImage, ext );
        }

        return string.Empty;
    }
}

}
