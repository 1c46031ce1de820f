/*
 * Base for bitmap holders whose pixels and storage come from subclasses through the on… hooks. On
 * top of those hooks it adds shared behavior: it creates the folder before saving, optionally
 * scales the image down to a maximum pixel size, and crops or scales it. Hook calls that touch the
 * bitmap run inside one lock.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
[Serializable]
public abstract class BitmapData
{
    /// <summary>
    /// Static, so one lock covers every BitmapData instance, and bitmap reads, saves and scaling on
    /// different images never overlap.
    /// </summary>
    static object locker = new object();

    /// <summary>ビットマップ</summary>
    public BitmapImage Bitmap
    {
        get
        {
            lock( locker )
            {
                return onGetBitmap();
            }
        }
    }
    /// <summary>元のファイル形式</summary>
    internal FileTypes ImageType
    {
        get { return onGetImageType(); }
    }
    /// <summary>ピクセルサイズ</summary>
    internal Size PixelSize
    {
        get { return onGetPixelSize(); }
    }
    /// <summary>DPIのX</summary>
    internal double DpiX
    {
        get { return onDpiX(); }
    }
    /// <summary>DPIのY</summary>
    internal double DpiY
    {
        get { return onDpiY(); }
    }
    /// <summary>IACore での保存エンコンドラインを取得する</summary>
	internal BitmapEncoder Encoder
	{
	    get { return ImageUtility.EncodeFactory( ImageType ); }
	}

    internal double Save( string path, Size maxPixel ,bool isRescalingNeeded = true )
    {
        return Save( path, ImageType, maxPixel, isRescalingNeeded );
    }

	/// <summary>イメージを指定フォルダに指定ファイルネームで保存を行う</summary>
	internal double Save( string path, FileTypes fileType, Size maxPixel ,bool isRescalingNeeded = true )
	{
		// 保存先のディレクトリの確認
		string dirPath = System.IO.Path.GetDirectoryName( path );
		// Creates the target folder if it is missing, so onSave can write straight to the path.
		if( !System.IO.Directory.Exists( dirPath ) )
			System.IO.Directory.CreateDirectory( dirPath );

	    Size defaultSize = onGetPixelSize();
        double scale = 1.0;

        
        // With rescaling on, the scale comes from ImageUtility.AdjstMaxScale for the current pixel
        // size and maxPixel. With it off, the scale stays 1.0 whatever the image size.
        if (isRescalingNeeded)
            scale = ImageUtility.AdjstMaxScale(defaultSize.Width, defaultSize.Height, maxPixel);
        

		lock ( locker )
		{
			// Only a scale below 1 takes the scaled save, so 1 or more saves at the original size.
			// The computed scale is returned either way.
			if( scale < 1 )
				onSave( path, fileType, scale );
			else
				onSave( path, fileType );
		}

		return scale;
	}
    internal void Save( string path )
    {
        Save( path, ImageType );
    }

    /// <summary>イメージを指定フォルダに指定ファイルネームで保存を行う</summary>
	internal void Save( string path, FileTypes fileType )
	{
		// 保存先のディレクトリの確認
		string dirPath = System.IO.Path.GetDirectoryName( path );
		if( !System.IO.Directory.Exists( dirPath ) )
			System.IO.Directory.CreateDirectory( dirPath );

		lock ( locker )
		{
			onSave( path, fileType );
		}
	}
    /// <summary>倍率をかけたビットマップを取得する</summary>
    internal BitmapSource ScaledBitmap( double scale )
    {
        BitmapSource source = null;
        lock( locker )
        {
            // A scale of exactly 0 or 1 skips the hook and returns null, so callers must treat
            // null as "no scaled copy".
            if( !scale.Equals( 0.0 ) && !scale.Equals( 1.0 ) )
            {
                source = onGetScaledBitmap( scale );
            }
        }
        return source;
    }
    /// <summary>切り抜きを行う</summary>
    internal BitmapSource Clip( Rect rect )
    {
        BitmapSource bitmap;
        lock( locker )
        {
            bitmap = onGetBitmap();
        }

        var r = new Int32Rect( (int)(rect.X), (int)(rect.Y), (int)(rect.Width), (int)(rect.Height) );

        // Coordinates are truncated to whole pixels. If the area runs past the right edge, the
        // crop falls back to the full width from X 0; for example, X 50 and Width 80 on a
        // 100-pixel-wide bitmap crops 0 to 100. The vertical check below does the same for height.
        if( ( rect.X + rect.Width ) > bitmap.PixelWidth )
        {
            r.X = 0;
            r.Width = bitmap.PixelWidth;
        }
        if( ( rect.Y + rect.Height ) > bitmap.PixelHeight )
        {
            r.Y = 0;
            r.Height = bitmap.PixelHeight;
        }

        return new CroppedBitmap( bitmap, r );
    }

    /// <summary>管理用にデータをバックアップを取る</summary>
    internal void BackupData( string directory, string prefix )
    {
        onBackupData( directory, prefix );
    }

    protected abstract void onBackupData( string directory, string prefix );

    protected abstract BitmapImage onGetBitmap();
    protected abstract BitmapSource onGetScaledBitmap( double scale );
    protected abstract FileTypes onGetImageType();
    protected abstract Size onGetPixelSize();
    protected abstract double onDpiX();
    protected abstract double onDpiY();
    protected abstract void onSave( string path, FileTypes fileType );
    protected abstract void onSave( string path, FileTypes fileType, double scale );
}

}
