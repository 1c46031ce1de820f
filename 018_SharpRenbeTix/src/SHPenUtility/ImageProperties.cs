/*
 * Reads the format, pixel size and resolution of an image from a WPF BitmapDecoder once, in the
 * constructor, and exposes them as read-only properties. Each reader method checks the decoder for
 * null and otherwise falls back to a default: FileTypes.Unknown, Size.Empty or the DotsPerInch
 * values. Size and resolution come from the first frame only.
 */
using Sharp.RenbeTix.SHPenData.Types;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Sharp.RenbeTix.SHPenUtility
{
    /// <summary>
    /// 画像情報クラス.
    /// </summary>
    class ImageProperties
    {
        /// <summary>
        /// BitmapDecoderを設定します。
        /// </summary>
        private BitmapDecoder _decoder;

        /// <summary>
        /// BitmapDecoderを取得します。
        /// </summary>
        public BitmapDecoder Decoder { get { return _decoder; } }

        /// <summary>
        /// 画像ファイルの種別を設定します。
        /// </summary>
        private FileTypes _type = FileTypes.Unknown;

        /// <summary>
        /// 画像ファイルの種別を取得します。
        /// </summary>
        public FileTypes Type { get { return _type; } }

        /// <summary>
        /// 画像サイズを設定します。
        /// </summary>
        private Size _size = Size.Empty;

        /// <summary>
        /// 画像サイズを取得します。
        /// </summary>
        public Size Size { get { return _size; } }

        /// <summary>
        /// 画像のX軸解像度を設定します。
        /// </summary>
        private double _dpiX = DotsPerInch.X;

        /// <summary>
        /// 画像のX軸解像度を取得します。
        /// </summary>
        public double DpiX { get { return _dpiX; } }

        /// <summary>
        /// 画像のY軸解像度を設定します。
        /// </summary>
        private double _dpiY = DotsPerInch.Y;

        /// <summary>
        /// 画像のY軸解像度を取得します。
        /// </summary>
        public double DpiY { get { return _dpiY; } }

        /// <summary>
        /// 指定されたBitmapDecoderから情報を取得します。
        /// </summary>
        public ImageProperties(BitmapDecoder decoder)
        {
            // Must be assigned first, because the Get methods read the Decoder property, which
            // returns this field.
            _decoder = decoder;
            _type = GetImageType();
            _size = GetPixelSize();
            _dpiX = GetDpiX();
            _dpiY = GetDpiY();
        }

        /// <summary>
        /// 画像ファイルの種別を取得します。
        /// </summary>
        private FileTypes GetImageType()
        {
            FileTypes type = FileTypes.Unknown;
            if (Decoder != null && Decoder.CodecInfo != null)
            {
                // MimeTypes is a comma-separated list, and each piece is compared exactly against
                // the cases below.
                string[] types = Decoder.CodecInfo.MimeTypes.Split(',');
                foreach (string t in types)
                {
                    switch (t)
                    {
                        case "image/png": type = FileTypes.Png; break;
                        case "image/jpeg": type = FileTypes.Jpeg; break;
                        case "image/jpe": type = FileTypes.Jpeg; break;
                        case "image/jpg": type = FileTypes.Jpeg; break;
                        case "image/bmp": type = FileTypes.Bmp; break;
                        case "image/tif": type = FileTypes.Tiff; break;
                        case "image/tiff": type = FileTypes.Tiff; break;
                        //ファイルを開くでGifを表示できないためUnknownにする
                        case "image/gif": type = FileTypes.Unknown; break;
                    }
                    // The first recognised piece ends the loop; image/gif maps to Unknown, so a
                    // GIF decoder keeps searching and ends as Unknown unless another listed type
                    // matches.
                    if (type != FileTypes.Unknown)
                    {
                        break;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// 画像サイズを取得します。
        /// </summary>
        private Size GetPixelSize()
        {
            Size size = Size.Empty;
            // With a null decoder or no frames the size stays Size.Empty.
            if (Decoder != null && Decoder.Frames != null && Decoder.Frames.Count > 0)
            {
                var source = Decoder.Frames[0];
                // These are pixel counts, so a 1200×800 image gives Size(1200, 800) whatever its
                // DPI.
                size = new Size(source.PixelWidth, source.PixelHeight);
            }
            return size;
        }

        /// <summary>
        /// 画像のX軸解像度を取得します。
        /// </summary>
        private double GetDpiX()
        {
            var dpiX = DotsPerInch.X;
            if (Decoder != null && Decoder.Frames != null && Decoder.Frames.Count > 0)
            {
                // The frame's own DPI replaces the default only when a frame exists.
                dpiX = Decoder.Frames[0].DpiX;
            }
            return dpiX;
        }

        /// <summary>
        /// 画像のY軸解像度を取得します。
        /// </summary>
        private double GetDpiY()
        {
            var dpiY = DotsPerInch.Y;
            if (Decoder != null && Decoder.Frames != null && Decoder.Frames.Count > 0)
            {
                // Same fallback as GetDpiX, using DotsPerInch.Y.
                dpiY = Decoder.Frames[0].DpiY;
            }
            return dpiY;
        }
    }
}
