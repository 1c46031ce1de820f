/*
 * A toggle arrow: each activation flips Angle between 0 and 180, records the result in
 * IsNormalState and raises ArrowClicked. Every change of Angle animates the rotation of imgControl
 * from the old angle to the new one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace PenSoft
{
    public partial class ArrowButtonControl : UserControl
    {
        #region Constructor
        public event ArrowClickEventHandler ArrowClicked = delegate { };
        public ArrowButtonControl()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region UI Events
        private void AutoHideButtonClicked(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A mouse event with a StylusDevice was promoted from pen input, and the stylus
            // overload handles pen input. Returning here keeps one pen tap from toggling twice.
            if (e.StylusDevice != null)
                return;
            SetAngle(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Any positive angle resets to 0 and marks the normal state; 0 or a negative angle goes to
        /// 180 and clears it.
        /// </summary>
        private void SetAngle(object sender)
        {
            if (Angle > 0)
            {
                Angle = 0;
                IsNormalState = true;
            }
            else
            {
                Angle = 180;
                IsNormalState = false;
            }
            if (ArrowClicked != null)
            {
                ArrowClicked(sender);
            }
        }

        private void AutoHideButtonClicked(object sender, System.Windows.Input.TouchEventArgs e)
        {
            SetAngle(sender);
            e.Handled = true;
        }

        private void AutoHideButtonClicked(object sender, System.Windows.Input.StylusEventArgs e)
        {
            SetAngle(sender);
            e.Handled = true;
        }
        #endregion

        #region dependency properties
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register(
           "Angle", typeof(double), typeof(ArrowButtonControl),
           new UIPropertyMetadata(0.0, AngleChanged));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        #endregion

        #region Dependency / animation related functions
        /// <summary>
        /// Runs for every change of Angle, including one set from XAML or a binding, not only from
        /// SetAngle.
        /// </summary>
        private static void AngleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ArrowButtonControl).PerformAnimation((double)e.OldValue, (double)e.NewValue);
        }

        /// <summary>
        /// Each change builds a new storyboard. SpeedRatio 2 plays the default one-second
        /// DoubleAnimation in half a second. The property path needs imgControl's RenderTransform
        /// to be a RotateTransform.
        /// </summary>
        private void PerformAnimation(double oldValue, double newValue)
        {
            Storyboard story = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            da.From = oldValue;
            da.To = newValue;
            da.SpeedRatio = 2;
            story.Children.Add(da);
            Storyboard.SetTarget(da, imgControl);
            Storyboard.SetTargetProperty(da, new System.Windows.PropertyPath("(Rectangle.RenderTransform).(RotateTransform.Angle)"));
            story.Begin();
        }
        #endregion

        #region Data
        public bool IsNormalState = true;
        #endregion Data 
    }

}
