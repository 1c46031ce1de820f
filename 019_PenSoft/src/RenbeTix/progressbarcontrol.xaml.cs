/*
 * Shows a small progress window placed over a parent area, with a status label and a bar that
 * either shows a given value or loops as a busy indicator. A constructor sets the bar's range and
 * the parent's left edge and size; the Loaded handler uses these to scale and center the window.
 * The public methods may be called from any thread: each checks the dispatcher and, off the UI
 * thread, runs its work synchronously on it. A System.Timers.Timer drives the looping mode and is
 * switched off by a value update or by closing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using PenSoft.Properties;


namespace PenSoft
{
    /// <summary>
    /// Interaction logic for progressbarcontrol.xaml
    /// </summary>
    public partial class ProgressBarControl : Window
    {
        /// <summary>
        /// Created by ShowIndeterminateProgressBar and stays null until then, so every use first
        /// checks for null.
        /// </summary>
        private Timer indeterminateTimer;
        /// <summary>
        /// Width and height of the area the window is centered in; read only in Window_Loaded.
        /// </summary>
        private Size windowSize;
        private double leftPosition;
        /// <summary>
        /// Runs once the native window handle exists, which the Win32 style calls need. Adding the
        /// dialog-modal frame and then calling SetWindowPos with SWP_FRAMECHANGED makes Windows
        /// redraw the frame with the new style. Clearing WS_SYSMENU removes the title-bar system
        /// menu and its close button, so closing goes through CloseWindow.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_DLGMODALFRAME);
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
            int style = GetWindowLong(hwnd, GWL_STYLE);
            SetWindowLong(hwnd, GWL_STYLE, style & ~WS_SYSMENU);
        }

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        static extern IntPtr SendMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
        private const int GWL_EXSTYLE = -20;
        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int SWP_NOSIZE = 0x0001;
        private const int SWP_NOMOVE = 0x0002;
        private const int SWP_NOZORDER = 0x0004;
        private const int SWP_FRAMECHANGED = 0x0020;
        private const uint WM_SETICON = 0x0080;

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x00080000;

        #region constructor
        /// <summary>
        /// Leaves leftPosition at 0 and windowSize empty, so Window_Loaded centers against a
        /// zero-sized area at the screen's left edge.
        /// </summary>
        public ProgressBarControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes the parent size as a Size; the bar runs from 0 to progressBarMaxValue.
        /// </summary>
        public ProgressBarControl(int progressBarMaxValue, double startingPosition, Size windowSz)
        {
            InitializeComponent();
            prgbarControl.Minimum = 0;
            prgbarControl.Maximum = progressBarMaxValue;
            leftPosition = startingPosition;
            windowSize = new Size(windowSz.Width, windowSz.Height);
            this.Title = PenSoft.Properties.Resources.ApplicationTitle;
        }

        /// <summary>
        /// Same as the Size overload, but reads the parent width and height from the point's X and
        /// Y.
        /// </summary>
        public ProgressBarControl(int progressBarMaxValue, double startingPosition, System.Windows.Point boardwindowSize)
        {
            InitializeComponent();
            prgbarControl.Minimum = 0;
            prgbarControl.Maximum = progressBarMaxValue;
            leftPosition = startingPosition;
            windowSize = new Size(boardwindowSize.X, boardwindowSize.Y);
            this.Title = PenSoft.Properties.Resources.ApplicationTitle;
        }
        #endregion

        #region delegates
        private delegate void UpdateProgressBarValue(string statusMessage, int value);
        private delegate void IsIndeterminateProgressBar(string statusMessage);
        #endregion

        #region process bar callback function
        /// <summary>
        /// This funciton updates the progress bar taking in account the current value for displaying.
        /// </summary>
        /// <param name="status">message status</param>
        /// <param name="value">current progress bar value</param>

        public void UpdateProgressBarStatus(string status, int value)
        {
            // Off the UI thread the update is marshalled with Invoke, so the caller waits until
            // the label and bar have changed.
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new UpdateProgressBarValue(delegate(string message, int currentValue)
                {
                    // Turning the timer off stops the looping ticks from overwriting the value set
                    // here. The range stays 0 to 100 if looping mode ran before, since that mode
                    // replaces the constructor's maximum.
                    if (indeterminateTimer != null)
                    {
                        indeterminateTimer.Enabled = false;
                    }
                    lblStatus.Content = message;
                    prgbarControl.Value = currentValue;
                }), status, value);
            }
            else
            {
                if (indeterminateTimer != null)
                {
                    indeterminateTimer.Enabled = false;
                }
                lblStatus.Content = status;
                prgbarControl.Value = value;
            }
        }
        #endregion

        #region indeterminate bar handler function
        /// <summary>
        /// This function sets the progress bar in indeterminate mode wherein the progress bar is animated and moves along
        /// it works depending on the timer interval for timer_elapsed callback.
        /// </summary>
        /// <param name="message">message status</param>

        public void ShowIndeterminateProgressBar(string message)
        {
            // Resets the range to 0 to 100 and the value to 0 so the tick handler's step of 5
            // lands exactly on the maximum.
            if (!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new IsIndeterminateProgressBar(delegate(string statusMessage)
                {
                    lblStatus.Content = statusMessage;

                    prgbarControl.Minimum = 0;
                    prgbarControl.Maximum = 100;

                    prgbarControl.Value = 0;

                    // A new timer is created and wired on each call, ticking every 150
                    // milliseconds.
                    indeterminateTimer = new Timer(150);
                    indeterminateTimer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                    indeterminateTimer.Enabled = true;
                    indeterminateTimer.Start();
                }), message);
            }
            else
            {
                lblStatus.Content = message;

                prgbarControl.Minimum = 0;
                prgbarControl.Maximum = 100;

                prgbarControl.Value = 0;

                indeterminateTimer = new Timer(150);
                indeterminateTimer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                indeterminateTimer.Enabled = true;
                indeterminateTimer.Start();
            }
        }
        #endregion

        #region timer_Elapsed timer Callback function
        /// <summary>
        /// This funciton is to update the current progress bar value and repeat the process until the timer instance is discarded.
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">System timer</param>

        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread, so the bar is changed through the dispatcher.
            // Starting from 0 with a step of 5, the value reaches 100 after 20 ticks, about 3
            // seconds, and is then set back to 0 to start the loop again.
            Dispatcher.Invoke((Action)(() =>
            {
                prgbarControl.Value = prgbarControl.Value + 5;
                if (prgbarControl.Value == prgbarControl.Maximum)
                {
                    prgbarControl.Value = 0;
                }
            }), System.Windows.Threading.DispatcherPriority.Render, null);
        }
        #endregion

        #region Close ProgressBar
        /// <summary>
        /// This function closes the progress bar instance.
        /// </summary>

        public void CloseWindow()
        {
            // Off the UI thread, Close is marshalled with Invoke because a WPF window can only be
            // closed on its own dispatcher thread.
            if(!this.Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                  new Action(() => 
                                      { 
                                          if(indeterminateTimer != null)
                                          {
                                              indeterminateTimer.Enabled = (indeterminateTimer.Enabled == false) && (indeterminateTimer.Enabled == true) ? true : false;
                                          }
                                        Close();

                                      }
                                   )
                                 );
            }
            else
            {
                // Stopping the timer first keeps later ticks from invoking updates on a closed
                // window.
                if (indeterminateTimer != null)
                {
                    indeterminateTimer.Enabled = false;
                }
                Close();
            }
        }
        #endregion

        #region window placement
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Width and height are both multiplied by the horizontal scaling factor from Globals.
            this.Width = this.Width * Globals.GetCurrentScalingFactor().X;
            this.Height = this.Height * Globals.GetCurrentScalingFactor().X;
            mainGrid.LayoutTransform = DpiChangeProtector.GetScale(mainGrid);
            // The cast to int applies before the division by 2, so the halving is integer
            // division. For example, a parent width of 1000 and a window width of 401 give 599 / 2
            // = 299, added to leftPosition.
            this.Left = leftPosition + (int)(windowSize.Width - this.Width) / 2;
            // Height is centered from the top of the screen, not from a parent top edge. For
            // example, 800 and 201 give 599 / 2 = 299.5, which is truncated to 299.
            this.Top = (int)((windowSize.Height - this.Height) / 2);
        }
        #endregion
    }
}
