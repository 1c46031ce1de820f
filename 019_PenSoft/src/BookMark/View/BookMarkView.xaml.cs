/*
 * Shows a draggable bookmark panel that closes when the user presses anywhere else in the main
 * window. Dragging the thumb disables the named drawing canvas found beside the panel's container
 * and moves the control by the DPI-scaled delta. Drag start removes the window-wide press
 * handlers, and drag completion re-adds them and re-enables the canvas. Press handlers ignore
 * presses on this view or the toggle button, close the bookmark, and consume the press unless it
 * hit the drawing canvas, note manager or square menu.
 */
using PenSoft.BookMark.ViewComponent;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using SquareMenu;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft.BookMark.View
{
    /// <summary>
    /// Interaction logic for BookMarkView.xaml
    /// </summary>
    public partial class BookMarkView : UserControl
    {
        /// <summary>
        /// Keeps RegisterForClick from attaching the handlers twice, which would run each handler
        /// twice per press; UnregisterForClick resets it so a later call attaches them again.
        /// </summary>
        bool registeredEventHandlers = false;
        public BookMarkView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The canvas is disabled on every delta, so no strokes are drawn under the moving panel
        /// until drag completion turns it back on.
        /// </summary>
        private void bookmarkThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ((Grid)((FrameworkElement)this.bookMarkWin.Parent).Parent).Children.OfType<MultiTouchCanvas>().ToList().Find(canvasitem => canvasitem.Name.ToLower().Equals("multitouchcanvas")).Children.OfType<SDKCanvas>().ToList().Find(canvsitem => ((FrameworkElement)canvsitem).Name.ToLower().Equals("drawingcanvas")).IsEnabled = false;
            // A horizontal change of 10 with a scaling factor X of 1.5 shifts Canvas.Left by 15.
            Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange * Globals.GetCurrentScalingFactorForDPI().X);
            Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange * Globals.GetCurrentScalingFactorForDPI().Y);
        }

        public void RegisterForClick()
        {
            // Handlers are attached only while the panel is in a tree hosted by a MainWindow;
            // otherwise the flag stays false.
            if (this.bookMarkWin.Parent != null)
            {
                var mainWindow = Window.GetWindow(this.bookMarkWin) as MainWindow;
                if (mainWindow != null)
                {
                    if(mainWindow != null && !this.registeredEventHandlers)
                    {
                        mainWindow.RootGrid.PreviewStylusDown += bookMarkView_PreviewStylusDown;
                        mainWindow.RootGrid.PreviewMouseDown += bookMarkView_PreviewMouseDown;
                        this.registeredEventHandlers = true;
                    }
                }
            }
        }

        public void UnregisterForClick()
        {
            if (this.bookMarkWin.Parent != null)
            {
                var mainWindow = Window.GetWindow(this.bookMarkWin) as MainWindow;
                if (mainWindow != null)
                {
                    // The flag is cleared only when the handlers were actually removed from an
                    // existing RootGrid.
                    if(mainWindow != null && mainWindow.RootGrid != null)
                    {
                        mainWindow.RootGrid.PreviewStylusDown -= bookMarkView_PreviewStylusDown;
                        mainWindow.RootGrid.PreviewMouseDown -= bookMarkView_PreviewMouseDown;
                        this.registeredEventHandlers = false;
                    }
                }
            }
        }

        private void bookMarkView_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // Presses on the view itself or on the toggle button are left alone, so the bookmark
            // stays open.
            if (e.Source is BookMarkView || ((FrameworkElement)e.OriginalSource).Name == "tglBtnBookMark")
            {
                return;
            }

            // Close the BookMark
            (Window.GetWindow(this.bookMarkWin) as MainWindow).CloseBookMark();

            // Presses on these three controls still reach them after the bookmark closes; any
            // other press is consumed.
            if (!(e.Source is SHDrawingCanvas) && !(e.Source is NoteManagerControl) 
                && !(e.Source is SquareMenuMainControl))
            {
                e.Handled = true;
            }          
        }
        private void bookMarkView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A mouse event with a StylusDevice was promoted from a stylus press, which the stylus
            // handler has already processed.
            if (e.Source is BookMarkView || e.StylusDevice != null || ((FrameworkElement)e.OriginalSource).Name == "tglBtnBookMark")
            {
                return;
            }

            // Close the BookMark
            (Window.GetWindow(this.bookMarkWin) as MainWindow).CloseBookMark();

            if (!(e.Source is NoteManagerControl) && !(e.Source is SquareMenuMainControl) && !(e.Source is SHDrawingCanvas))
            {
                e.Handled = true;
            }
        }

        private void bookmarkThumb_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            // Handlers stay detached for the whole drag and are re-added on completion.
            this.UnregisterForClick();
        }

        private void bookmarkThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            this.RegisterForClick();
            ((Grid)((FrameworkElement)this.bookMarkWin.Parent).Parent).Children.OfType<MultiTouchCanvas>().ToList().Find(canvasitem => canvasitem.Name.ToLower().Equals("multitouchcanvas")).Children.OfType<SDKCanvas>().ToList().Find(canvsitem => ((FrameworkElement)canvsitem).Name.ToLower().Equals("drawingcanvas")).IsEnabled = true;
        }
    }
}
