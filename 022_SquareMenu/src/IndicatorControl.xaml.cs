/*
 * A WPF user control shows a draggable indicator icon, a Thumb, inside a canvas and exposes its
 * icon, size, pen id and position to bindings through INotifyPropertyChanged. Dragging the thumb
 * moves the element three Parent levels above it on the canvas. When the drag ends, CheckBounds
 * snaps that element back inside the window and the new position is published through
 * IndicatorPosition. IsMoving is set while dragging and cleared on drag completion, mouse leave or
 * stylus out of range. ZoomIn and ZoomOut do nothing while it is set.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace SquareMenu
{
    /// <summary>
    /// Interaction logic for IndicatorControl.xaml
    /// </summary>
    public partial class IndicatorControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one storyboard is shared by every instance; CheckBounds appends its bounce
        /// animations to this Children collection.
        /// </summary>
        private static Storyboard stBoundAnim = new Storyboard();

        private enum IndicatorControlState
        {
            ZoomedIn,
            ZoomedOut
        }
        
        private BitmapImage _indicatorBitMapImage;
        private bool _IsDragable;
        private Point _indicatorPosition;
        /// <summary>
        /// Ancestor resolved by SetParentControl when the control loads; CheckBoundry reads its
        /// ActualWidth and ActualHeight as the limits.
        /// </summary>
        private FrameworkElement IndicatorParentControl;

        public BitmapImage IndicatorBitMapImage
        {
            get { return _indicatorBitMapImage; }
            set
            {
                // The setter raises no change notification, so callers that need bindings
                // refreshed go through IndicatorIconChange, which raises it.
                if (value != _indicatorBitMapImage)
                {
                    _indicatorBitMapImage = value;
                }
            }
        }

        public string IndicatorParentControlName
        {
            get;
            set;
        }

        public bool IsDragable
        {
            get { return _IsDragable; }
            set 
            {
                // The setter reads IndicatorThumb, so it can only run after InitializeComponent
                // has created the thumb. Hidden, unlike Collapsed, keeps the thumb's layout space.
                if(value == false)
                {
                    IndicatorThumb.Visibility = Visibility.Hidden;
                }
                else
                {
                    IndicatorThumb.Visibility = Visibility.Visible;
                }
                _IsDragable = value; 
            }
        }

        /// <summary>
        /// Refers to the top left corner of this indicator control in Canvas coordinates
        /// </summary>
        public Point IndicatorPosition
        {
            get { return _indicatorPosition; }
            internal set
            {
                _indicatorPosition = value;
                // The notification name is "PositionChanged", not the property name, so listeners
                // must match on that string.
                OnPropertyChanged("PositionChanged");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsMoving
        {
            get;
            set;
        }

        public double indicatoriconSize { get; set;}

        public int PenID
        {
            get;
            set;
        }

        /// <summary>
        /// Property to determine if the Pen ID cooresponding to the 
        /// current indicator item can be shown to the user or not.
        /// Based on Global settings.
        /// </summary>
        public Visibility PenIdVisibility
        {
            get;
            set;
        }


	    public System.Windows.Media.SolidColorBrush OuterBorder
	    {
		    get;
		    set;
	    }

        public BitmapImage SapphirePenImage
        {
            get;
            set;
        }
                
        #region Constructor
        public IndicatorControl()
        {
            InitializeComponent();
            
            // Bindings on the thumb resolve against this control's own properties, so notified
            // names must match the bound property names.
            this.IndicatorThumb.DataContext = this;

            // Must follow InitializeComponent because the IsDragable setter touches
            // IndicatorThumb.
            this.IsDragable = true;

            indicatoriconSize = 72;
        }

        #endregion

        #region Methods

        public void HideIndicator()
        {
            this.Visibility = Visibility.Collapsed;
        }

        public void ShowIndicator()
        {
            this.Visibility = Visibility.Visible;
        }
        #endregion

        private void SetParentControl()
        {
            IndicatorParentControl = this.Parent as FrameworkElement;
            // The walk starts at the direct logical parent and follows Parent upward until a name
            // matches. IndicatorParentControlName must therefore name an ancestor; otherwise the
            // chain reaches null and reading Name throws.
            while (IndicatorParentControl.Name != this.IndicatorParentControlName)
            {
                IndicatorParentControl = IndicatorParentControl.Parent as FrameworkElement;
            }
        }

        #region Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
          // Done on Loaded because the parent chain is in place by then.
          SetParentControl();
        }

        /// <summary>
        /// Fades the thumb's opacity to 0.01 over 0.5 seconds. When the fade finishes, st_Completed
        /// enlarges the thumb to three times its size at once.
        /// </summary>
        public void ZoomOut()
        {
            if (!IsMoving)
            {

                Storyboard st = new Storyboard();
                st.Completed += new EventHandler(st_Completed);

                // The lambda detaches itself and st_Completed after the first completion. Removing
                // a new EventHandler(st_Completed) works because delegates compare equal by target
                // and method. st_Completed is attached first, so it runs before it is removed.
                EventHandler action_Comleted = null;
                action_Comleted = (sendera, ea) =>
                {
                    // Remove the handler
                    st.Completed -= action_Comleted;
                    // Remove any other handlers that you've attached
                    st.Completed -= new EventHandler(st_Completed);

                };

                st.Completed += action_Comleted;

                DoubleAnimation animation = new DoubleAnimation(0.01,new Duration(TimeSpan.FromSeconds(0.5)));                
                Storyboard.SetTargetProperty(animation, new PropertyPath(UserControl.OpacityProperty));
                Storyboard.SetTarget(animation, IndicatorThumb);        
                st.Children.Add(animation);

                st.Begin();
            }           
        }

        /// <summary>
        /// Replaces any earlier transform with a new ScaleTransform centred on the thumb. A
        /// zero-length animation then sets both axes to 3, and the animation holds that value,
        /// overriding the transform's base value of 1.
        /// </summary>
        void st_Completed(object sender, EventArgs e)
        {
            ScaleTransform scale = new ScaleTransform(1,1);
            IndicatorThumb.RenderTransformOrigin = new Point(0.5, 0.5);
            IndicatorThumb.RenderTransform = scale;

            DoubleAnimation tmpAnimation = new DoubleAnimation(3, new Duration(TimeSpan.FromSeconds(0)));            
            scale.BeginAnimation(ScaleTransform.ScaleXProperty, tmpAnimation);  
            scale.BeginAnimation(ScaleTransform.ScaleYProperty, tmpAnimation);
        }

        /// <summary>
        /// Makes the thumb visible and installs a new scale transform at 3x, then snaps it to 1x at
        /// once. Opacity fades back to 1 over 0.5 seconds, so after ZoomOut the thumb returns to
        /// normal size immediately and then fades in.
        /// </summary>
        public void ZoomIn()
        {
            if (!IsMoving)
            {          

                Storyboard st = new Storyboard();
                IndicatorThumb.Visibility = Visibility.Visible;


                DoubleAnimation animation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0.5))); 
                Storyboard.SetTargetProperty(animation, new PropertyPath(UserControl.OpacityProperty));
                Storyboard.SetTarget(animation, IndicatorThumb);
                st.Children.Add(animation);

                ScaleTransform scale = new ScaleTransform(3, 3);
                IndicatorThumb.RenderTransformOrigin = new Point(0.5, 0.5);
                IndicatorThumb.RenderTransform = scale;

                DoubleAnimation tmpAnimation = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(0)));
                scale.BeginAnimation(ScaleTransform.ScaleXProperty, tmpAnimation);
                scale.BeginAnimation(ScaleTransform.ScaleYProperty, tmpAnimation);


                st.Begin();
            }            
        }

        public void IndicatorIconChange(BitmapImage _indicatorBitMap)
        {
            // A null bitmap is ignored, so the current icon and bindings stay unchanged.
            if (_indicatorBitMap != null)
            {
                this.IndicatorBitMapImage = _indicatorBitMap;
                if (PropertyChanged != null) 
                {
                    // Raised here because the IndicatorBitMapImage setter does not notify.
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("IndicatorBitMapImage"));
                }
            }            
        }

        /// <summary>
        /// Update the pen Id in this indicator control.
        /// This is applicalbe only for the sapphire menu items  
        /// </summary>
        public void UpdatePenId(int UpdatedId)
        {
            // Only positive ids are accepted; zero or a negative value leaves PenID unchanged and
            // raises no notification.
            if (0 < UpdatedId)
            {
                this.PenID = UpdatedId;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PenID"));
                }

            }
        }

        public void UpdatePenIdVisibility(bool IsBigPad2PenOn, bool isSapphireConnected)
        {
            // The id is shown only when the first flag is set and a non-zero PenID has been
            // stored. The notification is raised in both cases.
            if (IsBigPad2PenOn && PenID != 0)
            {
                this.PenIdVisibility = Visibility.Visible;
            }
            else
            {
                this.PenIdVisibility = Visibility.Collapsed;
            }
            if (PropertyChanged != null)
            {                        
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("PenIdVisibility"));
            }

            if (isSapphireConnected)
            {
                // Only ids 9 and 10 pick an image; for any other id SapphirePenImage keeps its
                // previous value, but the notification is still raised.
                if (9 == PenID)
                {
                    SapphirePenImage = new BitmapImage(new Uri(@"/SquareMenu;component/Resources/Icons/PenTip_2mm.png", UriKind.RelativeOrAbsolute));
                }
                if (10 == PenID)
                {
                    SapphirePenImage = new BitmapImage(new Uri(@"/SquareMenu;component/Resources/Icons/PenTip_4mm.png", UriKind.RelativeOrAbsolute));
                }
                OnPropertyChanged("SapphirePenImage");
            }

        }

        public void IndicatorIconSizeChange(double _indicatorSize)
        {
            // The size is stored without range checks. The notification name matches the
            // property's lower-case spelling, which bindings depend on.
            indicatoriconSize = _indicatorSize;
            
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("indicatoriconSize"));
            }
        }      
        #endregion

        private void IndicatorThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {            
            if (IsDragable)
            {
                // The element moved is the thumb's great-grandparent, found through three Parent
                // casts. Its canvas offsets shift by the drag delta: with Left at 100 and
                // HorizontalChange at 5 it becomes 105.
                FrameworkElement parent = ((IndicatorThumb.Parent as FrameworkElement).Parent as FrameworkElement).Parent as FrameworkElement;
                Canvas.SetLeft(parent, Canvas.GetLeft(parent) + e.HorizontalChange);
                Canvas.SetTop(parent, Canvas.GetTop(parent) + e.VerticalChange);

                // While this is true, ZoomIn and ZoomOut return without animating.
                IsMoving = true;
            }              

        }       

        /// <summary>
        /// To get the Current DPI Scaling, so the code supports either 96dpi or 120dpi settings
        /// </summary>
        public static Point GetCurrentScalingFactorForDPI()
        {
            // Each factor is 96 divided by the screen DPI. At 120 DPI both become 0.8, and at 96
            // DPI they stay 1.
            Point scale = new Point(1, 1);

            using (System.Drawing.Graphics gx = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                scale.X = 96f / gx.DpiX;
                scale.Y = 96f / gx.DpiY;
            }
            return scale;
        }

        private void CheckBounds(FrameworkElement chkElmnt)
        {
            // The parameter is replaced by the thumb's great-grandparent, so the argument passed
            // in has no effect on the checks.
            chkElmnt = ((IndicatorThumb.Parent as FrameworkElement).Parent as FrameworkElement).Parent as FrameworkElement;
            double leftCanvas = Canvas.GetLeft(this);
            double topCanvas = Canvas.GetTop(this);

            Window wndw = Window.GetWindow(this);
            // The window content's rendered size is divided by the Globals scaling factor.
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even.
            int parentHeight = Convert.ToInt32(((UIElement)wndw.Content).RenderSize.Height / Globals.GetCurrentScalingFactor().Y);
            int parentWidth = Convert.ToInt32(((UIElement)wndw.Content).RenderSize.Width / Globals.GetCurrentScalingFactor().X);

            double bounceTime = 0.4;

            // Top edge: if the element's top minus this control's top is negative, the element is
            // snapped to 10. A bounce animation to 100 is added, starting after 0.5 seconds and
            // targeting the thumb by name.
            if (0 > Convert.ToInt32(Canvas.GetTop(chkElmnt) - topCanvas))
            {
                Canvas.SetTop(chkElmnt, 10);

                DoubleAnimation animation = new DoubleAnimation
                {
                    To = 100,
                    Duration = new Duration(TimeSpan.FromSeconds(bounceTime)),
                    BeginTime = TimeSpan.FromSeconds(0.5),
                    DecelerationRatio = 0.9,
                };

                Storyboard.SetTargetName(animation, this.IndicatorThumb.Name);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(animation);
            }

            // Bottom edge: the element's top, this control's top, its actual height and a 70
            // margin together must not exceed the window height. Otherwise the top becomes
            // parentHeight minus Height minus 80; for example 800 - 100 - 80 = 620.
            if (parentHeight < Convert.ToInt32(Canvas.GetTop(chkElmnt) + topCanvas + chkElmnt.ActualHeight + (70)))
            {
                Canvas.SetTop(chkElmnt, parentHeight - chkElmnt.Height - (80));

                DoubleAnimation animation = new DoubleAnimation
                {
                    To = parentHeight - chkElmnt.Height - (10),
                    Duration = new Duration(TimeSpan.FromSeconds(bounceTime)),
                    BeginTime = TimeSpan.FromSeconds(0.5),
                    DecelerationRatio = 0.9,
                };

                Storyboard.SetTargetName(animation, this.IndicatorThumb.Name);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(animation);
            }

            // Left edge: works like the top check, snapping Left to 10 and queuing an animation
            // toward 100.
            if (0 > Convert.ToInt32(Canvas.GetLeft(chkElmnt) - leftCanvas))
            {
                Canvas.SetLeft(chkElmnt, 10);

                DoubleAnimation animation = new DoubleAnimation
                {
                    To = 100,
                    Duration = new Duration(TimeSpan.FromSeconds(bounceTime)),
                    BeginTime = TimeSpan.FromSeconds(0.5),
                    DecelerationRatio = 0.9,
                };

                Storyboard.SetTargetName(animation, this.IndicatorThumb.Name);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(animation);
            }

            // Right edge: with a window width of 1000 and an element Width of 120, an overflow
            // snaps Left to 1000 - 120 - 10 = 870.
            if (parentWidth < Convert.ToInt32(Canvas.GetLeft(chkElmnt) + leftCanvas + chkElmnt.ActualWidth))
            {
                Canvas.SetLeft(chkElmnt, parentWidth - chkElmnt.Width - (10));

                DoubleAnimation animation = new DoubleAnimation
                {
                    To = parentWidth - chkElmnt.Width - (10),
                    Duration = new Duration(TimeSpan.FromSeconds(bounceTime)),
                    BeginTime = TimeSpan.FromSeconds(0.5),
                    DecelerationRatio = 0.9,
                };

                Storyboard.SetTargetName(animation, this.IndicatorThumb.Name);
                Storyboard.SetTargetProperty(animation, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(animation);
            }
        }

        /// <summary>
        /// Returns false if the element lies left of or above the thumb's canvas position. It also
        /// returns false if its extent, using the thumb's actual size, passes
        /// IndicatorParentControl's actual size. It needs SetParentControl to have run first.
        /// </summary>
        private bool CheckBoundry(FrameworkElement controlToCheck)
        {
            double leftCanvas = Canvas.GetLeft(this);
            double topCanvas = Canvas.GetTop(this);

            if (Canvas.GetLeft(controlToCheck) - Canvas.GetLeft(IndicatorThumb) < 0)
            {
                return false;
            }
            if (Canvas.GetTop(controlToCheck) - Canvas.GetTop(IndicatorThumb) < 0)
            {
                return false;
            }

            if (Canvas.GetLeft(controlToCheck) + this.IndicatorThumb.ActualWidth > this.IndicatorParentControl.ActualWidth)
            {
                return false;
            }
            if (Canvas.GetTop(controlToCheck) + this.IndicatorThumb.ActualHeight > this.IndicatorParentControl.ActualHeight)
            {
                return false;
            }
            return true;
        }

        private void IndicatorThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {            
            if (IsDragable)
            {
                // The bounds are corrected before the position is read, so the published point is
                // the snapped one.
                CheckBounds(IndicatorThumb);

                {
                    FrameworkElement parent = ((IndicatorThumb.Parent as FrameworkElement).Parent as FrameworkElement).Parent as FrameworkElement;
                    // The position is published only when the horizontal change is not treated as
                    // zero by Global.IsDoubleValuesSame. A drag that moves only vertically does
                    // not update IndicatorPosition.
                    if(!Global.IsDoubleValuesSame(e.HorizontalChange, 0))
                    {
                        IndicatorPosition = new Point(Canvas.GetLeft(parent), Canvas.GetTop(parent));
                    }                    
                }

                }
            // Cleared even when dragging is disabled, so zoom calls are accepted again.
            IsMoving = false;            
        }

        /// <summary>
        /// Leaving the thumb ends the moving state, which stops it from blocking zoom calls if no
        /// drag completion arrives.
        /// </summary>
        private void IndicatorThumb_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsDragable)
            {
                IndicatorThumb.Effect = null;
            }            
            IsMoving = false;
        }

        /// <summary>
        /// Lifting the stylus out of range ends the moving state in the same way as a mouse leave.
        /// </summary>
        private void IndicatorThumb_PreviewStylusOutOfRange(object sender, StylusEventArgs e)
        {
            if (IsDragable)
            {
                IndicatorThumb.Effect = null;
            }
            IsMoving = false;
        }

        /// <summary>
        /// Each size change republishes the great-grandparent's current canvas offsets, raising
        /// "PositionChanged" even if the offsets did not move.
        /// </summary>
        private void Grid_SizeChanged_1(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement parent = ((IndicatorThumb.Parent as FrameworkElement).Parent as FrameworkElement).Parent as FrameworkElement;            
            IndicatorPosition = new Point(Canvas.GetLeft(parent), Canvas.GetTop(parent));            
        }
    }
}
