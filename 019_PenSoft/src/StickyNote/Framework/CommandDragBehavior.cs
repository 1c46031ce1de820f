/*
 * Turns mouse and stylus drags on a Thumb into calls of bound commands, each given
 * CommandParameter. The stylus path also uses that parameter as a StickyNoteView to measure
 * positions. Mouse drags arrive through the Thumb's DragStarted, DragDelta and DragCompleted
 * events. Stylus drags are tracked by hand from StylusDown, StylusMove and StylusUp or
 * StylusLeave, with the stylus captured for the drag. Either path runs CommandStarted, then
 * repeated delta commands, then CommandCompleted. While a stylus drag runs, isStylusCaptured keeps
 * the Thumb events silent, and the StickyNoteDragComplete delegate is armed when a drag starts and
 * disarmed when it fires.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using PenSoft.StickyNotes.View;

namespace PenSoft.StickyNote.Framework
{
    /// <summary>
    /// Commands are invoked without a null check, so CommandStarted, CommandThumbDrag, CommandDelta
    /// and CommandCompleted must all be bound before any input reaches the thumb.
    /// </summary>
    public class CommandDragBehavior : Behavior<Thumb>
    {
        /// <summary>
        /// Dependency Property of ICommand CommandThumbDragProperty.
        /// </summary>
        public static readonly DependencyProperty CommandThumbDragProperty =
            DependencyProperty.Register("CommandThumbDrag",
                typeof(ICommand),
                typeof(CommandDragBehavior),
                new PropertyMetadata((ICommand)null));

        /// <summary>
        ///  Dependency Property of CommandStartedProperty.
        /// </summary>
        public static readonly DependencyProperty CommandStartedProperty =
            DependencyProperty.Register("CommandStarted",
                typeof(ICommand),
                typeof(CommandDragBehavior),
                new PropertyMetadata((ICommand)null));

        /// <summary>
        /// The command parameter property
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(CommandDragBehavior),
            new PropertyMetadata((object)null));

        /// <summary>
        /// Dependency Property of CommandDelta.
        /// </summary>
        public static readonly DependencyProperty CommandDeltaProperty =
            DependencyProperty.Register("CommandDelta",
                typeof(ICommand),
                typeof(CommandDragBehavior),
                new PropertyMetadata((ICommand)null));

        /// <summary>
        ///  Dependency Property of CommandCompletedProperty.
        /// </summary>
        public static readonly DependencyProperty CommandCompletedProperty =
            DependencyProperty.Register("CommandCompleted",
                typeof(ICommand),
                typeof(CommandDragBehavior),
                new PropertyMetadata((ICommand)null));

        /// <summary>
        /// The command drag begin property
        /// </summary>
        public ICommand CommandThumbDrag
        {
            get { return (ICommand)GetValue(CommandThumbDragProperty); }
            set { SetValue(CommandThumbDragProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command started.
        /// </summary>
        /// <value>
        /// The command started.
        /// </value>
        public ICommand CommandStarted
        {
            get { return (ICommand)GetValue(CommandStartedProperty); }
            set { SetValue(CommandStartedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command parameter.
        /// </summary>
        /// <value>
        /// The command parameter.
        /// </value>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command drag delta.
        /// </summary>
        /// <value>
        /// The command drag delta.
        /// </value>
        public ICommand CommandDelta
        {
            get { return (ICommand)GetValue(CommandDeltaProperty); }
            set { SetValue(CommandDeltaProperty, value); }
        }

        /// <summary>
        /// Gets or sets the command drag end.
        /// </summary>
        /// <value>
        /// The command drag end.
        /// </value>
        public ICommand CommandCompleted
        {
            get { return (ICommand)GetValue(CommandCompletedProperty); }
            set { SetValue(CommandCompletedProperty, value); }
        }

        /// <summary>
        /// Determines whether stylus is moving.
        /// </summary>
        private int isMoving = 0;

        /// <summary>
        /// Set on a stylus press that gets past the double-tap check and cleared on stylus up or
        /// leave. While it is true, the DragStarted and DragDelta handlers return at once, so a
        /// stylus drag is not reported a second time through the Thumb.
        /// </summary>
        private bool isStylusCaptured = false;


        /// <summary>
        /// last point of the operator
        /// </summary>
        private Point lastPoint = new Point(0, 0);

        private Point prevStyusEventPoint;

        /// <summary>
        /// Two presses count as a double tap only if they are closer than this many
        /// device-independent units, as returned by GetPosition, and less than DOUBLE_CLICK_TIMER
        /// milliseconds apart.
        /// </summary>
        private int DOUBLE_CLICK_DISTANCE = 30;
        private int DOUBLE_CLICK_TIMER = 500;
        /// <summary>
        /// Milliseconds, like the event Timestamp it is compared with, and seeded at construction.
        /// This value and prevStyusEventPoint change only when a stylus press actually starts a
        /// drag.
        /// </summary>
        private int prevStylusEventTimestamp = Environment.TickCount;

        private bool isDoubleClicked = false;

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.DragStarted += (object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e) =>
            {
                if(isStylusCaptured)
                {
                    return;
                }
                // Arms the one-shot completion, so a later StylusUp or StylusLeave runs
                // CommandCompleted once.
                this.StickyNoteDragComplete = this.StickyNoteDragCompleted;
                this.CommandStarted.Execute(this.CommandParameter);
                e.Handled = true;
            };

            this.AssociatedObject.DragDelta += (object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e) =>
            {
                if(isStylusCaptured)
                {
                    return;
                }
                this.StickyNoteDragComplete = this.StickyNoteDragCompleted;
                // The parameter is an array of CommandParameter and the raw DragDeltaEventArgs.
                // The stylus path instead sends X and Y doubles through CommandDelta.
                this.CommandThumbDrag.Execute(new object[] { this.CommandParameter, e });
                e.Handled = true;
            };

            this.AssociatedObject.DragCompleted += (object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) =>
            {
                // Completion is reported here only once the thumb holds neither stylus nor mouse
                // capture, so a stylus drag still in progress does not end here.
                if (!this.AssociatedObject.IsStylusCaptured && !this.AssociatedObject.IsMouseCaptured)
                {
                    this.CommandCompleted.Execute(this.CommandParameter);
                    e.Handled = true;
                }
            };

            this.AssociatedObject.StylusDown += (object sender, System.Windows.Input.StylusDownEventArgs e) =>
            {
                if (!isDoubleClicked)
                {
                    // A press within 30 units and 500 ms of the last drag-starting press counts as
                    // a double tap. The handler then returns without capturing or running
                    // CommandStarted and leaves the event unhandled, so it keeps routing. The flag
                    // is reset at once, so it is false again at the next press.
                    isDoubleClicked = CheckForMultipleClick(e.Timestamp, prevStylusEventTimestamp, e.GetPosition(this.AssociatedObject), this.prevStyusEventPoint);
                    if (isDoubleClicked)
                    {
                        isDoubleClicked = false;
                        return;
                    }
                }

                this.StickyNoteDragComplete = this.StickyNoteDragCompleted;
                // Capture happens before the isMoving check. A second stylus pressed during
                // another stylus's drag therefore still captures and sets isStylusCaptured, but
                // starts nothing.
                this.AssociatedObject.CaptureStylus();
                isStylusCaptured = true;
                if (this.isMoving != 0)
                {
                    return;
                }
                // isMoving stores the id of the stylus device that owns the drag. Zero means no
                // drag, and StylusMove ignores events from every other device.
                this.isMoving = e.StylusDevice.Id;
                // Measured against the same element that StylusMove uses, so later positions turn
                // into offsets from this point.
                this.lastPoint = e.GetPosition(this.CommandParameter as StickyNoteView);
                this.CommandStarted.Execute(CommandParameter);
                e.Handled = true;
                this.prevStylusEventTimestamp = e.Timestamp;
                this.prevStyusEventPoint = new Point(e.GetPosition(this.AssociatedObject).X, e.GetPosition(this.AssociatedObject).Y);
            };

            this.AssociatedObject.StylusMove += (object sender, StylusEventArgs e) =>
            {
                if (!this.AssociatedObject.IsStylusCaptured)
                {
                    return;
                }
                // doesn't react to the stylus equipped
                // and doesn't react to the grabbed other case
                if (this.isMoving != e.StylusDevice.Id)
                {
                    return;
                }
                // lastPoint is not updated here, so each delta is the total offset from the press
                // point, not from the previous move. A press at (100,50) followed by moves to
                // (110,55) and (115,60) sends (10,5) and then (15,10).
                Point delta = e.GetPosition(this.CommandParameter as StickyNoteView);
                delta.X -= this.lastPoint.X;
                delta.Y -= this.lastPoint.Y;
                this.CommandDelta.Execute(new object[] { CommandParameter, delta.X, delta.Y });
                e.Handled = true;
            };

            this.AssociatedObject.StylusLeave += (object sender, StylusEventArgs e) =>
            {
                // StylusLeave and StylusUp share the same teardown: clear the owning device,
                // release capture if it is held, and fire the armed completion. The completion
                // disarms itself, so CommandCompleted does not run twice when both events arrive.
                this.isMoving = 0;
                if (!this.AssociatedObject.IsStylusCaptured)
                {
                    this.StickyNoteDragComplete();
                    this.isStylusCaptured = false;
                    return;
                }
                this.AssociatedObject.ReleaseStylusCapture();
                this.StickyNoteDragComplete();
                e.Handled = true;
                this.isStylusCaptured = false;
            };

            this.AssociatedObject.StylusUp += (object sender, StylusEventArgs e) =>
            {
                this.isMoving = 0;
                if (!this.AssociatedObject.IsStylusCaptured)
                {
                    this.StickyNoteDragComplete();
                    this.isStylusCaptured = false;
                    return;
                }
                this.AssociatedObject.ReleaseStylusCapture();
                this.StickyNoteDragComplete();
                e.Handled = true;
                this.isStylusCaptured = false;
            };
        }

        public delegate void DragComplete();
        /// <summary>
        /// Starts as a no-op. A drag start re-arms it to StickyNoteDragCompleted, which restores
        /// the no-op, so through this path each armed drag reports completion at most once.
        /// </summary>
        public DragComplete StickyNoteDragComplete = delegate { };
        public void StickyNoteDragCompleted()
        {
            this.CommandCompleted.Execute(this.CommandParameter);
            this.StickyNoteDragComplete = delegate { };
        }

        /// <summary>
        /// Example: previous press at (10,10) at time 1000, current press at (20,30) at time 1300.
        /// The distance is sqrt(100+400) ≈ 22.4, under 30, and 300 ms is under 500, so it returns
        /// true. A timestamp equal to or earlier than the previous one never counts.
        /// </summary>
        private bool CheckForMultipleClick(int currentTime, int prevTime, Point currentPoint, Point prevPoint)
        {
            bool bRtn = false;
            double spendTime = currentTime - prevTime;
            double distanceX = currentPoint.X - prevPoint.X;
            double distanceY = currentPoint.Y - prevPoint.Y;
            double distance = Math.Sqrt(Math.Pow(distanceX, 2) + Math.Pow(distanceY, 2));
            if (currentTime > prevTime && spendTime < DOUBLE_CLICK_TIMER && distance < DOUBLE_CLICK_DISTANCE)
            {
                bRtn = true;
            }
            return bRtn;
        }
    }
}
