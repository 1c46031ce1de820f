/*
 * Shows content as a lightweight popup inside an existing Panel. It adds a top-left aligned Grid
 * to that panel and places it through its left and top Margin, not through a separate popup
 * window. A caller sets PlacementTarget first, which records the target's position in parent
 * coordinates. It then sets HorizontalOffset and VerticalOffset, which add that position and write
 * the result into Margin. AdjustHorizontalPlacement pulls the panel back inside the window's right
 * edge, and SizeChanged re-runs it once a real width is known. Opening hooks the host window's
 * PreviewMouseDown so that a press outside the panel closes it, and Unloaded unhooks everything
 * and drops the stored parent, child and window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PenSoft
{
    public class PopUpPanel : Grid
    {
        /// <summary>
        /// Lifts the popup this many units above the placement target, and is also the smallest
        /// left margin that AdjustHorizontalPlacement allows before its 4K step.
        /// </summary>
        private const int kVertOffset = 30;
        /// <summary>
        /// Extra gap kept between the popup's right edge and the right edge of the window when the
        /// popup would overflow it.
        /// </summary>
        private const int kHorzOffset = 45;
        /// <summary>
        /// Read once, when the type is first used. The 4K branch of AdjustHorizontalPlacement asks
        /// Globals for the factor again on each call instead of using this value.
        /// </summary>
        private static System.Windows.Point monitorScalingFactor = Globals.GetCurrentScalingFactor();
        /// <summary>
        /// Position of the placement target in parent coordinates, already raised by kVertOffset.
        /// HorizontalOffset and VerticalOffset add it at the moment they are set, so later changes
        /// to it do not move an already placed popup.
        /// </summary>
        private Point offsetPoint;
        private Panel parentElement;
        private Window parentWindow;
        private UIElement popupChild;
        /// <summary>
        /// Last target position with a positive Y. It is reused when the target reports a Y at or
        /// above the parent's top, and it starts at (0,0).
        /// </summary>
        private Point prevPosition;

        private double horizontalOffset;

        private double verticalOffset;

        public PopUpPanel()
        {
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Loaded += new RoutedEventHandler(PopUpPanel_Loaded);
            Unloaded += new RoutedEventHandler(PopUpPanel_Unloaded);
            SizeChanged += new SizeChangedEventHandler(PopUpPanel_SizeChanged);
        }

        /// <summary>
        /// Inserts itself into the parent's children and hosts child as its only content, so the
        /// popup is part of the parent's layout as soon as it is constructed.
        /// </summary>
        public PopUpPanel(Panel parent, UIElement child)
        {
            parentElement = parent;
            parent.Children.Add(this);

            if (popupChild == null)
            {
                popupChild = child;
                this.Children.Add(popupChild);
            }

            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            Loaded += new RoutedEventHandler(PopUpPanel_Loaded);
            Unloaded += new RoutedEventHandler(PopUpPanel_Unloaded);
            SizeChanged += new SizeChangedEventHandler(PopUpPanel_SizeChanged);
        }

        /// <summary>
        /// The window can only be found once the panel is in a loaded tree. With the parameterless
        /// constructor, the first child added in markup becomes popupChild.
        /// </summary>
        private void PopUpPanel_Loaded(object sender, RoutedEventArgs e)
        {
            if (parentWindow == null)
                parentWindow = Window.GetWindow(parentElement);

            if (popupChild == null && 0 < this.Children.Count)
            {
                popupChild = this.Children[0];
            }
        }

        /// <summary>
        /// Detaches every handler this class attached, including Loaded and Unloaded themselves. It
        /// also removes the hosted child and clears the stored parent, child and window, so the
        /// panel no longer references them.
        /// </summary>
        private void PopUpPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(PopUpPanel_Loaded);
            this.Unloaded -= new RoutedEventHandler(PopUpPanel_Unloaded);
            this.SizeChanged -= new SizeChangedEventHandler(PopUpPanel_SizeChanged);

            if (parentWindow != null)
                parentWindow.PreviewMouseDown -= new MouseButtonEventHandler(parentWindow_PreviewMouseDown);

            if (popupChild != null)
                this.Children.Remove(popupChild);

            parentElement = null;
            popupChild = null;
            parentWindow = null;
        }

        /// <summary>
        /// Margins set before layout were adjusted against an empty or stale width. Once a real,
        /// non-zero size arrives, both stored offsets are run through the placement adjusters
        /// again, and Right and Bottom are kept as they are.
        /// </summary>
        private void PopUpPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!e.NewSize.IsEmpty && !double.IsNaN(e.NewSize.Width) && !double.IsNaN(e.NewSize.Height))
            {
                if (!Globals.IsDoubleValuesSame(e.NewSize.Width, 0))
                {
                    this.Margin = new Thickness(AdjustHorizontalPlacement(horizontalOffset), AdjustVerticalPlacement(verticalOffset), this.Margin.Right, this.Margin.Bottom);
                }
            }
        }

        /// <summary>
        /// Keeps parentElement in step when the panel is moved to a new parent. The logical parent
        /// must be a Panel, or the cast throws InvalidCastException. The window is looked up only
        /// if it is not already known.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            if (this.Parent != null)
            {
                parentElement = (Panel)this.Parent;
                if (parentWindow == null)
                    parentWindow = Window.GetWindow(parentElement);
            }
        }

        private void parentWindow_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Closes when no part of the popup is hit at the press point, so presses on the
            // popup content keep it open.
            if (this.InputHitTest(e.GetPosition(this)) == null)
                IsOpen = false;
        }

        #region properties

        /// <summary>
        /// Open means Visible. Closing uses Hidden, so the panel keeps its layout space. Opening
        /// before a window is known shows the panel without the close-on-outside-press behaviour.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.Visibility == Visibility.Visible;
            }
            set
            {
                OpenClosePopup(value);

                if (value)
                    StartPopupCapture();
                else
                    EndPopupCapture();
            }
        }

        /// <summary>
        /// The getter always returns null. Setting a target converts its top-left corner into
        /// parentElement coordinates; for example, a target at (100, 200) gives offsetPoint (100,
        /// 170). A target at a Y of 0 or less reuses the last positive position. Setting null
        /// closes the popup, and nothing happens at all while parentElement is unknown.
        /// </summary>
        public UIElement PlacementTarget
        {
            get
            {
                return null;
            }
            set
            {
                if (parentElement != null)
                {
                    if (null != value)
                    {
                        offsetPoint = value.TranslatePoint(new Point(0, 0), parentElement);

                        if (offsetPoint.Y > 0)
                            prevPosition = new Point(offsetPoint.X, offsetPoint.Y);

                        offsetPoint = new Point(prevPosition.X, prevPosition.Y - kVertOffset);
                    }
                    else
                    {
                        IsOpen = false;
                    }
                }
            }
        }

        private void OpenClosePopup(bool isOpen)
        {
            this.Visibility = isOpen ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Removing before adding keeps a single subscription when IsOpen is set to true more than
        /// once.
        /// </summary>
        private void StartPopupCapture()
        {
            if (parentWindow != null)
            {
                parentWindow.PreviewMouseDown -= new MouseButtonEventHandler(parentWindow_PreviewMouseDown);
                parentWindow.PreviewMouseDown += new MouseButtonEventHandler(parentWindow_PreviewMouseDown);
            }
        }

        private void EndPopupCapture()
        {
            if (parentWindow != null)
                parentWindow.PreviewMouseDown -= new MouseButtonEventHandler(parentWindow_PreviewMouseDown);
        }

        private double AdjustVerticalPlacement(double currentPlacement)
        {
            double result = currentPlacement;
            return result;
        }

        /// <summary>
        /// Example at scaling factor 1 with a window width of 1920: placement 1800 with width 300
        /// overflows by 180, so the result is 1800 - 180 - 45 = 1575, and the right edge sits 45
        /// inside the window. Results below 30 are raised to 30. Without a window or a measured
        /// size, the input is returned unchanged.
        /// </summary>
        private double AdjustHorizontalPlacement(double currentPlacement)
        {
            double result = currentPlacement;
            if (parentWindow != null && !this.RenderSize.IsEmpty)
            {
                double offset = (currentPlacement + this.RenderSize.Width) - (parentWindow.Width / monitorScalingFactor.X);

                // WideBoard mode measures the overflow against the fixed App.WIDEBOARDWIDTH
                // instead of the window's width.
                if (((App)System.Windows.Application.Current).ApplicationMode == App.AppMode.WideBoard)
                {
                    offset = (currentPlacement + this.RenderSize.Width) - (App.WIDEBOARDWIDTH / monitorScalingFactor.X);
                }

                if (offset >= 0)
                    result = (currentPlacement - offset) - kHorzOffset;

                if (result < kVertOffset)
                    result = kVertOffset;

                // On 4K displays, a popup whose scaled right edge passes the window width is moved
                // a further 45 divided by the scaling factor to the left. This runs after the
                // minimum-of-30 clamp, so it can leave the result below 30.
                if (Globals.CheckIs4KResolution())
                {
                    if ((this.ActualWidth + currentPlacement) * Globals.GetCurrentScalingFactor().X > parentWindow.Width)
                    {
                        result = result - (kHorzOffset / Globals.GetCurrentScalingFactor().X);
                    }
                }
            }
            return result;
        }

        public PlacementMode Placement
        {
            get;
            set;
        }

        /// <summary>
        /// Stores the given value plus offsetPoint.X, and the getter returns that sum, so writing
        /// the getter's result back shifts the popup by offsetPoint.X again. PlacementTarget has to
        /// be set first for its position to be included.
        /// </summary>
        public double HorizontalOffset
        {
            get
            {
                return horizontalOffset;
            }
            set
            {
                horizontalOffset = value + offsetPoint.X;

                this.Margin = new Thickness(AdjustHorizontalPlacement(horizontalOffset), this.Margin.Top, this.Margin.Right, this.Margin.Bottom);
            }
        }

        /// <summary>
        /// The top margin becomes value plus offsetPoint.Y, because AdjustVerticalPlacement returns
        /// its input unchanged. The same sum is what the getter returns.
        /// </summary>
        public double VerticalOffset
        {
            get
            {
                return verticalOffset;
            }
            set
            {
                verticalOffset = value + offsetPoint.Y;

                this.Margin = new Thickness(this.Margin.Left, AdjustVerticalPlacement(verticalOffset), this.Margin.Right, this.Margin.Bottom);
            }
        }
        #endregion
    }
}
