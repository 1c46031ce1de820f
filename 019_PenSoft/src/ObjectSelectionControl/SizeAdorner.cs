/*
 * Draws a small dark, rounded label that shows the adorned element's width and height in whole
 * units, centred 4 units below the element. The text is reformatted and the label rearranged each
 * time the element's size changes, and hit testing is off for the adorner.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace ObjectSelectionControl
{
    /// <summary>
    /// Shows the width and height of a selected object below it while it is resized.
    /// </summary>
    public class SizeAdorner : Adorner
    {
        private readonly Border chrome;
        private readonly TextBlock text;

        public SizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            text = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(4, 1, 4, 1) };
            chrome = new Border { Background = new SolidColorBrush(Color.FromArgb(0xC0, 0x33, 0x33, 0x33)), CornerRadius = new CornerRadius(2), Child = text };
            // Hit testing is off, so pointer input reaches whatever lies under the label.
            IsHitTestVisible = false;
            AddVisualChild(chrome);
            // The text is refreshed on every resize of the item, and a new arrange is queued so
            // the label stays centred under the new size.
            designerItem.SizeChanged += (s, e) => UpdateText();
            UpdateText();
        }

        private void UpdateText()
        {
            Size size = AdornedElement.RenderSize;
            // For example, a size of 120.6 by 80.2 is shown as "121 x 80".
            text.Text = string.Format(CultureInfo.InvariantCulture, "{0:F0} x {1:F0}", size.Width, size.Height);
            InvalidateArrange();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The label is measured with no limit so that its DesiredSize is its natural size,
            // which ArrangeOverride reads.
            chrome.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size element = AdornedElement.RenderSize;
            Size label = chrome.DesiredSize;
            // For example, with an element of 200 by 100 and a label of 60 by 20, the label is
            // placed at (70, 104).
            chrome.Arrange(new Rect((element.Width - label.Width) / 2, element.Height + 4, label.Width, label.Height));
            return finalSize;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return chrome;
        }
    }
}
