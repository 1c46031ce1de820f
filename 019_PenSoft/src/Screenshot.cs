/*
 * Renders a UIElement into a JPEG and returns it as a frozen BitmapImage decoded from memory. The
 * element is painted through a VisualBrush onto a DrawingVisual scaled by scale. That visual is
 * rendered into a 96-DPI bitmap, which is encoded at the given JPEG quality and then loaded back
 * as an image.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft
{
    /// <summary>
    /// class for taking screen shot of the snapshot
    /// </summary>
    public static class Screenshot
    {
        /// <summary>
        /// get the jpeg image from the uielement
        /// </summary>
        /// <param name="source">Represents the element</param>
        /// <param name="scale">Represents the scaling factor</param>
        /// <param name="quality">Represents the quality of the image</param>
        public static BitmapImage GetJpgImage(this UIElement source, double scale, int quality)
        {
            var bmpImage = new BitmapImage();
            // The 200×200 fallback stays unless both render dimensions are positive; a zero width
            // with a positive height still falls back in both directions.
            var actualHeight = 200.0;
            var actualWidth = 200.0;
            
            if (source.RenderSize.Height > 0.0)
            {
                if (source.RenderSize.Width > 0.0)
                {
                    actualHeight = source.RenderSize.Height;
                    actualWidth = source.RenderSize.Width;
                }
            }
            
            var renderHeight = actualHeight * scale;
            
            // Pixel size is the element size times scale, truncated by the int cast; for example,
            // 150.7×80 at scale 2 gives 301×160.
            var renderTarget = new RenderTargetBitmap((int)(actualWidth * scale),
                                            (int)renderHeight, 96, 96, PixelFormats.Pbgra32);

            var sourceBrush = new VisualBrush(source);
            var drawingVisual = new DrawingVisual();
            DrawingContext drawingContext = drawingVisual.RenderOpen();

            using (drawingContext)
            {
                // The rectangle is drawn in unscaled units, and the pushed transform enlarges it
                // to fill the scaled target.
                drawingContext.PushTransform(new ScaleTransform(scale, scale));
                drawingContext.DrawRectangle(sourceBrush, null,
                                             new Rect(new System.Windows.Point(0, 0),
                                                      new System.Windows.Point(actualWidth, actualHeight)));
            }

            renderTarget.Render(drawingVisual);

            var memStream = new MemoryStream();

            var jpgEncoder = new JpegBitmapEncoder {QualityLevel = quality, Frames = {BitmapFrame.Create(renderTarget)}};

            jpgEncoder.Save(memStream);
            
            // Rewinds the stream so the decoder reads the encoded data from its start.
            memStream.Position = 0;
            
            // OnLoad makes the image decode fully at EndInit, so it no longer needs the stream
            // afterwards; Freeze then lets other threads use it.
            bmpImage.CacheOption = BitmapCacheOption.OnLoad;
            bmpImage.BeginInit();
            bmpImage.StreamSource = memStream;
            bmpImage.EndInit();
            bmpImage.Freeze();
           
            return bmpImage;
        }
    }
}
