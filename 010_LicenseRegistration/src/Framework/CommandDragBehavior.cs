/*
 * Lets the user drag the host window by an element. A left mouse press hands off to
 * Window.DragMove. Pen input moves the window by hand: the stylus is captured on down, and each
 * move adds the change in the pen's window-relative position to the window's Left and Top. Capture
 * is released on leave or up. lastPoint is the state shared between the down and move handlers.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace LicenseRegistration.Framework
{
    public class CommandDragBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandDragBehavior), new PropertyMetadata(defaultValue: null));

        /// <summary>
        /// Pen position relative to the window, recorded on StylusDown.
        /// </summary>
        private Point lastPoint = new Point(0d, 0d);

        public object CommandParameter
        {
            get
            {
                return GetValue(CommandParameterProperty);
            }
            set
            {
                SetValue(CommandParameterProperty, value);
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseDown += (sender, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws unless the left button is down, which this check ensures.
                    Window.GetWindow(sender as FrameworkElement).DragMove();
                }
            };
            this.AssociatedObject.StylusDown += (sender, e) =>
            {
                // Capture keeps StylusMove arriving while the pen moves faster than the element.
                this.AssociatedObject.CaptureStylus();
                lastPoint = e.GetPosition(Window.GetWindow(sender as FrameworkElement));
                e.Handled = true;
            };
            this.AssociatedObject.StylusMove += (sender, e) =>
            {
                var
                    win = Window.GetWindow(sender as FrameworkElement);
                var
                    newPoint = e.GetPosition(win);
                // lastPoint is never updated, because moving the window by the delta brings the
                // relative position back. For example, down at (50,20) and move to (60,25) shifts
                // the window by (10,5), leaving the pen at (50,20) again.
                win.Left += newPoint.X - lastPoint.X;
                win.Top += newPoint.Y - lastPoint.Y;

                e.Handled = true;
            };
            this.AssociatedObject.StylusLeave += (sender, e) =>
            {
                this.AssociatedObject.ReleaseStylusCapture();
                e.Handled = true;
            };
            this.AssociatedObject.StylusUp += (sender, e) =>
            {
                this.AssociatedObject.ReleaseStylusCapture();
                e.Handled = true;
            };
        }
    }
}
