/*
 * Loads image files as WPF bitmaps and writes BitmapSource images to files, with the encoder
 * chosen by file type. Import96dpiImage keeps a file-backed BitmapReference when the image already
 * has the DotsPerInch resolution. Otherwise it redraws the pixels into a GDI+ bitmap set to that
 * resolution, converts it through an HBITMAP, and returns an in-memory BitmapEntity. Import96dpi
 * hands that result to PageCanvasUtility.ResizeBGImage with the page size bounds. All errors are
 * rethrown through SHPenException.Get.
 */
using System;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;
using System.IO;
using System.Windows;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Sharp.RenbeTix.SHPenControl
{
    class ImageFileAccess
    {
        public static BitmapImage Import( string imageFilePath )
        {
            try
            {
                return ImageUtility.ConvertFromFile( imageFilePath );
            }
            catch( Exception aEx )
            {
                throw SHPenException.Get( aEx );
            }
        }

        public static BitmapData Import96dpi( string imageFilePath, System.Windows.Size minPageSize, System.Windows.Size maxPageSize )
        {
            return PageCanvasUtility.ResizeBGImage( Import96dpiImage(imageFilePath), minPageSize, maxPageSize );
        }

        public static BitmapData Import96dpiImage( string imageFilePath )
        {
            BitmapData bitmapData = null;
            try
            {
                ImageProperties imageProperties = ImageUtility.GetImageProperties( imageFilePath );
                double dpiX = imageProperties.DpiX;
                double dpiY = imageProperties.DpiY;

                // The comparison is exact. Example: a 300 dpi scan takes the redraw path, while a
                // file whose DpiX and DpiY both equal DotsPerInch is kept as a reference to the
                // file path.
                if( dpiX != DotsPerInch.X || dpiY != DotsPerInch.Y )
                {
                    System.Drawing.Bitmap fromImage = null;
                    System.Drawing.Bitmap toImage = null;
                    try
                    {
                        // An image that is not a Bitmap makes the as-cast return null. The Width
                        // access below then throws, and the outer catch rethrows that error.
                        fromImage = Image.FromFile( imageFilePath ) as Bitmap;
                        // The new bitmap has the same pixel size and the drawing is one to one, so
                        // only the resolution metadata changes.
                        toImage = new System.Drawing.Bitmap( fromImage.Width, fromImage.Height );
                        toImage.SetResolution( (float)DotsPerInch.X, (float)DotsPerInch.Y );
                        System.Drawing.Graphics imgGraphics = System.Drawing.Graphics.FromImage( toImage );
                        imgGraphics.DrawImage( fromImage, 0, 0, fromImage.Width, fromImage.Height );
                        imgGraphics.Dispose();
                        fromImage.Dispose();
                        fromImage = null;
                        ThreadUtility.FlushWindowsRendering( DispatcherPriority.Loaded );
                        // GetHbitmap creates a GDI handle that toImage does not own; it is
                        // released with DeleteObject once the BitmapSource has been built from it.
                        IntPtr ip = toImage.GetHbitmap();
                        BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(
                            ip,
                            IntPtr.Zero,
                            Int32Rect.Empty,
                            System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions() );

                        ImageUtility.DeleteObject( ip );
                        toImage.Dispose();
                        toImage = null;

                        BitmapImage buffer = ImageUtility.ConvertFromBitmapSource( bitmapSource, null );
                        // A null conversion result leaves bitmapData null, which is turned into a
                        // FileAccess error below.
                        bitmapData = (buffer == null) ? null : new BitmapEntity( buffer );
                    }
                    finally
                    {
                        // The normal path disposes both bitmaps and sets them to null, so these
                        // calls only dispose what an exception left open.
                        if( fromImage != null ) fromImage.Dispose();
                        if( toImage != null ) toImage.Dispose();
                    }
                }
                else
                {
                    bitmapData = new BitmapReference( imageFilePath );
                }
                if( bitmapData == null ) throw new SHPenException( SHPenException.Errors.FileAccess );
                return bitmapData;
            }
            catch( Exception aEx )
            {
                throw SHPenException.Get( aEx );
            }
        }

        /// <summary>
        /// Export process.
        /// </summary>
        /// <param name="render">Target image.</param>
        /// <param name="folderPath">Export folder path.</param>
        /// <param name="fileName">Exporte file name.</param>
        /// <param name="type">Export file type.</param>
        public static void Export( BitmapSource render, string folderPath, string fileName, FileTypes type )
        {
            try
            {
                // A BitmapSource bound to a dispatcher may only be used on that dispatcher's
                // thread. Encoding therefore runs directly when there is no dispatcher or the
                // caller is already on that thread; otherwise it is marshalled with a synchronous
                // Invoke. FileMode.Create overwrites any existing file.
                if( render.Dispatcher == null || render.Dispatcher.CheckAccess() )
                {
                    BitmapEncoder encoder = ImageUtility.EncodeFactory( type );
                    using( FileStream fileStream = new FileStream( Path.Combine( folderPath, fileName ), System.IO.FileMode.Create ) )
                    {
                        encoder.Frames.Add( BitmapFrame.Create( render ) );
                        encoder.Save( fileStream );
                    }
                }
                else
                {
                    render.Dispatcher.Invoke( new Action(
                                    () =>
                                    {
                                        BitmapEncoder encoder = ImageUtility.EncodeFactory( type );
                                        using( FileStream fileStream = new FileStream( Path.Combine( folderPath, fileName ), System.IO.FileMode.Create ) )
                                        {
                                            encoder.Frames.Add( BitmapFrame.Create( render ) );
                                            encoder.Save( fileStream );
                                        }
                                    } ) );
                }
            }
            catch( Exception aEx )
            {
                throw SHPenException.Get( aEx );
            }
        }
    }
}
