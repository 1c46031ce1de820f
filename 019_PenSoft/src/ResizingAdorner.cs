/*
 * Places five Thumb controls over an element: an invisible thumb covering the element that drags
 * it, and four corner handles that resize it. Each thumb's DragDelta passes its horizontal and
 * vertical change to Move or Resize. These read the element's Canvas.Left and Canvas.Top (unset
 * counts as 0) and its size, then write new Width, Height, Left and Top values. ArrangeOverride
 * places the thumbs from the element's rendered size, and the VisualCollection makes them the
 * adorner's visual children. The attached Left and Top values only position the element when its
 * parent is a Canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// Corner handles that resize an element placed on a Canvas, and a middle area that moves it.
    /// Unless AllowMoveOutsideParent is set, the element stays inside its parent.
    /// </summary>
    public class ResizingAdorner : Adorner
    {
        private const double ThumbSize = 12;
        private const double MinimumSize = 10;

        private readonly VisualCollection visualChildren;
        private readonly Thumb moveThumb;
        private readonly Thumb topLeft;
        private readonly Thumb topRight;
        private readonly Thumb bottomLeft;
        private readonly Thumb bottomRight;

        /// <summary>
        /// Defaults to true, so no clamping to the parent happens unless a caller sets it to false.
        /// </summary>
        public bool AllowMoveOutsideParent { get; set; } = true;

        public ResizingAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            visualChildren = new VisualCollection(this);
            // At zero opacity the thumb still receives input while staying invisible. It is added
            // first, so the corner thumbs added after it are drawn above it and take presses on
            // the corners.
            moveThumb = new Thumb { Opacity = 0, Cursor = Cursors.SizeAll };
            moveThumb.DragDelta += (s, e) => Move(e.HorizontalChange, e.VerticalChange);
            visualChildren.Add(moveThumb);
            // The flags say which edges move with the corner: top-left moves the left and top
            // edges, and bottom-right moves neither.
            topLeft = CornerThumb(Cursors.SizeNWSE, (dx, dy) => Resize(dx, dy, true, true));
            topRight = CornerThumb(Cursors.SizeNESW, (dx, dy) => Resize(dx, dy, false, true));
            bottomLeft = CornerThumb(Cursors.SizeNESW, (dx, dy) => Resize(dx, dy, true, false));
            bottomRight = CornerThumb(Cursors.SizeNWSE, (dx, dy) => Resize(dx, dy, false, false));
        }

        private Thumb CornerThumb(Cursor cursor, Action<double, double> onDrag)
        {
            Thumb thumb = new Thumb { Width = ThumbSize, Height = ThumbSize, Cursor = cursor, Background = Brushes.White, BorderBrush = Brushes.Gray };
            thumb.DragDelta += (s, e) => onDrag(e.HorizontalChange, e.VerticalChange);
            visualChildren.Add(thumb);
            return thumb;
        }

        private FrameworkElement Element
        {
            get { return (FrameworkElement)AdornedElement; }
        }

        private static double Left(FrameworkElement element)
        {
            double left = Canvas.GetLeft(element);
            // An unset Canvas.Left reads as NaN, which is treated as 0 so the sums stay finite.
            return double.IsNaN(left) ? 0 : left;
        }

        private static double Top(FrameworkElement element)
        {
            double top = Canvas.GetTop(element);
            return double.IsNaN(top) ? 0 : top;
        }

        private void Move(double dx, double dy)
        {
            FrameworkElement element = Element;
            double left = Left(element) + dx;
            double top = Top(element) + dy;
            if (!AllowMoveOutsideParent && element.Parent is FrameworkElement parent)
            {
                // Keeps the element inside the parent. Example: parent 500 wide, element 100 wide,
                // left 450 becomes 400. When the element is wider than the parent, the upper bound
                // is negative and Max makes it 0.
                left = Math.Max(0, Math.Min(left, parent.ActualWidth - element.ActualWidth));
                top = Math.Max(0, Math.Min(top, parent.ActualHeight - element.ActualHeight));
            }
            Canvas.SetLeft(element, left);
            Canvas.SetTop(element, top);
        }

        /// <summary>
        /// Moves one corner: a left or top corner also moves the element so the opposite edge
        /// stays where it is. Sizes respect MinWidth/MaxWidth and, when kept inside, the parent.
        /// </summary>
        private void Resize(double dx, double dy, bool fromLeft, bool fromTop)
        {
            FrameworkElement element = Element;
            double left = Left(element);
            double top = Top(element);
            // Width is NaN when the element sizes itself, so its laid-out ActualWidth is used
            // instead.
            double width = double.IsNaN(element.Width) ? element.ActualWidth : element.Width;
            double height = double.IsNaN(element.Height) ? element.ActualHeight : element.Height;

            // Example: width 100, top-left drag with dx 30 gives 70 and moves left by 30. With dx
            // 95, the width of 5 is clamped to 10 and left moves by 90, so the right edge stays
            // put.
            double newWidth = Clamp(fromLeft ? width - dx : width + dx, Math.Max(MinimumSize, element.MinWidth), element.MaxWidth);
            double newHeight = Clamp(fromTop ? height - dy : height + dy, Math.Max(MinimumSize, element.MinHeight), element.MaxHeight);
            double newLeft = fromLeft ? left + (width - newWidth) : left;
            double newTop = fromTop ? top + (height - newHeight) : top;

            if (!AllowMoveOutsideParent && element.Parent is FrameworkElement parent)
            {
                // A left edge pushed past 0 by 20 shrinks the width by 20, so the right edge
                // doesn't move.
                if (newLeft < 0)
                {
                    newWidth += newLeft;
                    newLeft = 0;
                }
                if (newTop < 0)
                {
                    newHeight += newTop;
                    newTop = 0;
                }
                // Stops the right and bottom edges at the parent's laid-out size.
                newWidth = Math.Min(newWidth, parent.ActualWidth - newLeft);
                newHeight = Math.Min(newHeight, parent.ActualHeight - newTop);
            }

            element.Width = newWidth;
            element.Height = newHeight;
            Canvas.SetLeft(element, newLeft);
            Canvas.SetTop(element, newTop);
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Uses the rendered size from the last layout pass, so the handles follow the
            // element's actual size.
            double w = AdornedElement.RenderSize.Width;
            double h = AdornedElement.RenderSize.Height;
            moveThumb.Arrange(new Rect(0, 0, w, h));
            // Each handle is centred on its corner, with half of it outside the element.
            topLeft.Arrange(new Rect(-ThumbSize / 2, -ThumbSize / 2, ThumbSize, ThumbSize));
            topRight.Arrange(new Rect(w - ThumbSize / 2, -ThumbSize / 2, ThumbSize, ThumbSize));
            bottomLeft.Arrange(new Rect(-ThumbSize / 2, h - ThumbSize / 2, ThumbSize, ThumbSize));
            bottomRight.Arrange(new Rect(w - ThumbSize / 2, h - ThumbSize / 2, ThumbSize, ThumbSize));
            return finalSize;
        }

        /// <summary>
        /// Together with GetVisualChild, this exposes the thumbs to WPF so they are drawn and
        /// receive input.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return visualChildren.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return visualChildren[index];
        }
    }
}
