/*
 * Detects double taps on one WPF element from either mouse or stylus presses and calls a single
 * callback for each. The two preview handlers keep separate last-press times and positions and
 * pass them to ForDoubleClick, which applies JudgeDoubleClick's time and distance limits. Each
 * handler then either records the press or, after a hit, clears both histories. A short lockout
 * after each hit drops the second input event that one tap can raise.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace PenSoft
{
	/// <summary>
	/// Simple Event handler for Double Clicks
	/// </summary>
	public class DoubleClickHelper
	{
		/// <summary>
		/// Constructor for Double Click Helper class
		/// </summary>
		/// <param name="target"></param>
		/// <param name="handler"></param>
		public DoubleClickHelper(UIElement target, EventHandler<EventArgs> handler)
		{
			this.target = target;
			this.onDoubleClick = handler;
			target.PreviewMouseDown += new MouseButtonEventHandler(DoubleClickHelper_PreviewMouseDown);
			target.PreviewStylusDown += new StylusDownEventHandler(DoubleClickHelper_PreviewStylusDown);
		}


		/// <summary>
		/// Remove the event handler
		/// </summary>
		/// <param name="handler"></param>
		public void Unregister(EventHandler<EventArgs> handler)
		{
			onDoubleClick -= handler;
			target.PreviewMouseDown -= this.DoubleClickHelper_PreviewMouseDown;
			target.PreviewStylusDown -= this.DoubleClickHelper_PreviewStylusDown;
			this.target = null;
		}

		private void DoubleClickHelper_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Mouse events promoted from a stylus carry a StylusDevice. Skipping them leaves
			// stylus input to the stylus handler, so one tap is not counted twice.
			if (e.StylusDevice == null)
			{
				Point currentPoint = e.GetPosition(target);
				bool isDoublClicked = this.ForDoubleClick(e.Timestamp, this.prevMouseEventTimestamp, currentPoint, this.prevMouseEventPoint);
				if (isDoublClicked)
				{
					ClearDoubleClick();
					return;
				}
				else
				{
					this.prevMouseEventTimestamp = e.Timestamp;
					this.prevMouseEventPoint = new Point(currentPoint.X, currentPoint.Y);
				}

			}
		}
		private void DoubleClickHelper_PreviewStylusDown(object sender, StylusDownEventArgs e)
		{
			Point currentPoint = e.GetPosition(target);
			bool isDoublClicked = this.ForDoubleClick(e.Timestamp, this.prevStylusEventTimestamp, currentPoint, this.prevStyusEventPoint);
			if (isDoublClicked)
			{
				ClearDoubleClick();
				return;
			}
			else
			{
				this.prevStylusEventTimestamp = e.Timestamp;
				this.prevStyusEventPoint = new Point(currentPoint.X, currentPoint.Y);
			}
		}
		private bool ForDoubleClick(int currentTime,int prevTime, Point currentPoint, Point? prevPoint)
		{
			bool ret = false;
			// For 100 ms after a detected double click, presses are rejected without comparison,
			// and the caller then records them as a new first press.
			if (currentTime > this.doubleTapEventTimestamp && (currentTime - doubleTapEventTimestamp) < DOUBLE_CLICK_INTERVAL) return false;
			if (prevPoint.HasValue)
			{
				ret = this.JudgeDoubleClick(currentTime, prevTime, currentPoint, prevPoint.Value);
				if (ret)
				{
					this.doubleTapEventTimestamp = currentTime;
					this.onDoubleClick(this.target, new EventArgs());
				}
			}
			return ret;
		}
		/// <summary>
		/// Example: presses at 1000 and 1300 ms at (10,10) and (30,30) are 300 ms and about 28.3
		/// units apart, both under the limits, so they count. From (10,10) to (40,50) is exactly 50
		/// and does not count.
		/// </summary>
		private bool JudgeDoubleClick(int currentTime, int prevTime, Point currentPoint, Point prevPoint)
		{
			bool ret = false;
			//Double Click Detected
			if (currentTime > prevTime
				&& (currentTime - prevTime) < DOUBLE_CLICK_TIMER
				&& Math.Sqrt(Math.Pow(currentPoint.X - prevPoint.X, 2) + Math.Pow(currentPoint.Y - prevPoint.Y, 2)) < DOUBLE_CLICK_DISTANCE)
			{
				ret = true;
			}
			return ret;
		}

		private void ClearDoubleClick()
		{
			// Nulling both points stops the press that completed a double click from pairing with
			// the next press. Three quick taps therefore raise one event.
			prevMouseEventTimestamp = Environment.TickCount;
			prevStylusEventTimestamp = Environment.TickCount;
			prevStyusEventPoint = null;
			prevMouseEventPoint = null;
		}

		UIElement target;
		EventHandler<EventArgs> onDoubleClick;

		#region double click property
		const int DOUBLE_CLICK_TIMER = 500;
		const int DOUBLE_CLICK_DISTANCE = 50;

		const int DOUBLE_CLICK_INTERVAL = 100;

		Point? prevStyusEventPoint = null;
		Point? prevMouseEventPoint = null;
		int prevMouseEventTimestamp = Environment.TickCount;
		int prevStylusEventTimestamp = Environment.TickCount;
		int doubleTapEventTimestamp = Environment.TickCount;
		#endregion
	}
}
