/*
 * Dialog for choosing a page size and offset: a preview of the current page is shown in a
 * resizable canvas centred inside canvasMax, and a ResizingAdorner lets the user drag and resize
 * it. Each adorner size change recomputes PageOffset from how far the canvas moved from its
 * centred start and PageSize from its actual size, and updates the range text. The Max and
 * screen-size buttons set the canvas position and size directly, and the OK button closes with
 * DialogResult true so the caller can read both properties.
 */
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PenSoft.UtilityWindows
{
    /// <summary>
    /// Interaction logic for SheetSizeSelectionWindow.xaml
    /// </summary>
    public partial class SheetSizeSelectionWindow : Window
    {
        #region "class property region"
        /// <summary>
        /// Starts as the current page size and is replaced on each adorner size change.
        /// </summary>
        public Size PageSize
        {
            get;
            private set;
        }

        /// <summary>
        /// How far the canvas has moved left and up from its centred start; stays (0, 0) until the
        /// first adorner size change.
        /// </summary>
        public Point PageOffset
        {
            get;
            private set;
        }
        #endregion

        #region "Parameters"
        private SHCanvas objectCanvas = null;
        /// <summary>
        /// Centred position of the canvas in canvasMax, computed once in Window_Loaded and reused
        /// by the screen-size button.
        /// </summary>
        private double initialSheetLeft = 0;
        private double initialSheetTop = 0;
        private AdornerLayer aLayer = null;
        private ResizingAdorner adorner = null;

        #endregion
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SheetSizeSelectionWindow(Size currentPageSize, SHCanvas objectCanvas)
        {
            this.PageSize = currentPageSize;
            this.objectCanvas = objectCanvas;
            Size monitorScreenSize = Globals.GetCurrentMonitorWorkSize();
            // Example: a 1920 x 1080 work area gives a minimum window size of 1440 x 810.
            this.MinWidth = monitorScreenSize.Width * 3 / 4;
            this.MinHeight = monitorScreenSize.Height * 3 / 4;
            InitializeComponent();
            // The upper limit is 3840 x 2160 except in Tokoroten mode, where it is 1920 x 2160;
            // either limit grows to fit a larger current page.
            if (App.AppMode.Tokoroten != ((App)Application.Current).ApplicationMode)
            {
                canvasMax.Width = 3840;
                canvasMax.Height = 2160;
            }
            else
            {
                canvasMax.Width = 1920;
                canvasMax.Height = 2160;
            }

            if (currentPageSize.Width > canvasMax.Width)
            {
                canvasMax.Width = currentPageSize.Width;
            }
            if (currentPageSize.Height > canvasMax.Height)
            {
                canvasMax.Height = currentPageSize.Height;
            }
            resizeingCanvas.MinWidth = Constants.MinimumSheetWidth;
            resizeingCanvas.MinHeight = Constants.MinimumSheetHeight;
        }

        /// <summary>
        /// ウィンドウロードイベント
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Point dpi = Globals.GetCurrentScalingFactor();
            //现在页面范围预览
            brushVisual.ImageSource = objectCanvas.GetPagePreview();
            //设定选择范围位置
            this.selectionBox.Width = this.PageSize.Width;
            this.selectionBox.Height = this.PageSize.Height;

            //设定选择界面大小
            this.resizeingCanvas.Width = this.PageSize.Width;
            this.resizeingCanvas.Height = this.PageSize.Height;
            //设定选择边框大小
            this.rectBorder.Width = this.PageSize.Width;
            this.rectBorder.Height = this.PageSize.Height;
            //set window size
            theGrid.Width *= dpi.X;
            theGrid.Height *= dpi.Y;
            //set button size
            btnMax.Width = btnScreenSize.Width *= dpi.X;
            btnMax.Height = btnScreenSize.Height *= dpi.Y;
            btnOk.Width = btnCancel.Width *= dpi.X;
            btnOk.Height = btnCancel.Height *= dpi.Y;
            //set label size
            txtSize.Width = lblSelectionRange.Width *= dpi.X;
            txtSize.Height = lblSelectionRange.Height *= dpi.Y;

            //set label font size
            btnMax.FontSize = btnScreenSize.FontSize = btnOk.FontSize = btnCancel.FontSize
                = btnCancel.FontSize * dpi.X;
            txtSize.FontSize = lblSelectionRange.FontSize = lblSelectionRange.FontSize * dpi.X;

            this.theGrid.RowDefinitions[2].Height = new GridLength(this.theGrid.RowDefinitions[2].Height.Value + 10);
            this.theGrid.RowDefinitions[3].Height = new GridLength(this.btnMax.Height + 10);
            // The canvas can never be resized beyond canvasMax.
            resizeingCanvas.MaxWidth = canvasMax.Width;
            resizeingCanvas.MaxHeight = canvasMax.Height;

            aLayer = AdornerLayer.GetAdornerLayer(resizeingCanvas);
            adorner = new ResizingAdorner(resizeingCanvas);
            // Uses actual sizes, which exist once layout has run at load time. Example: canvasMax
            // 3840 wide and a page 1840 wide give a left of 1000.
            initialSheetLeft = (canvasMax.ActualWidth - resizeingCanvas.Width) / 2;
            initialSheetTop = (canvasMax.ActualHeight - resizeingCanvas.Height) / 2;
            Canvas.SetLeft(this.resizeingCanvas, initialSheetLeft);
            Canvas.SetTop(this.resizeingCanvas, initialSheetTop);
            aLayer.Add(adorner);
            adorner.AllowMoveOutsideParent = false;
            adorner.SizeChanged += new SizeChangedEventHandler(adorner_SizeChanged);
            // PageOffset is still (0, 0) here, so the text shows the range from (0,0) to the page
            // size.
            this.txtSize.Text = string.Format("({0:F0},{1:F0}) - ({2:F0},{3:F0}) / {4:F0}x{5:F0}",
               -PageOffset.X, -PageOffset.Y, -PageOffset.X + resizeingCanvas.Width, -PageOffset.Y + resizeingCanvas.Height,
               resizeingCanvas.Width, resizeingCanvas.Height);
        }

        /// <summary>
        /// サイズ変更イベント
        /// </summary>
        private void adorner_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Example: start (1000, 500) and current position (900, 450) give an offset of (100,
            // 50); the selection box is placed at that offset, and for a 1200 x 800 canvas the
            // text reads (-100,-50) - (1100,750) / 1200x800.
            PageOffset = new Point(initialSheetLeft - Canvas.GetLeft(resizeingCanvas), initialSheetTop - Canvas.GetTop(resizeingCanvas));
            Canvas.SetLeft(this.selectionBox, PageOffset.X);
            Canvas.SetTop(this.selectionBox, PageOffset.Y);
            this.txtSize.Text = string.Format("({0:F0},{1:F0}) - ({2:F0},{3:F0}) / {4:F0}x{5:F0}",
          -PageOffset.X, -PageOffset.Y, -PageOffset.X + resizeingCanvas.ActualWidth, -PageOffset.Y + resizeingCanvas.ActualHeight,
          resizeingCanvas.ActualWidth, resizeingCanvas.ActualHeight);

            this.PageSize = new Size(resizeingCanvas.ActualWidth, resizeingCanvas.ActualHeight);
        }

        /// <summary>
        /// ウィンドウアンロードイベント
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            brushVisual.ImageSource = null;
            // A new delegate for the same method still matches, so this removes the subscription
            // made at load.
            adorner.SizeChanged -= new SizeChangedEventHandler(adorner_SizeChanged);
        }

        /// <summary>
        /// OKボタンイベント
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Maxボタンイベント
        /// </summary>
        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            // Fills canvasMax from its top-left corner; PageSize and PageOffset change only
            // through adorner_SizeChanged.
            Canvas.SetLeft(this.resizeingCanvas, 0);
            Canvas.SetTop(this.resizeingCanvas, 0);
            this.resizeingCanvas.Width = this.canvasMax.Width;
            this.resizeingCanvas.Height = this.canvasMax.Height;
        }

        /// <summary>
        /// 画面サイズボタンイベント
        /// </summary>
        private void btnScreenSize_Click(object sender, RoutedEventArgs e)
        {
            // Returns the canvas to its centred start for the original page size and sizes it to
            // the monitor work area divided by the scaling factor.
            Canvas.SetLeft(resizeingCanvas, initialSheetLeft);
            Canvas.SetTop(resizeingCanvas, initialSheetTop);
            Size monitorScreenSize = Globals.GetCurrentMonitorWorkSize();
            Point screenScale = Globals.GetCurrentScalingFactorForDPI();
            resizeingCanvas.Width = monitorScreenSize.Width / screenScale.X;
            resizeingCanvas.Height = monitorScreenSize.Height / screenScale.Y;
        }
    }
}
