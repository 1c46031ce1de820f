using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PenSoft.UserControls.ObjectSelectionControl
{
    internal class RotatedBitmapCursor : SafeHandle
    {
        public override bool IsInvalid
        {
            // -1 is the invalid marker: it is the value passed to the base constructor and the
            // value set after release.
            get { return handle == new IntPtr(-1); }
        }

        public static System.Windows.Input.Cursor CreateCursor(
            System.Drawing.Bitmap cursorBitmap, Dictionary<int, System.Windows.Input.Cursor> rotatedCursors, int rotateAngle)
        {
            System.Windows.Input.Cursor cursorWindowsFormat = CursorInteropHelper.Create(
                new RotatedBitmapCursor(cursorBitmap, rotatedCursors, rotateAngle));
            // Dictionary.Add throws if this angle is already cached, so callers must look up an
            // angle before creating it.
            rotatedCursors.Add(rotateAngle, cursorWindowsFormat);
            return cursorWindowsFormat;
        }

        public static System.Windows.Input.Cursor CreateCursorFromUIElement(System.Windows.UIElement element, Dictionary<int, System.Windows.Input.Cursor> rotatedCursors, int rotateAngle)
        {
            // Laying out the element by itself gives it a size, so it can be rendered without a
            // parent.
            element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
            element.Arrange(new Rect(0, 0, element.DesiredSize.Width, element.DesiredSize.Height));
            // The pixel size comes from DesiredSize cut to whole numbers at 96 DPI; fractional
            // sizes lose their last partial pixel.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)element.DesiredSize.Width,
                (int)element.DesiredSize.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);

            rtb.Render(element);
            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
            System.Windows.Input.Cursor cu = System.Windows.Input.Cursors.Arrow;
            using (MemoryStream memoryStreetm = new MemoryStream())
            {
                pngEncoder.Save(memoryStreetm);
                System.Drawing.Bitmap bm = new System.Drawing.Bitmap(memoryStreetm);
                cu = CreateCursor(bm, rotatedCursors, rotateAngle);
                memoryStreetm.Close();
                // This Dispose comes after the constructor has already disposed the bitmap through
                // its using block.
                bm.Dispose();
            }
            rtb.Freeze();
            return cu;
        }

        protected RotatedBitmapCursor(System.Drawing.Bitmap cursorBitmap,
            Dictionary<int, System.Windows.Input.Cursor> rotatedCursors, int rotateAngle)
            : base((IntPtr)(-1), true)
        {
            // Use a using statement so that cursorBitmap is disposed once this constructor exits.
            using (cursorBitmap)
            {
                // Ask cursorBitmap for a pointer to its icon handle. The GetHicon method will throw an 
                // OutOfMemoryException if there is not enough memory to create the icon handle.
                handle = cursorBitmap.GetHicon();
            }
        }

        [DllImport("user32")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        protected override bool ReleaseHandle()
        {
            bool returnValue = DestroyIcon(handle);
            // Free the variable that holds the handle's value. This is necessary for programs that will 
            // continue to run after the handle is freed. Freeing the variable also prevents ReleaseHandle 
            // from trying to free the handle a second time.
            handle = new IntPtr(-1);
            return returnValue;
        }
    }
}
