/*
 * Maps file extensions and file types to each other and to WPF encoders, reads image size and
 * format cheaply, decodes files and streams into frozen BitmapImage objects, saves bitmaps with
 * optional downscaling, and flattens a bitmap over a background brush. Loading goes from
 * ConvertFromFile to ConvertFromStream to LoadBitmap. LoadBitmap rewinds the stream and caches
 * every pixel at EndInit, so the source stream is no longer needed afterwards. Saving goes from
 * SaveImage, which moves to the image's dispatcher when needed, to SaveImageSub, which fills an
 * encoder from EncodeFactory. The static MaxDecodeSize is the only shared state, and only
 * AdjstDecodeSize reads it.
 */
namespace Sharp.RenbeTix.SHPenUtility
{
    using Sharp.RenbeTix.ElnoVo;
    using Sharp.RenbeTix.SHPenData.Types;
    using Sharp.RenbeTix.SHPenDataAccess;
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;

    internal class ImageUtility
    {
        public const string WildExtention = ".*";
        public const string PngExtention = ".png";
        public const string JpgExtention = ".jpg";
        public const string BmpExtention = ".bmp";
        public const string TifExtention = ".tif";

        /// <summary>
        /// Size.Empty means no limit: IsImageSizeOver then reports nothing as over, and
        /// AdjstMaxScale returns 1.
        /// </summary>
        private static Size _maxDecodeSize = Size.Empty;

        /// <summary>
        /// Releases a GDI object handle through gdi32; the native result is discarded, so a failed
        /// release goes unreported.
        /// </summary>
        public static void DeleteObject(IntPtr hObject)
        {
            UnManagedMethods.DeleteObject(hObject);
        }

        /// <summary>画像最大サイズ</summary>
        public static Size MaxDecodeSize
        {
            // An empty size is ignored, so once a limit has been set it cannot be cleared through
            // this setter.
            set { if (!value.IsEmpty) _maxDecodeSize = new Size(value.Width, value.Height); }
            get { return _maxDecodeSize.IsEmpty ? Size.Empty : new Size(_maxDecodeSize.Width, _maxDecodeSize.Height); }
        }

        /// <summary>
        /// 画像保存時の拡張子を取得する
        /// </summary>
        public static string GetExtention(FileTypes type)
        {
            // Pdf, Swsx, Sws and Unknown have no save format and take the default branch, which
            // gives .png.
            string extention = ImageUtility.PngExtention;
            switch (type)
            {
                case FileTypes.Jpeg:
                    extention = ImageUtility.JpgExtention;
                    break;
                case FileTypes.Png:
                    extention = ImageUtility.PngExtention;
                    break;
                case FileTypes.Bmp:
                    extention = ImageUtility.BmpExtention;
                    break;
                case FileTypes.Tiff:
                    extention = ImageUtility.TifExtention;
                    break;
                default:
                    extention = ImageUtility.PngExtention;
                    break;
            }
            return extention;
        }

        /// <summary>
        /// 拡張子より種類を取得する
        /// </summary>
        public static FileTypes GetFileTypes(string path)
        {
            FileTypes type = FileTypes.Unknown;
            try
            {
                // The comparison ignores case through ToUpper, so photo.JPG and photo.jpeg both
                // map to Jpeg; a path without an extension yields an empty string and stays
                // Unknown.
                var extension = Path.GetExtension(path).ToUpper();
                switch (extension)
                {
                    case ".PDF":
                        type = FileTypes.Pdf;
                        break;
                    case ".JPG":
                    case ".JPEG":
                    case ".JPE":
                        type = FileTypes.Jpeg;
                        break;
                    case ".PNG":
                        type = FileTypes.Png;
                        break;
                    case ".BMP":
                        type = FileTypes.Bmp;
                        break;
                    case ".SWSX":
                        type = FileTypes.Swsx;
                        break;
                    case ".SWS":
                        type = FileTypes.Sws;
                        break;
                    case ".TIF":
                    case ".TIFF":
                        type = FileTypes.Tiff;
                        break;
                }
            }
            catch (Exception) { }
            return type;
        }

        /// <summary>ファイル種別に会ったエンコーダを取得する</summary>
        internal static BitmapEncoder EncodeFactory(FileTypes type)
        {
            // Each call builds a new encoder because SaveImageSub adds a frame to it and saves it;
            // a shared instance would collect frames across saves.
            BitmapEncoder encorder;
            switch (type)
            {
                case FileTypes.Bmp:
                    encorder = new BmpBitmapEncoder();
                    break;
                case FileTypes.Jpeg:
                    encorder = new JpegBitmapEncoder();
                    break;
                case FileTypes.Png:
                    encorder = new PngBitmapEncoder();
                    break;
                case FileTypes.Tiff:
                    encorder = new TiffBitmapEncoder();
                    break;
                default:
                    encorder = new PngBitmapEncoder();
                    break;
            }
            return encorder;
        }

        /// <summary>背景画像用のファイル名を取得する</summary>
        public static string GetFileName(string prefix, string body, string extention = "", bool isEmpty=false)
        {
            // isEmpty overrides the other arguments and returns an empty name whatever prefix and
            // body hold.
            if (isEmpty) return string.Empty;
            return prefix + body + extention;
        }

        /// <summary>
        /// Prefers the decoded header over the name. A file that exists is decoded, a missing file
        /// falls back to its extension through GetFileTypes, and a stream source is rewound and
        /// decoded.
        /// </summary>
        public static FileTypes GetImageType(BitmapImage bitmap)
        {
            FileTypes type = FileTypes.Unknown;
            if (bitmap == null)
            {
                return type;
            }

            try
            {
                ImageProperties property = null;
                if (bitmap.UriSource != null)
                {
                    var path = bitmap.UriSource.LocalPath;
                    if (File.Exists(path))
                    {
                        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            property = new ImageProperties(
                                BitmapDecoder.Create(
                                    stream,
                                    BitmapCreateOptions.None,
                                    BitmapCacheOption.Default)
                            );
                        }
                    }
                    else
                    {
                        type = ImageUtility.GetFileTypes(path);
                    }
                }
                else if (bitmap.StreamSource != null)
                {
                    var stream = bitmap.StreamSource;
                    // The stream may already have been read to its end when the BitmapImage
                    // loaded, so it is rewound before it is decoded again.
                    stream.Position = 0;
                    property = new ImageProperties(
                        BitmapDecoder.Create(
                            stream,
                            BitmapCreateOptions.None,
                            BitmapCacheOption.Default)
                    );
                }

                if (property != null)
                {
                    type = property.Type;
                }
            }
            catch (Exception e)
            {
                // Errors are passed to SHPenException.Get but not rethrown, so the method returns
                // whatever type was set before the failure, usually Unknown.
                SHPenException.Get(e);
            }
            return type;
        }

        /// <summary>最大サイズ判定</summary>
        static bool IsImageSizeOver(double width, double height, Size max)
        {
            // Floor lets fractional sizes through: a 1000.7 by 500 image checked against a 1000 by
            // 1000 limit is not over.
            if (max == Size.Empty) return false;

            if (max.Width >= Math.Floor(width) && max.Height >= Math.Floor(height))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the single factor that fits both sides inside max, or 1 when nothing is over.
        /// Example: 4000 by 2000 against 2000 by 2000 gives scaleW 0.5 and scaleH 1.0, so the
        /// result is 0.5.
        /// </summary>
        public static double AdjstMaxScale(double width, double height, Size max)
        {
            double scale = 1.0;
            if (!IsImageSizeOver(width, height, max)) return scale;

            var scaleW = max.Width / width;
            var scaleH = max.Height / height;
            return Math.Min(scaleW, scaleH);
        }

        /// <summary>拡大サイズをリミット以内で調整する</summary>
        /// <param name="width">画像幅</param>
        /// <param name="height">画像高さ</param>
        public static Size AdjstDecodeSize(double width, double height)
        {
            // With a 4000 by 2000 image and a 2000 by 2000 limit this returns 2000 by 1000; with
            // no limit set, the size comes back unchanged.
            double scale = AdjstMaxScale(width, height, MaxDecodeSize);
            return new Size(width * scale, height * scale);
        }

        /// <summary>取得したサイズの分だけ必要な領域を算出して返します</summary>
        public static int GetBitmapSize(Rect rect)
        {
            // (32 + 7) / 8 is integer division and gives 4 bytes per pixel, so a 100 by 50 rect
            // needs 20000 bytes; the product is truncated to int.
            return (int)(rect.Height * rect.Width * ((PixelFormats.Bgra32.BitsPerPixel + 7) / 8));
        }

        /// <summary>BitmapImageのサイズを再計算します</summary>
        public static int GetBitmapSize(BitmapImage image)
        {
            // Bits per pixel are rounded up to whole bytes (24 gives 3). Height and Width here are
            // in device-independent units, not PixelWidth and PixelHeight, so the result equals a
            // pixel-based count only at 96 DPI.
            return (int)(image.Height * image.Width * ((image.Format.BitsPerPixel + 7) / 8));
        }

        /// <summary>BitmapImageのサイズだけ取得する負荷の低いもの</summary>
        public static Size GetImageSize(Stream stream)
        {
            // DelayCreation defers pixel decoding, so only the header is needed for PixelWidth and
            // PixelHeight. The stream is neither rewound nor closed, so the caller positions it
            // and owns it.
            var image = new BitmapImage();
            // The handler is attached only while initialization runs; DecodeFailedHandler rethrows
            // any decode failure reported in that time.
            image.DecodeFailed += DecodeFailedHandler;
            image.BeginInit();
            image.CacheOption = BitmapCacheOption.Default;
            image.CreateOptions = BitmapCreateOptions.DelayCreation;   // サイズだけの場合はこの指定しか受け取らない
            image.StreamSource = stream;
            image.EndInit();
            image.DecodeFailed -= DecodeFailedHandler;
            image.Freeze();
            var width = image.PixelWidth;
            var height = image.PixelHeight;

            var size = new Size(width, height);
            image = null;
            return size;
        }

        /// <summary>
        /// Opens the file read-only and closes it once the header has been read; a missing file
        /// makes the FileStream constructor throw.
        /// </summary>
        public static Size GetImageSize(string filePath)
        {
            Size size = new Size();
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                size = GetImageSize(stream);
            }
            return size;
        }

        /// <summary>
        /// 画像のPropertyを取得する
        /// 
        /// BitmapImage.ConvertFromFileより負荷が軽い
        /// 
        /// </summary>
        public static ImageProperties GetImageProperties(string filePath)
        {
            // Returns null instead of throwing when the file does not exist; the decoder reads the
            // header inside the using block.
            ImageProperties property = null;
            if (File.Exists(filePath))
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    property = new ImageProperties(BitmapDecoder.Create(
                            stream,
                            BitmapCreateOptions.None,
                            BitmapCacheOption.Default));
                }
            }
            return property;
        }

        /// <summary>背景画像を保存する</summary>
        public static void SaveImage(string path, BitmapSource image, BitmapEncoder encoder, double scale=1.0)
        {
            if (image == null) return;

            // A null image is a no-op. A frozen BitmapSource has no Dispatcher and is saved on the
            // calling thread. Otherwise the save runs synchronously on the owning dispatcher,
            // because an unfrozen image can only be used on that thread.
            if ((image.Dispatcher == null) || image.Dispatcher.CheckAccess())
            {
                SaveImageSub(path, image, scale, encoder);
            }
            else
            {
                image.Dispatcher.Invoke(
                    new Action(() => { SaveImageSub(path, image, scale, encoder); }));
            }
        }

        /// <summary>
        /// Only a scale below 1.0 is applied; a scale of 1.0 or more saves at full size. Any
        /// failure, including one from the encoder, is wrapped in a FileAccess SHPenException.
        /// </summary>
        static void SaveImageSub(string path, BitmapSource image, double scale, BitmapEncoder encoder)
        {
            if (image == null) return;

            // 書き込みエラー対策
            DataUtility.DeleteFile(path);

            try
            {
                if (scale < 1.0)
                {
                    // Scaling is anchored at the top-left corner, so the image shrinks toward the
                    // origin.
                    var s = new ScaleTransform(scale, scale, 0.0, 0.0);
                    image = new TransformedBitmap(
                        image,
                        s
                    );
                }

                // FileMode.Create overwrites anything still present at path.
                using (var stream = new FileStream(path, FileMode.Create))
                {
                    encoder.Frames.Add(BitmapFrame.Create(image));
                    encoder.Save(stream);
                }
            }
            catch (Exception e)
            {
                throw new SHPenException(SHPenException.Errors.FileAccess, e);
            }
        }

        /// <summary>ファイルのコピー</summary>
        public static void CopyImage(string srcFilePath, string dstFilePath, double scale = 1.0)
        {
            // A missing source is silently ignored. The destination folder is created first so
            // that both branches can write.
            if (File.Exists(srcFilePath))
            {
                // ディレクトリがなければ作る
                var dir = Path.GetDirectoryName(dstFilePath);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);

                if (scale < 1.0)
                {
                    // Downscaling happens at decode time: a 2000 by 1000 source with scale 0.5 is
                    // decoded at 1000 by 500. It is then re-encoded with the encoder for the
                    // source's own format, so SaveImage keeps its default scale of 1.0.
                    var size = GetImageSize(srcFilePath);
                    size.Width *= scale;
                    size.Height *= scale;
                    var image = ConvertFromFile(srcFilePath, size);
                    var property = GetImageProperties(srcFilePath);

                    SaveImage(dstFilePath, image, EncodeFactory(property.Type));
                }
                else
                {
                    // File.Copy without overwrite throws if dstFilePath already exists.
                    File.Copy(srcFilePath, dstFilePath);
                }
            }
        }

        /// <summary>BitmapSourceをBitmapImageにします</summary>
        public static BitmapImage ConvertFromBitmapSource(BitmapSource source, BitmapEncoder encorder=null)
        {
            if (source == null) return null;
            // An existing BitmapImage is returned as the same instance, not a copy, and the
            // encoder argument is ignored.
            if (source is BitmapImage)
            {
                var image = source as BitmapImage;
                return image;
            }
            // Decoding at the source's own pixel size keeps the round trip from resizing the
            // image; PNG is the default, so the pixels survive without loss.
            var size = new Size(source.PixelWidth, source.PixelHeight);
            using (var stream = new MemoryStream())
            {
                if(encorder==null) encorder = new PngBitmapEncoder();
                encorder.Frames.Add(BitmapFrame.Create(source));
                encorder.Save(stream);
                // The encoded bytes are copied into a second MemoryStream, which LoadBitmap
                // rewinds and reads and which becomes the image's StreamSource.
                return ConvertFromStream(new MemoryStream(stream.ToArray()), size);
            }
        }

        /// <summary>ストリームを背景画像にする</summary>
        public static BitmapImage ConvertFromStream(Stream stream, Size decode)
        {
            var image = new BitmapImage();
            try
            {
                // Failures from LoadBitmap are converted through SHPenException.Get and thrown, so
                // callers never get a partly initialized image back.
                LoadBitmap(ref image, stream, decode);
            }
            catch (Exception e)
            {
                image = null;
                throw SHPenException.Get(e);
            }
            return image;
        }

        /// <summary>ファイルから背景画像を作成します</summary>
        public static BitmapImage ConvertFromFile(string filePath)
        {
            // Decodes at the file's own pixel size. The file must exist, because GetImageSize
            // opens it before the existence check in the overload below.
            var size = GetImageSize(filePath);
            return ConvertFromFile(filePath, size);
        }
        /// <summary>ファイルから背景画像を作成します</summary>
        public static BitmapImage ConvertFromFile(string filePath, Size decode)
        {
            var image = new BitmapImage();
            // A missing file returns a new, uninitialized BitmapImage rather than null.
            if (!File.Exists(filePath)) return image;

            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The whole file is copied into memory so that the file handle closes when the
                // using block ends. CopyTo leaves the buffer at its end, and LoadBitmap resets it
                // to position 0.
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                image = ConvertFromStream(buffer, decode);
            }
            return image;
        }

        /// <summary>
        /// Bitmapを読み込んでImageに設定する
        /// </summary>
        static void LoadBitmap(ref BitmapImage image, Stream stream, Size decode)
        {
            // image must be a fresh BitmapImage, because BeginInit is called on it below.
            if (image == null) throw new SHPenException(SHPenException.Errors.Parameter);

            // Rewinding is required because callers pass streams that have just been written or
            // copied to.
            stream.Position = 0;
            image.DecodeFailed += DecodeFailedHandler;
            image.BeginInit();
            // OnLoad decodes every pixel during EndInit, so the image no longer needs the stream;
            // Freeze then lets any thread use it.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.CreateOptions = BitmapCreateOptions.None;

            // Both decode dimensions are set, truncated to int, so the image is scaled to exactly
            // that box; an empty size decodes at natural size.
            if (!decode.IsEmpty)
            {
                // サイズ調整型
                image.DecodePixelHeight = (int)decode.Height;
                image.DecodePixelWidth = (int)decode.Width;
            }

            image.StreamSource = stream;
            image.EndInit();
            image.DecodeFailed -= DecodeFailedHandler;
            image.Freeze();
        }

        /// <summary>
        /// Rethrows the decoder's error from inside the event so that a failed decode does not pass
        /// silently.
        /// </summary>
        static void DecodeFailedHandler(object sender, ExceptionEventArgs e)
        {
            throw e.ErrorException;
        }

        /// <summary>
        /// Rendering builds WPF elements, so it runs on the dispatcher from PageCanvasUtility.
        /// Invoke is synchronous, so renderTarget is set before it is returned.
        /// </summary>
        private static BitmapSource GetRenderBackgroundBitmapSource(BitmapSource bitmapSource, Brush brush, double dpiX, double dpiY)
        {
            RenderTargetBitmap renderTarget = null;
            var dispatcher = PageCanvasUtility.GetDispatcher();
            if (dispatcher.CheckAccess())
            {
                RenderBackgroundCanvas(ref renderTarget, bitmapSource, brush, dpiX, dpiY);
            }
            else
            {
                dispatcher.Invoke(
                    new Action(() =>
                    {
                        RenderBackgroundCanvas(ref renderTarget, bitmapSource, brush, dpiX, dpiY);
                    }));
            }
            return renderTarget;
        }

        /// <summary>
        /// 画像を背景指定(塗りつぶし)で出力します
        /// </summary>
        private static void RenderBackgroundCanvas(ref RenderTargetBitmap target, BitmapSource bitmapSource, Brush brush, double dpiX, double dpiY)
        {
            // The canvas background is painted under the image, so transparent areas of the bitmap
            // show the brush's content.
            var image = new System.Windows.Controls.Image();
            var canvas = new System.Windows.Controls.Canvas();
            canvas.Background = brush;
            image.Source = bitmapSource;
            canvas.Children.Add(image);
            canvas.ClipToBounds = true;
            canvas.UpdateLayout();

            var width = bitmapSource.Width;
            var height = bitmapSource.Height;
            // Arrange uses the bitmap's Width and Height in device-independent units, and the
            // target converts them to pixels: 200 units at 192 DPI give 400 pixels.
            canvas.Arrange(new Rect(0.0, 0.0, width, height));

            target = new RenderTargetBitmap((int)(canvas.ActualWidth * dpiX / 96.0), (int)(canvas.ActualHeight * dpiY / 96.0), dpiX, dpiY, PixelFormats.Pbgra32);
            target.Render(canvas);

            // Frozen so the result can be used outside the dispatcher thread.
            target.Freeze();
            canvas = null;
        }

        /// <summary>
        /// 画像を白背景指定(塗りつぶし)で出力します
        /// </summary>
        public static BitmapSource GetWhiteBackgroundBitmapSource(BitmapSource bitmapSource, double dpiX, double dpiY)
        {
            return GetRenderBackgroundBitmapSource(bitmapSource, Brushes.White, dpiX, dpiY);
        }

        /// <summary>
        /// 画像を背景指定(塗りつぶし)で出力します
        /// </summary>
        public static BitmapSource GetSpecifiedBackgroundBitmapSource(BitmapSource bitmapSource, BitmapSource transparentBoardBackgroundImage, double dpiX, double dpiY)
        {
            // The brush is frozen so it can cross to the dispatcher thread that renders the
            // canvas.
            var brush = new ImageBrush(transparentBoardBackgroundImage);
            brush.Freeze();
            return GetRenderBackgroundBitmapSource(bitmapSource, brush, dpiX, dpiY);
        }


        #region UnManagedMethods
        private class UnManagedMethods
        {
            [DllImport("gdi32", CharSet = CharSet.Auto)]
            internal static extern int DeleteObject(IntPtr hObject);
        }
        #endregion
    }
}
