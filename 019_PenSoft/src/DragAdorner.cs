using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PenSoft
{
    /// <summary>
    /// The ghost of an item being dragged: a copy of its look (a brush) drawn at an offset from the
    /// adorned element that follows the pointer.
    /// </summary>
    public class DragAdorner : Adorner
    {
        private readonly Rectangle child;
        private double offsetLeft;
        private double offsetTop;

        public DragAdorner(UIElement adornedElement, Size size, Brush brush)
            : base(adornedElement)
        {
            child = new Rectangle { Width = size.Width, Height = size.Height, Fill = brush, IsHitTestVisible = false };
            IsHitTestVisible = false;
            AddVisualChild(child);
        }

        public double OffsetLeft
        {
            get { return offsetLeft; }
            set
            {
                offsetLeft = value;
                UpdatePosition();
            }
        }

        public double OffsetTop
        {
            get { return offsetTop; }
            set
            {
                offsetTop = value;
                UpdatePosition();
            }
        }

        public void SetOffsets(double left, double top)
        {
            offsetLeft = left;
            offsetTop = top;
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            AdornerLayer layer = Parent as AdornerLayer;
            if (layer != null)
            {
                layer.Update(AdornedElement);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child.Measure(constraint);
            return child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            GeneralTransformGroup result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            result.Children.Add(new TranslateTransform(offsetLeft, offsetTop));
            return result;
        }
    }
}
