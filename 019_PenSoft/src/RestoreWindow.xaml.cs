/*
 * Shows a small window holding a single button that raises RestoreMainWindow when clicked. The
 * parameterized constructor picks the icon for overlay or whiteboard mode, sizes the window to
 * that icon at the current DPI scale, and places it at the given point or at a fallback corner. A
 * WinForms timer lifts the window back to the top every ten seconds while the overlay board is
 * active. Pressing the button and dragging past the system threshold moves the window instead of
 * restoring.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.SHPenData;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for RestoreWindow.xaml
    /// </summary>
    public partial class RestoreWindow : System.Windows.Window
    {
        public delegate void RestoreMainWindowDelgate();
        public event RestoreMainWindowDelgate RestoreMainWindow;
        /// <summary>
        /// Calls BringToTop every 10 000 ms on the creating thread's message loop. It stays enabled
        /// until the window is closed by the button or by CloseWindow.
        /// </summary>
        System.Windows.Forms.Timer timerBringToTop;

        public RestoreWindow()
        {
            InitializeComponent();   
            this.timerBringToTop = new System.Windows.Forms.Timer();
            this.timerBringToTop.Tick += new EventHandler(BringToTop);
            this.timerBringToTop.Interval = 10000;
            this.timerBringToTop.Enabled = true;
        }

        public RestoreWindow(bool isTransparentBoard, Rect winRectValue, Point pos)  
        {
            InitializeComponent();
            this.Top = pos.Y;
            this.Left = pos.X;

            BitmapImage img = null;
            if (isTransparentBoard)
            {
                img = new BitmapImage(new Uri("pack://application:,,,/SHPenSoftware;component/UserControls/Resources/Icons/RestoreOverlayboard.png", UriKind.RelativeOrAbsolute));
            }
            else
            {
                img = new BitmapImage(new Uri("pack://application:,,,/SHPenSoftware;component/UserControls/Resources/Icons/RestoreWhiteboard.png", UriKind.RelativeOrAbsolute));
            }
            restoreImage.ImageSource = img;
            // The button takes the icon size multiplied by the DPI scale factor of each axis, and
            // the window then takes the button's size.
            MultiScreenRestoreButton.Width = img.Width * Globals.GetCurrentScalingFactorForDPI().X;
            MultiScreenRestoreButton.Height = img.Height * Globals.GetCurrentScalingFactorForDPI().Y; 
            Width = MultiScreenRestoreButton.Width;
            Height = MultiScreenRestoreButton.Height;

            // A point outside winRectValue, or exactly (0,0), counts as unset. The window then
            // goes 170 up from the bottom and 100 left of the right edge; a rect ending at
            // (1920,1080) gives Left 1820 and Top 910.
            if (!winRectValue.Contains(pos) || default(Point) == pos)
            {
                Top = winRectValue.Bottom - 170;
                Left = winRectValue.Right - 100;
            }

            this.timerBringToTop = new System.Windows.Forms.Timer();
            this.timerBringToTop.Tick += new EventHandler(BringToTop);
            this.timerBringToTop.Interval = 10000;
            this.timerBringToTop.Enabled = true;
        }

        public void BringToTop(object sender, EventArgs e) 
        {
            MainWindow window = ((App)Application.Current).ActiveWindow;
            // The tick does nothing unless the active main window is focused and transparent and
            // MoveOverlayBoardToFront is on.
            if (window.IsActive && window.IsTransparent && App.DefaultSettings.PensoftAppSettings.MoveOverlayBoardToFront == true)
            {
                // Setting Topmost to true while it is already true changes nothing, so it is
                // cleared first to make the topmost state apply again.
                this.Topmost = false;
                this.Topmost = true;
            }
        }

        private void MultiScreenRestoreButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // The timer is stopped so no later tick reaches BringToTop. A null sender suppresses
            // the event.
            this.timerBringToTop.Enabled = false;
            if (sender != null && RestoreMainWindow != null)
            {
                RestoreMainWindow();
            }
        }

        Point startPoint;
		/// <summary>
		/// Closes the RestoreWindow
		/// </summary>
		public void CloseWindow()
		{
			this.Close();
            this.timerBringToTop.Enabled = false;
		}

		/// <summary>
        /// Get the Position of the Restore Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MultiScreenRestoreButton_PreviewMouseDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(MultiScreenRestoreButton);
        }

        private void MultiScreenRestoreButton_PreviewMouseMove_1(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(MultiScreenRestoreButton);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (MultiScreenRestoreButton.IsMouseCaptured)
                {
                    if (Math.Abs(mousePos.X - startPoint.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance ||
                        Math.Abs(mousePos.Y - startPoint.Y) > System.Windows.SystemParameters.MinimumVerticalDragDistance)
                    {
                        // The drag starts only after the pointer has moved past the system drag
                        // distance on either axis, measured from startPoint. Capture is released
                        // before DragMove so the button no longer treats the press as a click, and
                        // the gesture moves the window instead of restoring.
                        MultiScreenRestoreButton.ReleaseMouseCapture();
                        this.DragMove();
                    }
                }
            }
        }
    }
}
