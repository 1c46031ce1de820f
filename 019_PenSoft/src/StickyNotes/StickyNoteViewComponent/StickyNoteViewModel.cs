/*
 * Backs one sticky note view. It holds the note's page wrapper and exposes the commands the view
 * binds to for closing, duplicating, raising, dragging and resizing. Drag start switches off
 * operational mode on the main window's drawing canvas and on the note's canvas, then raises the
 * note. Delta commands shift the view's Canvas.Left and Top. Drag completion restores input and
 * writes the final position and z-order into the page. Resizing is a small state machine. The
 * resize command sets isSizing, remembers the view and hooks move and up handlers on the window's
 * multitouch canvas. Moves then resize the note, and an up event, a released button or a
 * stylus-less move ends sizing and unhooks the handlers.
 */
using PenSoft.StickyNote.Model;
using PenSoft.StickyNotes.ModelService;
using PenSoft.StickyNotes.View;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft.StickyNotes.StickyNoteViewComponent
{
    public class StickyNoteViewModel : BaseEntity
    {

        #region ::Variables::

        /// <summary>
        /// The page wrapper for this note, created in the constructor; its page is filled in
        /// afterward by StickyNoteModelService.
        /// </summary>
        private StickyNotePageData stickyNotePageData;

        private Sharp.RenbeTix.SHPenData.PageId parentPageID;

        private ICommand  closeStickyNoteCommand;

        private ICommand duplicateStickyNoteCommand;

        private ICommand setStickyNoteZIndex;

        private ICommand stickyNoteDragCompleted;

        private ICommand stickyNoteDragDelta;

        private ICommand stickyNoteDragStarted;

        private ICommand stickyNoteThumbDelta;

        private ICommand stickyNoteResize;

        /// <summary>
        /// True from the resize command until an up event or released pointer ends it; the move
        /// handlers ignore input while it is false.
        /// </summary>
        private bool isSizing = false;

        /// <summary>
        /// The view being resized, stored by the resize command and read by the move and completion
        /// handlers.
        /// </summary>
        private StickyNoteView stickyNote;

        #endregion

        #region:: Properties ::

        public StickyNotePageData StickyNotePage => this.stickyNotePageData;

        public ICommand CloseStickyNoteCommand
        {
            get
            {
                return this.closeStickyNoteCommand;
            }

            set
            {
                this.closeStickyNoteCommand = value;
            }
        }

        public ICommand DuplicateStickyNoteCommand
        {
            get
            {
                return this.duplicateStickyNoteCommand;
            }
            set
            {
                this.duplicateStickyNoteCommand = value;
            }
        }

        /// <summary>
        /// Plain property without change notification. The constructor sets it from the given
        /// color, and StickyNoteModelService replaces it with one derived from the page's stored
        /// background.
        /// </summary>
        public SolidColorBrush DragAreaColor
        {
            get;
            set;
        }

        public ICommand SetStickyNoteZIndex
        {
            get
            {
                return this.setStickyNoteZIndex;
            }
            set
            {
                this.setStickyNoteZIndex = value;
            }
        }

        public ICommand StickyNoteDragCompleted
        {
            get
            {
                return this.stickyNoteDragCompleted;
            }
            set
            {
                this.stickyNoteDragCompleted = value;
            }
        }

        public ICommand StickyNoteDragDelta
        {
            get
            {
                return this.stickyNoteDragDelta;
            }
            set
            {
                this.stickyNoteDragDelta = value;
            }
        }

        public ICommand StickyNoteDragStarted
        {
            get
            {
                return this.stickyNoteDragStarted;
            }
            set
            {
                this.stickyNoteDragStarted = value;
            }
        }

        public ICommand StickyNoteThumbDelta
        {
            get
            {
                return this.stickyNoteThumbDelta;
            }
            set
            {
                this.stickyNoteThumbDelta = value;
            }
        }

        public ICommand StickyNoteResize
        {
            get
            {
                return this.stickyNoteResize;
            }
            set
            {
                this.stickyNoteResize = value;
            }
        }

        #region :: Property "Width"

        /// <summary>
        /// Get &amp; Set of Width.
        /// </summary>
        public double Width
        {
            // Set by StickyNoteModelService to page width plus borders. StickynoteReSizing never
            // shrinks the note below it.
            get;
            set;
        }
        #endregion

        #region :: Property "Height"

        /// <summary>
        /// Height
        /// </summary>
        public double Height
        {
            // Set to page height plus the thumb and borders; it is the smallest height a resize
            // allows.
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Thumb height plus the top and bottom borders, subtracted from the note's height to get
        /// the inner canvas height when resizing.
        /// </summary>
        public double StickyNoteThumbHeight { get; set; }

        /// <summary>
        /// Left plus right border thickness, subtracted from the note's width the same way.
        /// </summary>
        public double StickyNoteBorderWidth { get; set; }

        #endregion

        #region ::Constructor::

        /// <summary>
        /// Every command is a closure over this instance and takes the StickyNoteView, or an array
        /// starting with it, as its parameter; a null parameter makes each return without effect.
        /// </summary>
        public StickyNoteViewModel(Sharp.RenbeTix.ElnoVo.Note.SHPenNoteController shpenController , StickyNoteColor stickynoteColor)
        {
            this.DragAreaColor = new SolidColorBrush(new StickyNoteColorValue(stickynoteColor).GetDragAreaColor());
            this.Notify("DragAreaColor");
            stickyNotePageData = new StickyNotePageData(shpenController, stickynoteColor);

            // Builds a whole second note through StickyNoteModelService in Duplicate state and
            // keeps the service reachable through the new view's Tag. The copy's stored position
            // is offset by 40 each way, so a note at (100,10) gives (140,50), and its view joins
            // the same panel.
            duplicateStickyNoteCommand = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }
                var stickyNoteView = parameter as StickyNoteView;
                var panel = stickyNoteView.Parent as Panel;

                StickyNoteModelService stickyNoteModelService = new StickyNoteModelService(StickyNotePage.NoteController , StickyNotePage.ParentPageId, StickyNotePage.StickyNoteColorType,StickyNoteState.Duplicate, this.StickyNotePage.PageID);

                stickyNoteModelService.StickyNoteViewControl.Tag = stickyNoteModelService;
               
                stickyNoteModelService.StickyNoteViewModelObject.stickyNotePageData.DisplayPointX = Canvas.GetLeft(stickyNoteView) + 40;

                stickyNoteModelService.StickyNoteViewModelObject.stickyNotePageData.DisplayPointY = Canvas.GetTop(stickyNoteView) + 40;

                panel.Children.Add(stickyNoteModelService.StickyNoteViewControl);
            });

            // Removes the page from the controller but only collapses the view, which stays in its
            // panel. The main window's current page is then marked erasable, its preview cleared
            // and the canvas updated.
            closeStickyNoteCommand = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }

                var stickyNoteView = parameter as StickyNoteView;

                var parent = StickyNoteView.GetParentWindow(stickyNoteView) as MainWindow;

                this.stickyNotePageData.DeletePageData();

                stickyNoteView.Visibility = Visibility.Collapsed;

                parent.drawingCanvas.SetIsErasableImage(parent.currentPageId, true);

                parent.drawingCanvas.ClearPagePreview();

                parent.drawingCanvas.CanvasUpdate();
            });

            setStickyNoteZIndex = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }

                StickyNoteView stickyNoteView = parameter as StickyNoteView;

                this.SetStickynoteZIndex(stickyNoteView);
            });

            // Undoes the drag-start changes: operational mode comes back on both canvases and, in
            // WideBoard mode, the dynamic renderer is re-enabled. The view's final Canvas position
            // is stored in the page and sent with the z-index to the note's canvas. The flag
            // raised by SetStickynoteZIndex is then cleared.
            stickyNoteDragCompleted = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }

                StickyNoteView stickyNoteView = parameter as StickyNoteView;

                var parent = StickyNoteView.GetParentWindow(stickyNoteView) as MainWindow;

                parent.drawingCanvas.drawingCanvas.EnabelOperationalMode();

                stickyNoteView.sdkCanvas.drawingCanvas.EnabelOperationalMode();

                parent.drawingCanvas.SetIsErasableImage(parent.currentPageId, true);

                if (App.AppMode.WideBoard == (Application.Current as App).ApplicationMode)
                {
                    parent.inputdynamicRenderer.Enabled = true;
                }

                this.StickyNotePage.DisplayPointX = Canvas.GetLeft(stickyNoteView);

                this.StickyNotePage.DisplayPointY = Canvas.GetTop(stickyNoteView);

                stickyNoteView.sdkCanvas.SetPageData(1, new Point(StickyNotePage.DisplayPointX, StickyNotePage.DisplayPointY), 1, StickyNotePage.ZIndex, true);

                parent.drawingCanvas.ClearPagePreview();

                stickyNoteView.sdkCanvas.drawingCanvas.isSettingStickyNoteZIndex = false;

                parent.drawingCanvas.CanvasUpdate();
            });

            // Switches off input on the main drawing canvas and the note's canvas for the drag,
            // then raises the note above its siblings before it moves. In WideBoard mode the
            // window's dynamic renderer also stays off until drag completion.
            stickyNoteDragStarted = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }
                var stickyNoteView = parameter as StickyNoteView;

                var parentWindow = StickyNoteView.GetParentWindow(stickyNoteView) as MainWindow;

                parentWindow.drawingCanvas.InputdynamicRenderer.EraserUsedBy = -1;

                parentWindow.drawingCanvas.drawingCanvas.DisableOperationalMode();

                stickyNoteView.sdkCanvas.drawingCanvas.DisableOperationalMode();

                this.setStickyNoteZIndex.Execute(parameter);

                if (App.AppMode.WideBoard == (Application.Current as App).ApplicationMode)
                {
                    parentWindow.inputdynamicRenderer.Enabled = false;
                }
            });

            // Expects an object array of the view followed by the X and Y change as boxed doubles;
            // unboxing any other type throws InvalidCastException. Only the first two entries are
            // null-checked. Each call adds the change to the current position; for example, Left
            // 100 with an X change of 5 becomes 105.
            stickyNoteDragDelta = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }

                object[] obj = parameter as object[];


                if (obj[0] == null)
                {
                    return;
                }

                if (obj[1] == null)
                {
                    return;
                }
                var stickyNoteView = obj[0] as StickyNoteView;
                Point point = new Point((double)obj[1], (double)obj[2]);

                Canvas.SetLeft(stickyNoteView, Canvas.GetLeft(stickyNoteView) + point.X);

                Canvas.SetTop(stickyNoteView, Canvas.GetTop(stickyNoteView) + point.Y);

                // After every move the note's canvas refreshes its screen-to-client offset.
                stickyNoteView.sdkCanvas.RecalculateCurrentScreenToClientOffset();
            });

            // Works like the drag delta, except that the second entry is the Thumb's
            // DragDeltaEventArgs, whose HorizontalChange and VerticalChange are applied.
            stickyNoteThumbDelta = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }

                object[] obj = parameter as object[];

                if (obj[0] == null)
                {
                    return;
                }

                if (obj[1] == null)
                {
                    return;
                }

                var stickyNoteView = obj[0] as StickyNoteView;

                var deltaEvent = obj[1] as DragDeltaEventArgs;

                Canvas.SetLeft(stickyNoteView, Canvas.GetLeft(stickyNoteView) + deltaEvent.HorizontalChange);

                Canvas.SetTop(stickyNoteView, Canvas.GetTop(stickyNoteView) + deltaEvent.VerticalChange);

                stickyNoteView.sdkCanvas.RecalculateCurrentScreenToClientOffset();
            });

            // Starts a resize: sizing is flagged, the view is remembered and the move and up
            // handlers are hooked. The drawing canvas stays disabled until
            // StickynoteResizeComplete.
            stickyNoteResize = new DelegateCommand(parameter =>
            {
                if (parameter == null)
                {
                    return;
                }
                isSizing = true;

                this.stickyNote = parameter as StickyNoteView;

                var stickyNoteWin = StickyNoteView.GetParentWindow(stickyNote) as MainWindow;

                // Removing each handler before adding it keeps it attached at most once if the
                // command runs again before sizing ends.
                stickyNoteWin.multitouchCanvas.MouseMove -= MultitouchCanvas_MouseMove;
                stickyNoteWin.multitouchCanvas.MouseMove += MultitouchCanvas_MouseMove;
                stickyNoteWin.multitouchCanvas.MouseUp -= MultitouchCanvas_MouseUp;
                stickyNoteWin.multitouchCanvas.MouseUp += MultitouchCanvas_MouseUp;
                stickyNoteWin.multitouchCanvas.StylusMove -= MultitouchCanvas_StylusMove;
                stickyNoteWin.multitouchCanvas.StylusMove += MultitouchCanvas_StylusMove;
                stickyNoteWin.multitouchCanvas.StylusUp -= MultitouchCanvas_StylusUp;
                stickyNoteWin.multitouchCanvas.StylusUp += MultitouchCanvas_StylusUp;
                stickyNoteWin.drawingCanvas.IsEnabled = false;

            });
        }

        #endregion

        #region ::Methods::
        /// <summary>
        /// Sets the z index of the sticky noteview
        /// </summary>
        private void SetStickynoteZIndex(StickyNoteView stickyNoteView, bool isToDisableDrawingCanvas = false)
        {
            // Puts the note above all other children of its panel. With siblings at 0, 3 and 5 and
            // the note's stored ZIndex at 2, it becomes 6. The new value is applied to the view
            // and sent to the note's canvas with its position.
            try
            {
                if (!(stickyNoteView.Parent is Panel panel))
                {
                    return;
                }

                // The note's stored ZIndex, not its panel value, is compared with the siblings'
                // maximum. When the note is the only child, Max on the empty sequence throws
                // InvalidOperationException; the catch below discards it and the order stays
                // unchanged.
                int maxZIndex = panel.Children.OfType<UIElement>().Where(x => x != stickyNoteView).Select(x => Panel.GetZIndex(x)).Max();

                // When every sibling sits at 0, nothing is changed.
                if (maxZIndex == 0)
                {
                    return;
                }

                // A note already at or above the highest sibling is left where it is.
                if (maxZIndex != 0 && this.StickyNotePage.ZIndex >= maxZIndex)
                {
                    if (!stickyNoteView.sdkCanvas.drawingCanvas.isSettingStickyNoteZIndex)
                    {
                        stickyNoteView.sdkCanvas.drawingCanvas.isSettingStickyNoteZIndex = false;
                    }

                    return;
                }

                this.stickyNotePageData.ZIndex = maxZIndex + 1;

                Panel.SetZIndex(stickyNoteView, this.stickyNotePageData.ZIndex);

                stickyNoteView.sdkCanvas.SetPageData(1, new Point(this.StickyNotePage.StickyNotePageDataInfo.DisplayPointX, this.StickyNotePage.StickyNotePageDataInfo.DisplayPointY), 1, this.StickyNotePage.StickyNotePageDataInfo.ZIndex, true);

                // Set only when the z-index actually changed; the drag-completed command resets it
                // to false.
                stickyNoteView.sdkCanvas.drawingCanvas.isSettingStickyNoteZIndex = true;
            }
            catch (Exception)
            {

            }
        }

        private void MultitouchCanvas_StylusUp(object sender, StylusEventArgs e)
        {
            StickynoteResizeComplete(sender);
        }

        /// <summary>
        /// Mouse ups that carry a StylusDevice come from stylus input, which StylusUp already
        /// handles.
        /// </summary>
        private void MultitouchCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
                return;

            StickynoteResizeComplete(sender);
        }

        /// <summary>
        /// Does nothing unless sizing is in progress, so up events after the first have no effect.
        /// Otherwise it re-enables the drawing canvas and unhooks all four handlers the resize
        /// command added.
        /// </summary>
        void StickynoteResizeComplete(object sender)
        {
            if (isSizing)
            {
                isSizing = false;
                MainWindow stickyNoteWin = StickyNoteView.GetParentWindow(stickyNote) as MainWindow;
                stickyNoteWin.drawingCanvas.IsEnabled = true;
                stickyNoteWin.multitouchCanvas.MouseUp -= MultitouchCanvas_MouseUp;
                stickyNoteWin.multitouchCanvas.MouseMove -= MultitouchCanvas_MouseMove;
                stickyNoteWin.multitouchCanvas.StylusUp -= MultitouchCanvas_StylusUp;
                stickyNoteWin.multitouchCanvas.StylusMove -= MultitouchCanvas_StylusMove;
            }
        }

        private void MultitouchCanvas_StylusMove(object sender, StylusEventArgs e)
        {
            if (isSizing)
            {
                // A move without a stylus device ends sizing and unhooks the handlers.
                if (e.StylusDevice == null)
                {
                    StickynoteResizeComplete(sender);
                    return;
                }

                // The pointer position is taken relative to the main window, the same space in
                // which StickynoteReSizing measures the note's offset.
                MainWindow stickyNoteWin = StickyNoteView.GetParentWindow(stickyNote) as MainWindow;
                Point point = e.GetPosition(stickyNoteWin);

                StickynoteReSizing(point, stickyNoteWin);

            }
        }

        private void MultitouchCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Stylus-promoted moves are left to the StylusMove handler.
            if (e.StylusDevice != null)
                return;

            if (isSizing)
            {
                // Releasing the button outside an up event ends sizing and unhooks the
                // handlers.
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    StickynoteResizeComplete(sender);
                    return;
                }
                MainWindow stickyNoteWin = StickyNoteView.GetParentWindow(stickyNote) as MainWindow;
                Point point = e.GetPosition(stickyNoteWin);

                StickynoteReSizing(point, stickyNoteWin);

            }
        }

        /// <summary>
        /// Sizes the note so its bottom-right corner follows the pointer, never below the view
        /// model's Width and Height, which this method does not change. At DPI scale 1, a note at
        /// window (100,50) with the pointer at (500,450) becomes 400 by 400. With a border width of
        /// 2 and a thumb height of 32, its canvas becomes 398 by 368.
        /// </summary>
        void StickynoteReSizing(Point _point, MainWindow stickyNoteWin)
        {
            // Translating the window origin into the note's coordinates yields the negative of the
            // note's offset, for example (-100,-50) for a note at (100,50); negating it recovers
            // the offset.
            Point stickynoteclientpoint = stickyNoteWin.TranslatePoint(new Point(0, 0), (stickyNote as UIElement));

            double x = -stickynoteclientpoint.X;
            double y = -stickynoteclientpoint.Y;

            // The pointer is divided by the DPI scaling factor before the note's offset is
            // subtracted.
            double width = (_point.X / Globals.GetCurrentScalingFactorForDPI().X) - x;
            width = width >= Width ? width : Width;

            double height = (_point.Y / Globals.GetCurrentScalingFactorForDPI().Y) - y;
            height = height >= Height ? height : Height;

            stickyNote.Width = width;
            stickyNote.Height = height;

            // Removing the thumb and border leaves the area that the inner canvas and its object
            // canvas receive.
            height = height - StickyNoteThumbHeight;
            width = width - StickyNoteBorderWidth;

            stickyNote.sdkCanvas.ReSize(new Size(width, height));
            stickyNote.sdkCanvas.drawingCanvas.objectCanvas.Width = width;
            stickyNote.sdkCanvas.drawingCanvas.objectCanvas.Height = height;

            stickyNote.sdkCanvas.drawingCanvas.objectCanvas.SetPageSize(new Point(0, 0), new Size(width, height));
        }
        #endregion
    }
}
