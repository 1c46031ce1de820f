/*
 * Shows a scaled thumbnail (PanImage) with an overlay canvas (PanAreaLayer) holding a draggable
 * PanRectangle and a RedRectangle that marks the visible region. Callers pass a region in image
 * source pixels to UpdateRectangle; it is scaled to the displayed size, and the part inside the
 * image is drawn red. Drags on PanRectangle are turned back into source-pixel deltas and raised as
 * PanDragDelta and PanDragComplete, and a double click raises PanFit. The last region is stored so
 * it can be reapplied whenever the thumbnail is resized.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for ClassicmenuPanControl.xaml
    /// </summary>
    public partial class ClassicmenuPanControl : UserControl
    {
        /// <summary>
        /// Cursor saved when a drag starts and put back when it completes.
        /// </summary>
        private Cursor cursor;
        /// <summary>
        /// Last non-empty region given to UpdateRectangle, in source pixels. Before any call it
        /// holds the default zero-size Rect at the origin, which is not Rect.Empty.
        /// </summary>
        private Rect lastPanRectangle;
        private DoubleClickHelper DCHelperPanRectangle;

        /// <summary>
        /// Ratio of displayed width to source width, or 0 with no source. For example, an
        /// 800-pixel-wide source shown 200 wide gives 0.25.
        /// </summary>
        private double ActualScaleX
        {
            get
            {
                double scale = 0;
                if (PanImage.Source != null)
                {
                    scale = PanImage.ActualWidth / PanImage.Source.Width;
                }
                return scale;
            }
        }

        /// <summary>
        /// Vertical counterpart of ActualScaleX, or 0 with no source.
        /// </summary>
        private double ActualScaleY
        {
            get
            {
                double scale = 0;
                if (PanImage.Source != null)
                {
                    scale = PanImage.ActualHeight / PanImage.Source.Height;
                }
                return scale;
            }
        }

        /// <summary>
        /// Measures the gap between RedRectangle and each edge of PanAreaLayer. Dragging is allowed
        /// when any gap is over 1 pixel or the sheet expansion gesture is on. On a 200x100 layer, a
        /// red rectangle at (0,0) sized 200x100 leaves every gap at 0, so it is not draggable;
        /// moving it to x=10 makes it draggable.
        /// </summary>
        private bool IsDragable
        {
            get
            {
                bool isDragable = false;
                int right = (int)(Canvas.GetLeft(RedRectangle));
                int top = (int)(Canvas.GetTop(RedRectangle));
                int left = (int)(PanAreaLayer.Width - (int)(Canvas.GetLeft(RedRectangle) + RedRectangle.Width));
                int bottom = (int)(PanAreaLayer.Height - (int)(Canvas.GetTop(RedRectangle) + RedRectangle.Height));

                if (right > 1 || top > 1 || left > 1 || bottom > 1 || Globals.ISSheetExpansionGestureOn())
                    isDragable = true;
                return isDragable;
            }
        }

        /// <summary>
        /// True while the mouse pointer is inside the layer's laid-out bounds, edges included.
        /// </summary>
        private bool PanwindowDragsheetLimit()
        {
            Point p = Mouse.GetPosition(PanAreaLayer);
            Rect rect = new Rect(0, 0, PanAreaLayer.ActualWidth, PanAreaLayer.ActualHeight);

            if (rect.Contains(p) == true)
            {
                return true;
            }
            return false;
        }

        // drag data
        private PanEventDragArgs panEventDragArgs = new PanEventDragArgs();

        // fit data
        private PanEventFitArgs panEventFitArgs = new PanEventFitArgs();

        /// <summary>
        /// The drag events carry deltas in source pixels, and each one reuses the single
        /// panEventDragArgs instance.
        /// </summary>
        public event EventHandler<PanEventDragArgs> PanDragDelta;
        public event EventHandler<PanEventDragArgs> PanDragComplete;
        public event EventHandler<PanEventFitArgs> PanFit;

        /// <summary>
        /// The Unloaded handler detaches itself and the helper, and Loaded attaches them again. It
        /// does this only when the helper was nulled, so the first Loaded after construction
        /// changes nothing.
        /// </summary>
        public ClassicmenuPanControl()
        {
            InitializeComponent();
            DCHelperPanRectangle = new DoubleClickHelper(PanRectangle, PanRectangle_DoubleClick);
            this.Unloaded += PanWindowControl_Unloaded;
            this.Loaded += PanWindowControl_Loaded;
        }

        private void PanWindowControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DCHelperPanRectangle == null)
            {
                DCHelperPanRectangle = new DoubleClickHelper(PanRectangle, PanRectangle_DoubleClick);
                PanImage.SizeChanged += PanImage_SizeChanged;
                this.Unloaded += PanWindowControl_Unloaded;
            }
        }

        private void PanWindowControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // All handlers are detached on unload and registered again in Loaded.
            this.Unloaded -= PanWindowControl_Unloaded;
            DCHelperPanRectangle.Unregister(PanRectangle_DoubleClick);
            DCHelperPanRectangle = null;
            PanImage.SizeChanged -= PanImage_SizeChanged;
        }

        /// <summary>
        /// The PanImage SizeChanged method
        /// Responds to size changed event when image is available
        /// </summary>
        ///
        private void PanImage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any exception here is passed to HandleException and does not propagate; the other
            // handlers below do the same.
            try
            {
                if (IsLoaded)
                {
                    // Keeps the overlay canvas the same size as the rendered image, so canvas
                    // positions line up with image pixels.
                    PanAreaLayer.Width = PanImage.ActualWidth;
                    PanAreaLayer.Height = PanImage.ActualHeight;
                    // Reapplies the stored source-space region, so both rectangles follow the new
                    // scale.
                    if (lastPanRectangle.IsEmpty == false)
                    {
                        // Reset the rectangle
                        UpdateRectangle(lastPanRectangle);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The PanRectangle DragStarted method
        /// </summary>
        ///
        private void PanRectangle_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {
                // The Hand cursor is set only when dragging is allowed and the pointer is inside
                // the layer.
                if (IsDragable == true && PanwindowDragsheetLimit() == true)
                {
                    cursor = Cursor;
                    Cursor = Cursors.Hand;
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The PanRectangle DragDelta method
        /// </summary>
        ///
        private void PanRectangle_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (IsDragable == true && PanwindowDragsheetLimit() == true)
                {
                    double dx = e.HorizontalChange;
                    double dy = e.VerticalChange;

                    if (PanDragDelta != null)
                    {
                        // Converts screen movement to source pixels. At scale 0.25, a 5-pixel move
                        // becomes 20.
                        panEventDragArgs.deltaX = dx / ActualScaleX;
                        panEventDragArgs.deltaY = dy / ActualScaleY;
                        PanDragDelta(this, panEventDragArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// The PanRectangle DragCompleted method
        /// </summary>
        ///
        private void PanRectangle_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // The cursor is restored before the checks, so it resets even when the completion
                // event is not raised.
                Cursor = cursor;
                if (IsDragable == true && PanwindowDragsheetLimit() == true)
                {
                    if (PanDragComplete != null)
                    {
                        // Sends the same args object as the last PanDragDelta, so it still holds
                        // the most recent deltas.
                        PanDragComplete(this, panEventDragArgs);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// PanRectangle DoubleClick must be registered using a DoubleClickHelper
        /// </summary>
        ///
        private void PanRectangle_DoubleClick(object sender, System.EventArgs e)
        {
            // Called by DoubleClickHelper, which was created with this handler in the constructor
            // or Loaded.
            OnPanFit();
        }

        /// <summary>
        /// Raise PanFit
        /// </summary>
        ///
        private void OnPanFit()
        {
            // This cancels an ongoing rectangle drag, DCHelper detected a DoubleClick AFTER editor detected a DragStarted.
            PanRectangle.CancelDrag();
            if (PanFit != null)
            {
                // PanEventFitArgs carries no data, so listeners learn only that a fit was asked
                // for.
                PanFit(this, panEventFitArgs);
            }
        }

        /// <summary>
        /// Update Image
        /// </summary>
        ///
        public void UpdateImage(ImageSource image)
        {
            try
            {
                PanImage.Source = image;
                // ActualWidth and ActualHeight come from the last layout pass, so they can still
                // be the previous image's size until layout runs again.
                PanAreaLayer.Width = PanImage.ActualWidth;
                PanAreaLayer.Height = PanImage.ActualHeight;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Update rectangle
        /// </summary>
        ///
        public void UpdateRectangle(Rect rect)
        {
            try
            {
                // An empty rect is ignored and does not replace the stored region.
                if (rect.IsEmpty == true)
                {
                    return;
                }
                // The region is stored before the source check, so a size change after an image
                // arrives can apply it.
                lastPanRectangle = rect;
                if (PanImage.Source == null)
                {
                    return;
                }
                double scalex = ActualScaleX;
                double scaley = ActualScaleY;
                Matrix matrix = new Matrix();
                matrix.SetIdentity();
                matrix.Scale(scalex, scaley);
                // Scales the source-pixel region to displayed pixels. With scale 0.25,
                // (400,200,800,400) becomes (100,50,200,100).
                Rect sRect = Rect.Transform(rect, matrix);
                System.Drawing.Rectangle image = new System.Drawing.Rectangle(0, 0, (int)PanImage.ActualWidth, (int)PanImage.ActualHeight);
                System.Drawing.Rectangle imageRect = new System.Drawing.Rectangle((int)sRect.Left, (int)sRect.Top, (int)sRect.Width, (int)sRect.Height);
                // Clips the scaled region to the image in whole pixels. For a 200x150 image,
                // (100,50,200,100) clips to (100,50,100,100). With no overlap the result is an
                // empty rectangle at (0,0).
                System.Drawing.Rectangle inter = System.Drawing.Rectangle.Intersect(image, imageRect);
                // PanRectangle takes the full scaled region, which may extend past the image.
                Canvas.SetLeft(PanRectangle, sRect.Left);
                Canvas.SetTop(PanRectangle, sRect.Top);
                PanRectangle.Width = sRect.Width;
                PanRectangle.Height = sRect.Height;
                // RedRectangle takes only the clipped part, and IsDragable later measures its gaps
                // from this.
                Canvas.SetLeft(RedRectangle, inter.Left);
                Canvas.SetTop(RedRectangle, inter.Top);
                RedRectangle.Width = inter.Width;
                RedRectangle.Height = inter.Height;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Movement since the drag began, in source image pixels.
        /// </summary>
        public class PanEventDragArgs : EventArgs
        {
            public PanEventDragArgs()
            {
            }

            public double deltaX
            {
                get;
                set;
            }

            public double deltaY
            {
                get;
                set;
            }
        }

        public class PanEventFitArgs : EventArgs
        {
            public PanEventFitArgs()
            {
            }
        }
        /// <summary>
        /// The method that handles the exception.
        /// </summary>
        private void HandleException(Exception ex)
        {
            // Reports the error through Globals with the default error message from resources.
            Globals.HandleException(Properties.Resources.DefaultErrorMessage, ex);
        }
    }
}
