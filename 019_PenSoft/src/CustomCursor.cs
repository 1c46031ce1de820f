/*
 * Builds and caches WPF cursors and brushes for resizing, rotating and dragging selected objects,
 * all drawn from icon bitmaps in the application's resources. The four fixed resize cursors are
 * made once, on first request, and are also stored in an angle-keyed dictionary under 0, 45, 90
 * and 135 degrees. GetCursor checks that dictionary before it builds a rotated cursor. The
 * WithAngle methods skip the dictionary and build a new cursor on every call. The helpers in
 * ObjectSelectionControl render a possibly rotated Image element into each cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Ink;
using System.Drawing.Imaging;
using System.Drawing.Text;


namespace PenSoft
{
    public class CustomCursor
    {
        /// <summary>
        /// Lazily built fixed resize cursors. Each stays null until its getter first runs, and that
        /// getter returns the same instance afterwards.
        /// </summary>
        private Cursor CursorSizeNS = null;
        private Cursor CursorSizeWE = null;
        private Cursor CursorSizeNWSE = null;
        private Cursor CursorSizeNESW = null;
        private ImageBrush DragImageBrush = null;

        /// <summary>
        /// The icon bitmaps load from pack URIs into the application's resources when an instance
        /// is constructed. The getters freeze them as they are used.
        /// </summary>
        private BitmapImage sizeNSImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/arrow_resize_090.png", UriKind.RelativeOrAbsolute));
        private BitmapImage sizeWEImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/arrow_resize.png", UriKind.RelativeOrAbsolute));
        private BitmapImage sizeNWSEImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/arrow_resize_135.png", UriKind.RelativeOrAbsolute));
        private BitmapImage sizeNESWImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/arrow_resize_045.png", UriKind.RelativeOrAbsolute));
        private BitmapImage dragImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/object_drag.png", UriKind.RelativeOrAbsolute));
        private BitmapImage rotateImage = new BitmapImage(new Uri("pack://application:,,,/UserControls/Resources/Icons/object_rotate.png", UriKind.RelativeOrAbsolute));
        private ImageBrush RotateImagBrush = null;

        /// <summary>
        /// Cursors keyed by angle in degrees, rounded to a multiple of five. The fixed getters add
        /// theirs under 0, 45, 90 and 135, so GetCursor reuses them for nearby angles.
        /// </summary>
        private Dictionary<int, Cursor> rotatedCursors = new Dictionary<int, Cursor>();
        private const int kAngleSplits = 5;

        /// <summary>
        /// Looks up a cached cursor for an angle and returns null when there is no entry. Through
        /// nearestAngle it reports the key it tried, so on a miss the caller can use that same key.
        /// </summary>
        private Cursor GetNearestCursor(Dictionary<int, Cursor> rotatedCursors, double angle, ref int nearestAngle)
        {
            // Folds together angles that differ by 180 degrees, because a two-headed arrow looks
            // the same either way. The remainder keeps its sign, so negative angles give negative
            // keys.
            angle %= 180;
            // Adds 2, truncates, then floors to a multiple of five. For example, 47.6 gives 49 and
            // then 45, while 48 gives 50 and then 50. Angles from 3 up to just under 8 map to 5.
            nearestAngle = ((int)(angle + 2) / 5) * 5;
            if (rotatedCursors.ContainsKey(nearestAngle))
            {
                return rotatedCursors[nearestAngle];
            }

            return null;
        }


        /// <summary>
        /// Returns a left-right resize arrow turned to the given angle, reusing a cached cursor
        /// when its rounded key matches.
        /// </summary>
        public Cursor GetCursor(double angle)
        {
            int nearestAngle = 0;
            Cursor cursor = null;

            if ((cursor = GetNearestCursor(rotatedCursors, angle, ref nearestAngle)) == null)
            {
                // The image turns by the exact angle, not by the rounded key, about its centre
                // (origin 0.5, 0.5), so the arrow stays centred in the cursor.
                RotateTransform rotate = new RotateTransform(angle);
                var imageSizeWE = new Image() { Source = sizeWEImage };
                sizeNSImage.Freeze();
                imageSizeWE.RenderTransformOrigin = new Point(0.5, 0.5);
                imageSizeWE.RenderTransform = rotate;

                // The rendered element, the dictionary and the rounded key all go to the
                // rotated-cursor helper.
                cursor = UserControls.ObjectSelectionControl.RotatedBitmapCursor.CreateCursorFromUIElement(imageSizeWE, rotatedCursors, nearestAngle);
            }


            return cursor;
        }

        /// <summary>
        /// Returns one shared brush for the drag icon, created on the first call. Every later call
        /// returns the same instance.
        /// </summary>
        public ImageBrush GetDragImage()
        {
            if (DragImageBrush == null)
            {
                DragImageBrush = new ImageBrush();
                DragImageBrush.ImageSource = dragImage;
                dragImage.Freeze();
            }

            return DragImageBrush;
        }


        public ImageBrush GetRotateImageBrush()
        {
            if (RotateImagBrush == null)
            {
                RotateImagBrush = new ImageBrush();
                RotateImagBrush.ImageSource = rotateImage;
                // Freezing the brush makes it immutable, so no caller can change this shared
                // instance.
                RotateImagBrush.Freeze();
            }
            return RotateImagBrush;
        }

        /// <summary>
        /// Builds the up-down resize cursor once and stores it under 90 degrees.
        /// </summary>
        public Cursor GetCursorNS()
        {
            if (CursorSizeNS == null)
            {
                var imageSizeNS = new Image() { Source = sizeNSImage };
                sizeNSImage.Freeze();
                CursorSizeNS = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNS);

                // If GetCursor has already stored a cursor at this key, it is replaced. Later
                // GetCursor calls that round to 90 then return this fixed cursor.
                if (!rotatedCursors.Keys.Contains(90))
                {
                    rotatedCursors.Add(90, CursorSizeNS);
                }
                else
                {
                    rotatedCursors[90] = CursorSizeNS;
                }
            }
            return CursorSizeNS;
        }

        /// <summary>
        /// Same lazy pattern as GetCursorNS, stored under 0 degrees.
        /// </summary>
        public Cursor GetCursorWE()
        {
            if (CursorSizeWE == null)
            {
                var imageSizeWE = new Image() { Source = sizeWEImage };
                sizeWEImage.Freeze();
                CursorSizeWE = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeWE);

                if (!rotatedCursors.Keys.Contains(0))
                {
                    rotatedCursors.Add(0, CursorSizeWE);
                }
                else
                {
                    rotatedCursors[0] = CursorSizeWE;
                }
            }
            return CursorSizeWE;
        }

        /// <summary>
        /// Same lazy pattern, stored under 45 degrees.
        /// </summary>
        public Cursor GetCursorNWSE()
        {
            if (CursorSizeNWSE == null)
            {
                var imageSizeNWSE = new Image() { Source = sizeNWSEImage };
                sizeNWSEImage.Freeze();
                CursorSizeNWSE = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNWSE);

                if (!rotatedCursors.Keys.Contains(45))
                {
                    rotatedCursors.Add(45, CursorSizeNWSE);
                }
                else
                {
                    rotatedCursors[45] = CursorSizeNWSE;
                }
            }
            return CursorSizeNWSE;
        }

        /// <summary>
        /// Same lazy pattern, stored under 135 degrees.
        /// </summary>
        public Cursor GetCursorNESW()
        {
            if (CursorSizeNESW == null)
            {
                var imageSizeNESW = new Image() { Source = sizeNESWImage };
                sizeNESWImage.Freeze();
                CursorSizeNESW = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNESW);

                if (!rotatedCursors.Keys.Contains(135))
                {
                    rotatedCursors.Add(135, CursorSizeNESW);
                }
                else
                {
                    rotatedCursors[135] = CursorSizeNESW;
                }
            }
            return CursorSizeNESW;
        }

        /// <summary>
        /// Builds a new up-down cursor, turned about its centre by the exact angle, on every call.
        /// Nothing is cached, so repeated calls with the same angle each create another cursor.
        /// </summary>
        public Cursor GetCursorNSWithAngle(double angle)
        {
            RotateTransform rotate = new RotateTransform(angle);
            var imageSizeNS = new Image() { Source = sizeNSImage };
            sizeNSImage.Freeze();
            imageSizeNS.RenderTransformOrigin = new Point(0.5, 0.5);
            imageSizeNS.RenderTransform = rotate;
            var cursor = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNS);
            return cursor;
        }


        /// <summary>
        /// Uncached like GetCursorNSWithAngle, but it starts from the left-right arrow.
        /// </summary>
        public Cursor GetCursorWEWithAngle(double angle)
        {
            RotateTransform rotate = new RotateTransform(angle);
            var imageSizeWE = new Image() { Source = sizeWEImage };
            sizeWEImage.Freeze();
            imageSizeWE.RenderTransformOrigin = new Point(0.5, 0.5);
            imageSizeWE.RenderTransform = rotate;
            var cursor = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeWE);
            return cursor;

        }

        /// <summary>
        /// Uncached rotated cursor built from the NWSE arrow image.
        /// </summary>
        public Cursor GetCursorNWSEWithAngle(double angle)
        {
            RotateTransform rotate = new RotateTransform(angle);
            var imageSizeNWSE = new Image() { Source = sizeNWSEImage };
            sizeNWSEImage.Freeze();
            imageSizeNWSE.RenderTransformOrigin = new Point(0.5, 0.5);
            imageSizeNWSE.RenderTransform = rotate;
            var cursor = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNWSE);
            return cursor;
        }

        /// <summary>
        /// Uncached rotated cursor built from the NESW arrow image.
        /// </summary>
        public Cursor GetCursorNESWWithAngle(double angle)
        {
            RotateTransform rotate = new RotateTransform(angle);
            var imageSizeNESW = new Image() { Source = sizeNESWImage };
            sizeNESWImage.Freeze();
            imageSizeNESW.RenderTransformOrigin = new Point(0.5, 0.5);
            imageSizeNESW.RenderTransform = rotate;
            var cursor = ObjectSelectionControl.CursorFromBitmap.CreateCursorFromUIElement(imageSizeNESW);
            return cursor;
        }

    }

}
