using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PenSoft;

namespace ObjectSelectionControl
{
    /// <summary>
    /// The frame around a selected object on the drawing canvas: it shows the object's image
    /// while the object is moved, resized or rotated, and carries the resize handles
    /// (ResizeThumb) and the rotate handle (RotateThumb) that act on it.
    /// </summary>
    public class SelectionControl : ContentControl
    {
        private const double ThumbSize = 14;

        private readonly Image image = new Image { Stretch = Stretch.Fill, IsHitTestVisible = false };
        private readonly Grid frame = new Grid();
        private readonly SelectionObjectType objectType;
        private BitmapSource originalImage;
        private double rotateAngle;

        /// <summary>
        /// Set while the object is being moved, resized or rotated.
        /// </summary>
        public bool IsMoving { get; set; }

        /// <summary>
        /// Set while a stylus drags one of the handles.
        /// </summary>
        public bool IsStylusDraging { get; set; }

        /// <summary>
        /// The angle of the object; the rotate handle turns the control's RotateTransform, so the
        /// angle is read from there when there is one.
        /// </summary>
        public double RotateAngle
        {
            get
            {
                RotateTransform rotate = RenderTransform as RotateTransform;
                return rotate != null ? rotate.Angle : rotateAngle;
            }
            set
            {
                rotateAngle = value;
                RotateTransform rotate = RenderTransform as RotateTransform;
                if (rotate != null && !rotate.IsFrozen)
                {
                    rotate.Angle = value;
                }
            }
        }

        public SelectionControl(BitmapSource originalImage, double height, double width, SelectionObjectType objectType)
        {
            this.originalImage = originalImage;
            this.objectType = objectType;
            Height = height;
            Width = width;
            RenderTransformOrigin = new Point(0.5, 0.5);
            Background = Brushes.Transparent;

            // The handles find the control through their DataContext.
            frame.DataContext = this;
            frame.Children.Add(image);
            frame.Children.Add(new Border { BorderBrush = new SolidColorBrush(Color.FromRgb(0x33, 0x99, 0xFF)), BorderThickness = new Thickness(1), IsHitTestVisible = false });
            AddResizeThumbs();
            if (objectType != SelectionObjectType.Sheet)
            {
                frame.Children.Add(new RotateThumb
                {
                    Width = ThumbSize,
                    Height = ThumbSize,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(0, -3 * ThumbSize, 0, 0),
                    Background = ((App)Application.Current).customCursor.GetRotateImageBrush(),
                });
            }
            Content = frame;
        }

        /// <summary>
        /// Corner handles for every kind; a line has no side handles.
        /// </summary>
        private void AddResizeThumbs()
        {
            HorizontalAlignment[] horizontal = { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right };
            VerticalAlignment[] vertical = { VerticalAlignment.Top, VerticalAlignment.Center, VerticalAlignment.Bottom };
            foreach (VerticalAlignment v in vertical)
            {
                foreach (HorizontalAlignment h in horizontal)
                {
                    bool corner = h != HorizontalAlignment.Center && v != VerticalAlignment.Center;
                    bool middle = h == HorizontalAlignment.Center && v == VerticalAlignment.Center;
                    if (middle || (!corner && objectType == SelectionObjectType.Line))
                    {
                        continue;
                    }
                    frame.Children.Add(new ResizeThumb
                    {
                        Width = ThumbSize,
                        Height = ThumbSize,
                        HorizontalAlignment = h,
                        VerticalAlignment = v,
                        Margin = new Thickness(-ThumbSize / 2),
                        Background = Brushes.White,
                        BorderBrush = Brushes.Gray,
                    });
                }
            }
        }

        /// <summary>
        /// Gives each resize handle the arrow cursor of its direction turned by the object's angle.
        /// </summary>
        public void RotateCursor(double angle)
        {
            CustomCursor cursors = ((App)Application.Current).customCursor;
            foreach (UIElement child in frame.Children)
            {
                ResizeThumb thumb = child as ResizeThumb;
                if (thumb == null)
                {
                    continue;
                }
                bool horizontalEdge = thumb.HorizontalAlignment == HorizontalAlignment.Center;
                bool verticalEdge = thumb.VerticalAlignment == VerticalAlignment.Center;
                bool falling = (thumb.HorizontalAlignment == HorizontalAlignment.Left) == (thumb.VerticalAlignment == VerticalAlignment.Top);
                if (horizontalEdge)
                {
                    thumb.Cursor = cursors.GetCursorNSWithAngle(angle);
                }
                else if (verticalEdge)
                {
                    thumb.Cursor = cursors.GetCursorWEWithAngle(angle);
                }
                else if (falling)
                {
                    thumb.Cursor = cursors.GetCursorNWSEWithAngle(angle);
                }
                else
                {
                    thumb.Cursor = cursors.GetCursorNESWWithAngle(angle);
                }
            }
        }

        /// <summary>
        /// The object was redrawn: new image, size and place on the canvas.
        /// </summary>
        public void UpdateSelectionControl(BitmapSource originalImage, double height, double width, Point location)
        {
            this.originalImage = originalImage;
            Height = height;
            Width = width;
            Canvas.SetLeft(this, location.X);
            Canvas.SetTop(this, location.Y);
            if (image.Source != null)
            {
                image.Source = originalImage;
            }
        }

        /// <summary>
        /// Replaces the object's image.
        /// </summary>
        public void UpdateImage(BitmapSource originalImage)
        {
            this.originalImage = originalImage;
            if (image.Source != null)
            {
                image.Source = originalImage;
            }
        }

        /// <summary>
        /// Shows the object's image in the frame, so it follows a move, resize or rotation.
        /// </summary>
        public void CallUpdateImage()
        {
            image.Source = originalImage;
        }

        /// <summary>
        /// Hides the image again once the object was redrawn on the canvas.
        /// </summary>
        public void UpdateNullImage()
        {
            image.Source = null;
        }

        /// <summary>
        /// The bounds of the (possibly rotated) frame in the coordinates of the given element.
        /// </summary>
        public Rect GetEnclosedBounds(Visual relativeTo)
        {
            return TransformToVisual(relativeTo).TransformBounds(new Rect(RenderSize));
        }
    }
}
