/*
 * Detects a long press and then moves a menu element to the pressed point. StartLongPressTimer
 * hands the press position and a delay to a background worker, which waits on a manual-reset
 * event; any StopLongPressTimer call sets that event, and if the delay runs out first the worker
 * marks the menu and drawing canvas as long-pressed and animates the element's Canvas.Left and Top
 * to the point. When that move completes, the element is nudged back inside the window content
 * above the footer row. OnLongPressUIElementShown is then raised and the animations are removed so
 * the local Canvas values hold.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PenSoft.UtilityClasses
{
    public class LongPressManager
    {
        /// <summary>
        /// Background worker whose DoWork does the timed wait; StartLongPressTimer starts it only
        /// when it is not already busy, so at most one wait runs at a time.
        /// </summary>
        private BackgroundWorker longPressBackgroundWorker = null;
        /// <summary>
        /// Starts unsignaled; setting it cancels a pending wait, and StartLongPressTimer resets it
        /// before each new wait so an earlier stop does not cancel the next press.
        /// </summary>
        private System.Threading.ManualResetEvent longPressMre = new System.Threading.ManualResetEvent(false);
        /// <summary>
        /// (-1, -1) marks that there is no previous point; ShowMenuLongPress restores it after the
        /// menu has moved.
        /// </summary>
        public Point LongPressPreviousPoint = new Point(-1, -1);
        public int LongPressStrokeMaxDistance = 15;
        /// <summary>
        /// Press position as received; ShowMenuLongPress divides it by the current scaling factor
        /// before use.
        /// </summary>
        private Point longpressPoint;
        private UIElement targetUIElement = null;
        public bool IsLongPressTimerStarted = false;
        public MainWindow parentWindow = null;
        /// <summary>
        /// In seconds, used as the duration of the move animation.
        /// </summary>
        public double LongPressAnimationDuration;
        public event EventHandler<EventArgs> OnLongPressUIElementShown;

        private LongPressMenu longPressMenu = null;

        public LongPressManager(UIElement menuElement, MainWindow window, double longPressAnimationDuration, LongPressMenu menu)
        {
            this.longPressMenu = menu;
            this.targetUIElement = menuElement;
            longPressBackgroundWorker = new BackgroundWorker();
            // Removing first keeps bw_DoWork subscribed exactly once; removing a handler that was
            // never added does nothing.
            longPressBackgroundWorker.DoWork -= bw_DoWork;
            longPressBackgroundWorker.DoWork += new DoWorkEventHandler(bw_DoWork);
            parentWindow = window;
            LongPressAnimationDuration = longPressAnimationDuration;
        }

        /// <summary>
        /// Runs on the worker thread. WaitOne returns false only when the interval in milliseconds
        /// passes without the event being set, so a stop call before then makes this return without
        /// showing anything.
        /// </summary>
        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                if (!longPressMre.WaitOne(Convert.ToInt32(e.Argument)))
                {
                    longPressMenu.IsLongPress = true;

                    parentWindow.drawingCanvas.SetIsLongPressStatus(0, true);

                    ShowMenuLongPress();
                    // Leaves the event set after the move has started; StartLongPressTimer resets
                    // it for the next press.
                    SignallongPressMre();
                }
            }
            catch (Exception ex)
            {
                // Any exception here is swallowed, and setting the event leaves the same state as
                // a normal finish.
                SignallongPressMre();
            }
        }

        /// <summary>
        /// Called from the worker thread, so the element width read and the whole animation go
        /// through the application dispatcher.
        /// </summary>
        public void  ShowMenuLongPress()
        {

            Point dpi = Globals.GetCurrentScalingFactor();
            // Example: point (600, 300), scaling (1.5, 1.5) and element width 200 give X = 400 -
            // 200 = 200 and Y = 200, so the element's right edge lands on the press point.
            double LongPressX = longpressPoint.X / dpi.X - (double)Application.Current.Dispatcher.Invoke(new Func<double>(() => (targetUIElement as FrameworkElement).ActualWidth));
            double LongPressY = longpressPoint.Y / dpi.Y;

            // die System.Windows.Application wird aufgebaut wegen dispatcher
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                //  here the adjustment is done
                TranslateTransform transform = new TranslateTransform();
                // A new, empty TranslateTransform replaces any earlier translation so only the
                // Canvas.Left and Top animation decides the position.
                targetUIElement.RenderTransform = transform;
                DoubleAnimation leftAnimation = new DoubleAnimation(LongPressX, TimeSpan.FromSeconds(LongPressAnimationDuration));
                DoubleAnimation topAnimation = new DoubleAnimation(LongPressY, TimeSpan.FromSeconds(LongPressAnimationDuration));
                Storyboard stLongPress = new Storyboard();
                stLongPress.Duration = new Duration(TimeSpan.FromSeconds(LongPressAnimationDuration));
                stLongPress.DecelerationRatio = 1;
                Storyboard.SetTarget(leftAnimation, targetUIElement);
                Storyboard.SetTarget(topAnimation, targetUIElement);
                Storyboard.SetTargetProperty(leftAnimation, new PropertyPath(Canvas.LeftProperty));
                Storyboard.SetTargetProperty(topAnimation, new PropertyPath(Canvas.TopProperty));
                stLongPress.Children.Add(leftAnimation);
                stLongPress.Children.Add(topAnimation);
                // Declared before assignment so the handler can unsubscribe itself on the single
                // completion.
                EventHandler stLongPressCompleted = null;
                stLongPressCompleted = delegate
                {
                    stLongPress.Completed -= stLongPressCompleted;
                    // Writes the end values as local values; the storyboard keeps reporting its
                    // animated values until SaveUIElementUpdatedLocation removes the animations.
                    Canvas.SetLeft(targetUIElement, LongPressX);
                    Canvas.SetTop(targetUIElement, LongPressY);
                    CheckScreenBounds(targetUIElement as FrameworkElement);  // Check Screen Bounds
                    IsLongPressTimerStarted = false;
                    // The timer flag and the previous-point sentinel are cleared only once the
                    // move has finished.
                    LongPressPreviousPoint = new Point(-1, -1);
                };
                stLongPress.Completed += stLongPressCompleted;

                stLongPress.Begin();
            }));

        }

        private void SignallongPressMre()
        {
            longPressMre.Set();
        }

        /// <summary>
        /// A zero interval falls back to 1500 ms; a call while a wait is already running is ignored
        /// and keeps the first press position.
        /// </summary>
        public void StartLongPressTimer(Point position, int interval = 1500)
        {
            if(interval == 0)
                interval = 1500;    // Default value
            if (!longPressBackgroundWorker.IsBusy)
            {
                longpressPoint = position;
                longPressMre.Reset();
                longPressBackgroundWorker.RunWorkerAsync(interval);                
            }
        }

        public void StopLongPressTimer()
        {
            SignallongPressMre();
        }

        /// <summary>
        /// Records endPoint as the press point unless the call comes from an up event, then cancels
        /// the pending wait.
        /// </summary>
        public void StopLongPressTimer(Point endPoint, bool isFromUpEvent = false)
        {
            if (!isFromUpEvent)
                longpressPoint = endPoint;
            SignallongPressMre();
        }

        /// <summary>
        /// Returns true when either axis differs by more than 10 from LongPressPreviousPoint.
        /// Example: previous (100, 100) and current (105, 112) give a Y difference of 12, so true.
        /// While the previous point is (-1, -1), any point with a coordinate above 9 counts as
        /// moved.
        /// </summary>
        public bool DistanceLongPress(Point curPoint)
        {
            if(Math.Abs(LongPressPreviousPoint.X -curPoint.X) > 10 || Math.Abs(LongPressPreviousPoint.Y - curPoint.Y) > 10 )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the element inside the window content area with the footer row height reserved at
        /// the bottom. Top and Left are checked separately, so up to two animations run in one
        /// storyboard.
        /// </summary>
        private void CheckScreenBounds(FrameworkElement chkElmnt, bool Animation = true, double timeDuration = 0.4)
        {
            if (parentWindow == null)
                return;
            Point dpi = Globals.GetCurrentScalingFactor();
            // The content size is converted to whole numbers before being divided by the scaling
            // factor.
            int screenHeight = Convert.ToInt32(((UIElement)parentWindow.Content).RenderSize.Height);
            int screenWidth = Convert.ToInt32(((UIElement)parentWindow.Content).RenderSize.Width);
            double height = screenHeight / dpi.Y;
            double width = screenWidth / dpi.X;
            double footerHeight = parentWindow.PSNoteManager.secondRow.Height.Value;
            bool chk = false;
            Storyboard stBoundAnim = new Storyboard();
            EventHandler animCompleted = null;
            // Animated values are copied to local Canvas values before Stop, because stopping the
            // storyboard drops the animated values and the element would jump back.
            animCompleted = delegate (object sendera, EventArgs ea)
            {
                stBoundAnim.Completed -= animCompleted;
                foreach (var c in stBoundAnim.Children.OfType<DoubleAnimation>())
                {
                    double value = (double)c.To;
                    // Matches on the lowercased name of the animated property; only Top and Left
                    // are ever animated here.
                    switch (Storyboard.GetTargetProperty(c).PathParameters[0].ToString().ToLower())
                    {
                        case "top":
                            Canvas.SetTop(chkElmnt, value);
                            break;
                        case "bottom":
                            Canvas.SetTop(chkElmnt, value);
                            break;
                        case "left":
                            Canvas.SetLeft(chkElmnt, value);
                            break;
                        case "right":
                            Canvas.SetLeft(chkElmnt, value);
                            break;
                    }
                }
                stBoundAnim.Stop();
                stBoundAnim.Children.Clear();
                SaveUIElementUpdatedLocation(chkElmnt);
            };
            stBoundAnim.Completed += animCompleted;
            // Corrections start after a 0.5 s delay; with Animation false both delay and duration
            // become zero and the move is immediate.
            double begintimeDuration = 0.5;
            if (!Animation)
            {
                timeDuration = 0;
                begintimeDuration = 0;
            }
            // Top is rounded to an int before the comparison, so a top of -0.4 still counts as
            // inside.
            if (0 > Convert.ToInt32(Canvas.GetTop(chkElmnt)))
            {
                //Animation
                DoubleAnimation moveDown = new DoubleAnimation()
                {
                    To = 10,
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(begintimeDuration),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(moveDown, chkElmnt.Name);
                Storyboard.SetTargetProperty(moveDown, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(moveDown);
                chk = true;
            }
            else if (height < Convert.ToInt32(Canvas.GetTop(chkElmnt) + chkElmnt.ActualHeight) + footerHeight)
            {
                //Animation
                DoubleAnimation moveUp = new DoubleAnimation()
                {
                    To = height - chkElmnt.ActualHeight - footerHeight,
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(begintimeDuration),
                    DecelerationRatio = 0.9
                };
                // Example: content height 800, element height 300, footer 50 and top 600 give 950
                // > 800, so the top is animated to 800 - 300 - 50 = 450.
                Storyboard.SetTargetName(moveUp, chkElmnt.Name);
                Storyboard.SetTargetProperty(moveUp, new PropertyPath(Canvas.TopProperty));
                stBoundAnim.Children.Add(moveUp);
                chk = true;
            }
            // The horizontal check is independent of the vertical one; the right-edge case keeps a
            // 10 margin but reserves no footer.
            if (0 > Convert.ToInt32(Canvas.GetLeft(chkElmnt)))
            {
                //Animation
                DoubleAnimation moveRight = new DoubleAnimation()
                {
                    To = 10,
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(begintimeDuration),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(moveRight, chkElmnt.Name);
                Storyboard.SetTargetProperty(moveRight, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(moveRight);
                chk = true;
            }
            else if (width < Convert.ToInt32(Canvas.GetLeft(chkElmnt) + chkElmnt.ActualWidth))
            {
                //Animation
                DoubleAnimation moveLeft = new DoubleAnimation()
                {
                    To = width - chkElmnt.ActualWidth - 10,
                    Duration = new Duration(TimeSpan.FromSeconds(timeDuration)),
                    BeginTime = TimeSpan.FromSeconds(begintimeDuration),
                    DecelerationRatio = 0.9
                };
                Storyboard.SetTargetName(moveLeft, chkElmnt.Name);
                Storyboard.SetTargetProperty(moveLeft, new PropertyPath(Canvas.LeftProperty));
                stBoundAnim.Children.Add(moveLeft);
                chk = true;
            }
            // Target names are resolved against targetUIElement; with nothing to correct, the
            // shown event is raised at once.
            if (chk)
                stBoundAnim.Begin(targetUIElement as FrameworkElement);
            else
                SaveUIElementUpdatedLocation(chkElmnt);
        }

        /// <summary>
        /// Raises OnLongPressUIElementShown, then removes any animations on Canvas.Top and
        /// Canvas.Left so the local values set earlier are what the properties report.
        /// </summary>
        private void SaveUIElementUpdatedLocation(FrameworkElement chkElmnt)
        {
            if (OnLongPressUIElementShown != null)
                OnLongPressUIElementShown(this, new EventArgs());
            chkElmnt.BeginAnimation(Canvas.TopProperty, null);
            chkElmnt.BeginAnimation(Canvas.LeftProperty, null);
        }

        /// <summary>
        /// Detaches and disposes the worker and drops the window and element references; with
        /// parentWindow null, CheckScreenBounds returns without raising the event.
        /// </summary>
        public void Dispose()
        {
            longPressBackgroundWorker.DoWork -= bw_DoWork;
            longPressBackgroundWorker.Dispose();
            parentWindow = null;
            targetUIElement = null;
        }
    }
}
