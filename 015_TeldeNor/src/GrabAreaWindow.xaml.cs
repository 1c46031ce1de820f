using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace TeldeNor
{
    /// <summary>
    /// Covers one screen with a still image of the desktop and lets the user drag the area to
    /// capture. A NavigateDialog beside it offers full-screen capture or cancel.
    /// </summary>
    public partial class GrabAreaWindow : Window
    {
        private Types.StartType startType;
        // Handle of the pen window that asked for the capture (-windowId), 0 when none was given.
        private int windowId;
        private CaptureDialog captureDialog;
        private NavigateDialog navigateDialog;
        private BitmapSource desktopImage;
        private Point startPoint;
        private bool isSelecting = false;
        private bool isClosed = false;
        private bool isNavigateDialogClosing = false;

        public GrabAreaWindow(Types.StartType type, CaptureDialog dialog)
            : this(type, 0, dialog)
        {
        }

        public GrabAreaWindow(Types.StartType type, int windowID, CaptureDialog dialog)
        {
            InitializeComponent();
            startType = type;
            windowId = windowID;
            captureDialog = dialog;

            // A wideboard capture covers one board: -width/-height give its size, -displayX/Y
            // its position (set by MainWindow.ShowGrabAreaWindowForWideBoard).
            App app = Application.Current as App;
            if (type == Types.StartType.Wideboard && app != null && app.ScreenWidth > 0 && app.ScreenHeight > 0)
            {
                Width = app.ScreenWidth;
                Height = app.ScreenHeight;
            }
        }

        /// <summary>
        /// Takes the still image of the screen this window is on (or, for -auto, of the screen
        /// holding the primary screen's centre) and shows it under the selection.
        /// </summary>
        public void setDesktopImageCommand()
        {
            float dpiX, dpiY;
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                dpiX = g.DpiX;
                dpiY = g.DpiY;
            }

            // The copy from the screen needs device pixels. A wideboard area is this window's own
            // (WPF units throughout); GetScreenRect* give the position in WPF units and the size
            // in device pixels.
            System.Drawing.Rectangle bounds;
            if (startType == Types.StartType.Wideboard && !double.IsNaN(Width))
            {
                bounds = new System.Drawing.Rectangle((int)(Left * dpiX / 96), (int)(Top * dpiY / 96),
                    (int)(Width * dpiX / 96), (int)(Height * dpiY / 96));
            }
            else
            {
                if (startType == Types.StartType.Auto || PresentationSource.FromVisual(this) == null)
                    bounds = Utility.GetScreenRectForAuto();
                else
                    bounds = Utility.GetScreenRect(Left, Top, this);
                bounds.X = (int)(bounds.X * dpiX / 96);
                bounds.Y = (int)(bounds.Y * dpiY / 96);
            }

            using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bounds.Width, bounds.Height))
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                    g.CopyFromScreen(bounds.X, bounds.Y, 0, 0, bmp.Size);
                }
                IntPtr hBitmap = bmp.GetHbitmap();
                try
                {
                    desktopImage = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    desktopImage.Freeze();
                }
                finally
                {
                    DeleteObject(hBitmap);
                }
            }
            Image_Desktop.Source = desktopImage;
        }

        /// <summary>
        /// The whole screen as captured by setDesktopImageCommand.
        /// </summary>
        public BitmapSource FullScreenCaptureToPensoft()
        {
            if (desktopImage == null)
                setDesktopImageCommand();
            return desktopImage;
        }

        /// <summary>
        /// NavigateDialog's full-screen button: the whole screen is taken as the capture.
        /// </summary>
        public void FullScreenCapture()
        {
            finishCapture(FullScreenCaptureToPensoft());
        }

        /// <summary>
        /// Closes this window unless it is closed already.
        /// </summary>
        public void TryClose()
        {
            if (!isClosed)
                Close();
        }

        // The window has its handle and position but is not on screen yet, so the still image
        // does not show the window itself.
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            setDesktopImageCommand();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            navigateDialog = new NavigateDialog(this);
            navigateDialog.Title = Properties.Resources.strNavigateDialogName;
            navigateDialog.Topmost = true;
            navigateDialog.Closing += (s, args) => isNavigateDialogClosing = true;
            navigateDialog.Show();
        }

        /// <summary>
        /// While the NavigateDialog is open, a close goes through it: the dialog closes this
        /// window from its Closed handler.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (navigateDialog != null && !isNavigateDialogClosing)
            {
                e.Cancel = true;
                Dispatcher.BeginInvoke(new Action(() => navigateDialog.Close()));
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            isClosed = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                TryClose();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(Canvas_Selection);
            isSelecting = true;
            Canvas_Selection.CaptureMouse();
            updateSelection(startPoint);
            Rectangle_Selection.Visibility = Visibility.Visible;
        }

        private void Window_MouseMove(object sender, MouseEventArgs e)
        {
            if (isSelecting)
                updateSelection(e.GetPosition(Canvas_Selection));
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!isSelecting)
                return;
            isSelecting = false;
            Canvas_Selection.ReleaseMouseCapture();

            Rect area = new Rect(startPoint, e.GetPosition(Canvas_Selection));
            if (desktopImage == null || area.Width < 1 || area.Height < 1)
            {
                Rectangle_Selection.Visibility = Visibility.Collapsed;
                return;
            }

            // The image is stretched over the window, so window units scale to image pixels.
            double scaleX = desktopImage.PixelWidth / Canvas_Selection.ActualWidth;
            double scaleY = desktopImage.PixelHeight / Canvas_Selection.ActualHeight;
            Int32Rect pixels = new Int32Rect(
                (int)(area.X * scaleX), (int)(area.Y * scaleY),
                Math.Max(1, Math.Min((int)(area.Width * scaleX), desktopImage.PixelWidth - (int)(area.X * scaleX))),
                Math.Max(1, Math.Min((int)(area.Height * scaleY), desktopImage.PixelHeight - (int)(area.Y * scaleY))));

            CroppedBitmap cropped = new CroppedBitmap(desktopImage, pixels);
            cropped.Freeze();
            finishCapture(cropped);
        }

        private void updateSelection(Point current)
        {
            Canvas.SetLeft(Rectangle_Selection, Math.Min(startPoint.X, current.X));
            Canvas.SetTop(Rectangle_Selection, Math.Min(startPoint.Y, current.Y));
            Rectangle_Selection.Width = Math.Abs(current.X - startPoint.X);
            Rectangle_Selection.Height = Math.Abs(current.Y - startPoint.Y);
        }

        /// <summary>
        /// Closes the grab window, then shows the captured image in a CaptureDialog, or sends it at
        /// once when CaptureTool.dat turns the dialog off.
        /// </summary>
        private void finishCapture(BitmapSource image)
        {
            TryClose();

            // A dialog still open from an earlier capture gives way to the new one.
            if (captureDialog != null && captureDialog.IsVisible)
                captureDialog.Close();
            captureDialog = new CaptureDialog(image, startType);
            captureDialog.WindowId = windowId;

            if (Settings.ReadOpenDialogSetting(Settings.GetSettingsFilePath()))
            {
                captureDialog.Show();
            }
            else
            {
                captureDialog.SendCaptureToPensoft(image);
            }
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
