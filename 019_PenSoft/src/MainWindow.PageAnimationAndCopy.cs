/*
 * Drives the main window's sheet navigation, the sheet-list commands and page copying. Moving to
 * another page first flushes pending pen input, then closes the old page and opens the new one.
 * PageAnimeStart then slides the canvas in while an overlay image slides out, and
 * isPageAnimetionMoving blocks further navigation until PageAnimeCompleted clears it. Sheet-list
 * commands arrive as one-based indexes plus an operation string and are mapped to PageIds before
 * dispatch. Copying and pre-paste validation share selectedThumbnailIds and the
 * stickyNoteController's IsStickyNoteMaxCountExceeded flag to carry the selection and the limit
 * result between calls.
 */
using LibProgressWindow;
using Microsoft.Win32;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Windows.Interop;
using Errors = Sharp.RenbeTix.ElnoVo.SHPenException.Errors;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Besides per-page sticky note counts, its IsStickyNoteMaxCountExceeded property serves as
        /// shared state: CheckLimitation writes the limit result there and
        /// ValidateBeforePasteOperation saves and restores it around the copy.
        /// </summary>
        public PenSoft.StickyNotes.StickyNoteController stickyNoteController;

        /// <summary>
        /// Ends every pen's in-progress input so a page change cannot carry strokes over. Pending
        /// strokes from each API pen renderer are committed to the drawing canvas, then every
        /// dynamic renderer is recreated; the eraser canvas is recreated only when requested and
        /// when it exists.
        /// </summary>
        public void StopAllPenTimers(bool ClearAreaEraserStylusPlugin = true)
        {
            foreach (var penOutput in inputdynamicRenderer.outrendererDictforAPIPenId)
            {
                PenTimer.StopTimerAndSetTemporaryStrokesToCanvas(penOutput.Value, objectCanvas.drawingCanvas, null, false);
            }
            // ToList takes a snapshot of the dictionary values, so the loop indexes a fixed list
            // rather than the live dictionary.
            for (int i = 0; i < inputdynamicRenderer.outrendererDict.Values.ToList().Count; i++)
            {
                inputdynamicRenderer.outrendererDict.Values.ToList()[i].Recreate(true);

            }
            if (ClearAreaEraserStylusPlugin && erasercanvas != null)
                erasercanvas.ReCreate(true);
        }

        /// <summary>
        /// Returns true when a page was opened or when the gesture was handed off in Tokoroten
        /// mode. It returns false while an animation is running, when the current page is invalid,
        /// or when no page lies at the computed position.
        /// </summary>
        public bool NavigateToNextPage(bool isFromGesture = false)
            {
                // A second request during the 300 ms slide would start a new animation over one
                // that is still running, so it is refused until PageAnimeCompleted resets the
                // flag.
                if (this.isPageAnimetionMoving)
                    return false;

                bool isPageOpened = false;
                // Floating objects and text editing are closed before the page changes so they are
                // not left attached to the page being closed.
                RemovedObjectsFromCanvas(false);

                RemoveTextObject(true);
                // On BigPad2 hardware, the pen timers are stopped so pending strokes are flushed,
                // rather than calling StopAllPenStrokes.
                if (!IsBigPad2PenOn)
                    StopAllPenStrokes(true);
                else
                    StopAllPenTimers(true);

                // In Tokoroten mode a gesture raises a sheet-navigation event for listeners
                // instead of switching the page here.
                if (isFromGesture && ((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                {
                    tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToNextSheet;
                    OnTokorotenEventsChanged(this, tokorotenArgs);
                    return true;
                }
                else
                {
                    if (!this.IsCurrentPageValid(currentPageId))
                        return false;

                    // idx is read before the page changes, so the thumbnail refresh below targets
                    // the page being left.
                    int idx = objectCanvas.GetPageIndex();
                    Collection<PageId> collection = noteController.GetSortedPages(SortTypes.Ascending);

                    //Update thumbnails
                    if (this.PSNoteManager.NoteThumbnailList.Items.Count == 0)
                        UpdateThumbnails();

                    PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize),
                        idx);

                    // collection[idx] is the page that gets opened. When idx is not below Count,
                    // for example idx 5 with 5 pages, nothing changes and false is returned.
                    if (collection != null && collection.Count > idx)
                    {
                        CaptureBackgroundForTransparent();
                        // Sticky notes are closed while currentPageId still names the old page and
                        // are reopened only after it names the new one.
                        CloseStickyNote();
                        currentPageId = collection[idx];
                        objectCanvas.ClosePage(true);
                        OpenStickyNote();
                        // Invoke runs synchronously on the UI thread, so the page is open before
                        // the canvas is resized and cached.
                        this.Dispatcher.Invoke(
                            new Action(() =>
                            {
                                objectCanvas.OpenPage(currentPageId);
                            }), System.Windows.Threading.DispatcherPriority.Normal);
                        ResetCanvasSize();
                        CreateCacheWithoutErasableImage();
                        // false means a forward slide: the new page enters from the right and the
                        // overlay exits to the left.
                        PageAnimeStart(false);
                        UpdatePageIndexDetails();
                        isPageOpened = true;             
                    }
                    return isPageOpened;
                }
            }

        /// <summary>
        /// The list holds [page count, current index] when the sorted pages are available, and only
        /// [current index] when they are not, so callers cannot rely on a fixed position.
        /// </summary>
        public List<int> PageIndexDetails()
        {
            List<int> indexes = new List<int>();
            Collection<PageId> collection = noteController.GetSortedPages(SortTypes.Ascending);
            if (collection != null)
                indexes.Add(collection.Count);
            indexes.Add(objectCanvas.GetPageIndex());
            return indexes;
        }

        /// <summary>
        /// Renders the current canvas at 96 DPI into the pageCurrent image and disables the canvas,
        /// so the image can stand in for the outgoing page during a slide. It does nothing when the
        /// canvas Width is NaN, which means no explicit size has been set.
        /// </summary>
        private void PageAnimeStundby(bool isPrev)
        {
            if (!double.IsNaN(objectCanvas.Width))
            {
                objectCanvas.IsEnabled = false;
                RenderTargetBitmap rtb = new RenderTargetBitmap(
                    (int)objectCanvas.Width,
                    (int)objectCanvas.Height,
                    96,
                    96,
                    PixelFormats.Default);
                rtb.Render(objectCanvas);
                pageCurrent.Source = rtb;
            }
        }

        /// <summary>
        /// Hides the overlay, releases its bitmap and gives input back to the canvas.
        /// PageAnimeCompleted calls this to end each slide.
        /// </summary>
        private void PageAnimeCancel()
        {
            pageCurrent.Visibility = System.Windows.Visibility.Collapsed;
            pageCurrent.Source = null;
            objectCanvas.IsEnabled = true;
        }

        /// <summary>
        /// Slides the newly opened page into place over 300 ms. The overlay image and the canvas
        /// are laid out side by side, and both move together by one canvas width.
        /// </summary>
        private void PageAnimeStart(bool isPrev)
        {
            // An unsized canvas has a NaN Width, and that value cannot be used to offset the
            // margins or set the animation targets, so no animation runs.
            if (!double.IsNaN(this.objectCanvas.Width))
            {
                EnableDisableGestureSheetexpansionButtons(false);
                CheckForBackGroundImage();
                Canvas.SetLeft(pageCurrent, Canvas.GetLeft(objectCanvas));
                Canvas.SetTop(pageCurrent, Canvas.GetTop(objectCanvas));
                pageCurrent.Width = objectCanvas.Width;
                pageCurrent.Height = objectCanvas.Height;
                pageCurrent.Visibility = System.Windows.Visibility.Visible;
                // Removing and re-adding the overlay puts it last in the children, so it draws
                // above the other canvas content.
                drawingCanvas.Children.Remove(pageCurrent);
                drawingCanvas.Children.Add(pageCurrent);
                // The canvas starts one width off to the side (left for previous, right for next),
                // and the margin animation below brings it back to zero.
                if (isPrev)
                    objectCanvas.Margin = new Thickness(-objectCanvas.Width, 0, 0, 0);
                else
                    objectCanvas.Margin = new Thickness(objectCanvas.Width, 0, 0, 0);



                // The overlay's Canvas.Left runs from 0 to ±Width, whatever Left was set above.
                // For example, with a width of 800 on a forward move, the overlay goes from 0 to
                // -800 while the canvas margin goes from 800 to 0, so both move together.
                DoubleAnimation doubleAnimation1 = new DoubleAnimation();
                if (isPrev)
                {
                    doubleAnimation1.From = 0.0;
                    doubleAnimation1.To = this.objectCanvas.Width;
                }
                else
                {
                    doubleAnimation1.From = 0.0;
                    doubleAnimation1.To = -this.objectCanvas.Width;
                }
                doubleAnimation1.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
                // Acceleration 0.3 plus deceleration 0.6 leaves 10% of the 300 ms at constant
                // speed. Both animations share these values so they stay aligned.
                doubleAnimation1.AccelerationRatio = 0.3;
                doubleAnimation1.DecelerationRatio = 0.6;
                ThicknessAnimation thicknessAnimation = new ThicknessAnimation();
                if (isPrev)
                {
                    thicknessAnimation.From = new Thickness(-this.objectCanvas.Width, 0.0, 0.0, 0.0);
                    thicknessAnimation.To = new Thickness(0.0, 0.0, 0.0, 0.0);
                }
                else
                {
                    thicknessAnimation.From = new Thickness(this.objectCanvas.Width, 0.0, 0.0, 0.0);
                    thicknessAnimation.To = new Thickness(0.0, 0.0, 0.0, 0.0);
                }
                thicknessAnimation.AccelerationRatio = 0.3;
                thicknessAnimation.DecelerationRatio = 0.6;
                thicknessAnimation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, 300));
                // Removing the handler before adding it keeps PageAnimeCompleted from being
                // attached twice.
                thicknessAnimation.Completed -= new EventHandler(this.PageAnimeCompleted);
                thicknessAnimation.Completed += new EventHandler(this.PageAnimeCompleted);
                EventHandler action_Comleted = null;
                // After the first Completed, this one-shot handler detaches itself and
                // PageAnimeCompleted, so the animation holds no lingering subscriptions.
                action_Comleted = (sendera, ea) =>
                {
                    thicknessAnimation.Completed -= action_Comleted;
                    thicknessAnimation.Completed -= new EventHandler(this.PageAnimeCompleted);
                };
                thicknessAnimation.Completed += action_Comleted;
                // The flag is set before the animations begin and is cleared only in
                // PageAnimeCompleted.
                this.isPageAnimetionMoving = true;
                this.pageCurrent.BeginAnimation(Canvas.LeftProperty, (AnimationTimeline)doubleAnimation1);
                this.objectCanvas.BeginAnimation(MarginProperty, (AnimationTimeline)thicknessAnimation);
            }
        }

        /// <summary>
        /// Runs when the margin animation finishes. It hides the overlay, re-enables the canvas and
        /// unblocks navigation. It then syncs the sheet-list selection to the open page and
        /// refreshes the sheet-expansion button.
        /// </summary>
        private void PageAnimeCompleted(object sender, EventArgs e)
        {
            CheckForBackGroundImage();
            PageAnimeCancel();
            this.isPageAnimetionMoving = false;
            if (this.objectCanvas.IsOpenedPage)
                this.PSNoteManager.SetSelection(this.objectCanvas.GetPageIndex());
            this.multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
        }

        private void UpdateThumbnails()
        {
            PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
        }

        /// <summary>
        /// Copies only the current page through the note controller. Unlike CopySelectedPages, it
        /// leaves Globals.CopiedPageData and selectedThumbnailIds unchanged.
        /// </summary>
        private void PSNoteManager_CopyPageClick(object sender, EventArgs e)
        {
            Collection<PageId> collection = new Collection<PageId>();
            collection.Add(currentPageId);
            noteController.CopyPage(collection);
        }

        /// <summary>
        /// Dispatches a sheet-list command. The input renderer operations skip the page mapping and
        /// canvas cleanup and only adjust stylus input. All other operations convert indexes to
        /// PageIds first.
        /// </summary>
        private void PSNoteManager_MultiOperationSelected(List<int> pageIndexes, string operation)
        {
            if (noteController == null)
                return;
            Collection<PageId> pageIds = new Collection<PageId>();
            Collection<PageId> pids = noteController.GetSortedPages(SortTypes.Ascending);
            if (string.Compare(operation, "EnableInputRenderer") == 0 || string.Compare(operation, "DisableInputRenderer") == 0)
            {
            }
            else
            {
                if (pids != null)
                {
                    // pageIndexes are one-based: index 1 maps to pids[0]. AddPage and PastePage,
                    // by contrast, pass pageIndexes[0] on unchanged.
                    for (int index = 0; index < pageIndexes.Count; ++index)
                    {
                        PageId pageId = pids[pageIndexes[index] - 1];
                        pageIds.Add(pageId);
                    }
                }

                RemovedObjectsFromCanvas(false);
               
            }
            switch (operation)
            {
                #region toolbar operation
                case "AddPage":
                    ZoomOutSubMenu();
                    this.InsertPage(pageIndexes[0], true);
                    App.UsageLog.TrackGeneric("Add a sheet at sheet list");
                    break;
                case "OpenPage":
                    this.OpenSelectedPage(pageIds);
                    break;
                case "DeletePage":
                    this.DeletePage(pageIds);
                    App.UsageLog.TrackGeneric("Delete sheet at sheet list");
                    selectedSheets.Clear();
                    // After a delete, the background submenu of the mouse's square menu is
                    // unloaded if that menu exists.
                    Squaremenu squaremenu = this.RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
                    if (squaremenu != null)
                    {
                        var value = this.CreateSubmenuControl(squaremenu, Squaremenu.SubSquareMenu.Background);
                        value.UnloadSubmenu();
                    }
                    break;
                case "ConvertToPdf":
                    ConvertToPdf(pageIds, false);
                    App.UsageLog.TrackGeneric("Save with PDF at sheet list");
                    break;
                case "SendEmail":
                    // Nothing is sent when the mail server settings check fails. The PDF is
                    // created as a temporary file (the true argument), and the send step runs only
                    // if a file name comes back.
                    if (!Globals.CheckMailServerSettings(this))
                        break;
                    string pdfFileName = ConvertToPdf(pageIds, true);
                    if (pdfFileName != null)
                    {
                        try
                        {
                            System.Drawing.Rectangle bounds = GetChildWindowArea();
                            IntPtr handle = new WindowInteropHelper(Window.GetWindow(this)).Handle;
                            System.Windows.Forms.IWin32Window mInWindow = new LibProgressWindow.WindowWrapper(handle);

                            object[] args = { handle, pdfFileName, this.PSNoteManager.Margin.Left };
                            // An empty rectangle means no child window area was found, so the
                            // progress window uses the overload without bounds.
                            if (bounds == default(System.Drawing.Rectangle))
                            {
                                bool success = LibProgressWindow.LibProgressWindow.WithProgress(mInWindow, this.handlerPerformSendEmail, args);
                            }
                            else
                            {
                                bool success = LibProgressWindow.LibProgressWindow.WithProgress(mInWindow, bounds, this.handlerPerformSendEmail, args);
                            }
                            App.UsageLog.TrackGeneric("Send Mail at sheet list");
                        }
                        catch
                        {
                            //fail...
                        }
                    }
                    break;
                case "ClearPage":
                    ClearSelectedPages(pageIds);
                    break;
                // A cut takes the same path as a copy here, without the usage log entry.
                case "CutPage":
                    CopySelectedPages(pageIds);
                    break;
                case "CopyPage":
                    CopySelectedPages(pageIds);
                    App.UsageLog.TrackGeneric("Copy sheet at sheet list");
                    break;
                case "DuplicatePage":
                    this.DuplicateSeletedPages(pageIds);
                    App.UsageLog.TrackGeneric("Duplicate sheet at sheet list");
                    break;
                case "Print":
                    this.selectedSheets = new Collection<PageId>();
                    this.selectedSheets = pageIds;

                    // Pages with edits take priority: if there are any, they are opened instead of
                    // the selection before the print menu is shown.
                    Collection<PageId> editedPages = GetEditedPages();
                    if (editedPages.Count > 0)
                    {
                        //Open selected page and print the currently open page
                        OpenSelectedPage(editedPages);
                    }
                    else
                    {
                        OpenSelectedPage(selectedSheets);
                    }
                    if (((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                    {
                        HandleMultiSheetOpenInTokorotenMode(true);
                    }

                    PrintSelectedPages();
                    App.UsageLog.TrackGeneric("Print at sheet list");
                    break;
                case "PastePage":
                    PasteSelectedPages(pageIndexes[0]);
                    App.UsageLog.TrackGeneric("Paste sheet(s) at sheet list");
                    break;
                case "PageProperties":
                    this.selectedSheets = pageIds;
                    // When the sheet list is full screen, it is unloaded first and the properties
                    // action runs afterwards. Otherwise the action runs immediately.
                    if (this.PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
                        this.PSNoteManager.UnloadWithAction(new Action(this.PSNoteManager_PagePropertyClick));
                    else
                        this.PSNoteManager_PagePropertyClick();
                    App.UsageLog.TrackGeneric("Select sheet property at sheet list");
                    break;
                case "EnableInputRenderer":
                    this.UpdateStickyNote();
                    if (this.drawingCanvas == null)
                        break;
                    // Pen input is re-enabled only while the settings panel is absent or hidden.
                    // Otherwise the canvas stays disabled.
                    this.drawingCanvas.IsEnabled = this.penSoftSettings == null || this.penSoftSettings.Visibility != Visibility.Visible;
                    EngaugeStylus();
                    break;
                case "DisableInputRenderer":
                    this.UpdateStickyNote();
                    if (this.drawingCanvas == null)
                        break;
                    this.drawingCanvas.IsEnabled = false;
                    DisEngaugeStylusThisWindowOnly();
                    break;
                #endregion
                case "SavePageToImage":
                    this.selectedSheets = pageIds;

                    // The loop stops at the first page that has content or sticky notes, so the
                    // flag stays true only when every selected page is empty. With no pages
                    // selected, the flag stays false and the save runs with an empty list.
                    bool isEmptyNoteAndNoSticky = false;
                    foreach (PageId pId in this.selectedSheets)
                    {
                        isEmptyNoteAndNoSticky = noteController.IsEmptyPage(pId) && noteController.GetStickyNotePages(pId).Count == 0;
                        if (!isEmptyNoteAndNoSticky)
                            break;
                    }
                    if (!isEmptyNoteAndNoSticky)
                    {
                        Collection<PageId> validPageIds = new Collection<PageId>();
                        // Empty pages without sticky notes are dropped, so only pages with
                        // something to render are saved as images.
                        foreach (PageId pId in this.selectedSheets)
                        {
                            if (noteController.IsEmptyPage(pId) && noteController.GetStickyNotePages(pId).Count <= 0)
                                continue;
                            validPageIds.Add(pId);
                        }
                        this.selectedSheets = validPageIds;
                        this.PerformSavePageToImage();
                        // Clear empties the filtered collection, and selectedSheets then points
                        // back to the full selection.
                        this.selectedSheets.Clear();
                        this.selectedSheets = pageIds;
                    }
                    else
                        Globals.ShowPensoftMessage(Properties.Resources.ResourceManager.GetString("Empty"), MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow);
                    break;
            }
        }

        /// <summary>
        /// The last id in the list is the page that gets opened, and an empty list makes Last throw
        /// InvalidOperationException. If that page is already current, only the sheet list is
        /// closed. Otherwise the page is switched, the selection and canvas size are updated, and
        /// sticky notes are reopened.
        /// </summary>
        public void OpenSelectedPage(Collection<PageId> ids)
        {
            PageId currentPage = ids.Last<PageId>();
            if (currentPage == this.currentPageId)
            {
                this.PSNoteManager.Unload();
            }
            else
            {
                this.objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPage);
                this.currentPageId = currentPage;
                this.UpdatePageIndexDetails();
                this.PSNoteManager.SetSelection(objectCanvas.GetPageIndex());
                this.ResetCanvasSize();
                this.PSNoteManager.Unload();
                OpenStickyNote();
            }
        }

        private void PrintSelectedPages()
        {
            // If the mouse has no square menu yet, one is created at an off-screen point, so the
            // print submenu has a parent menu without showing it at the pointer.
            Squaremenu squaremenu = null;
            squaremenu = this.RetrieveSquareMenu(((App)Application.Current).MOUSE_ID);
            if (squaremenu == null)
                squaremenu = this.RetrieveSquareMenu(((App)Application.Current).MOUSE_ID, new Point(-100.0, -100.0), SquareMenu.DeviceType.Tablet, MainWindow.EventType.MouseDown, (Sharp.RenbeTix.ElnoVo.MisaZo.OutputControl)null, (StylusDevice)null);
            if ((int)this.settingsForCurrentWindow.PensoftAppSettings.getMenuStyle(true) == 0)
            {
                double actualWidth = this.SubGrid.ActualWidth;
                Point position = new Point();
                position.Y = 50.0;
                if (this.PSClassicMenuControl.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    if (App.DefaultSettings.PensoftAppSettings.IconSize == "Large")
                        position.X = actualWidth - 60.0;
                    else
                        position.X = actualWidth;
                }
                else
                    position.X = this.PSClassicMenuControl.Width + 20.0;
                position = this.PositionSubMenuCenter();
                if (squaremenu != null)
                {
                    // The submenu is added to UICanvas only if it is not there already, so
                    // repeated prints reuse a single instance.
                    var printSubmenuControl = (SquareMenu.ISMSubmenuControl)this.CreateSubmenuControl(squaremenu, Squaremenu.SubSquareMenu.Print);
                    if (!this.UICanvas.Children.Contains(printSubmenuControl as UIElement))
                        this.UICanvas.Children.Add(printSubmenuControl as UIElement);
                    (printSubmenuControl as PrintSubmenuControl).HandlePrinterSettings(false, position);
                }
            }
            else
            {
                // In the non-classic menu style, the print settings open at the fixed
                // window-center position.
                Point position = this.PositionSubMenuCenter();
                if (squaremenu != null)
                {
                    var printSubmenuControl = (SquareMenu.ISMSubmenuControl)this.CreateSubmenuControl(squaremenu, Squaremenu.SubSquareMenu.Print);
                    if (!UICanvas.Children.Contains(printSubmenuControl as UIElement))
                        UICanvas.Children.Add(printSubmenuControl as UIElement);
                    ((PrintSubmenuControl)printSubmenuControl).HandlePrinterSettings(false, position);
                }
            }
            this.PSNoteManager.Unload();
        }

        /// <summary>
        /// Offsets the window center by fixed amounts. For example, a 1920×1080 window gives (684,
        /// 305). The method is virtual, so derived windows can supply another position.
        /// </summary>
        public virtual Point PositionSubMenuCenter()
        {
            return new Point(this.ActualWidth / 2.0 - 276.0, this.ActualHeight / 2.0 - 235.0);
        }

        /// <summary>
        /// Returns the prefix of pageIdsToCopy that stays within one limit and records the outcome
        /// in IsStickyNoteMaxCountExceeded. It throws SHPenException when the prefix is empty,
        /// which also happens for an empty input.
        /// </summary>
        private Collection<PageId> CheckLimitation(Collection<PageId> pageIdsToCopy, Errors checkLimit)
        {
            Collection<PageId> validPageIds = new Collection<PageId>();
            switch (checkLimit)
            {
                case Errors.PageCountOver:
                    int pageCount = noteController.GetPageCount();
                    foreach (PageId pages in pageIdsToCopy)
                    {
                        // Each page counts as one new page added to the current total. For
                        // example, with a limit of 100, 98 existing pages and 4 to copy, the
                        // counts reach 99 and 100 (both kept) and then 101 (stop), so 2 pages are
                        // kept.
                        pageCount++;
                        if (pageCount > Constants.MaxNumberOfSheets)
                            break;
                        validPageIds.Add(pages);
                    }
                    // This case sets the flag to None when every page fits and to PageCountOver
                    // otherwise, so it must run before the sticky-note check.
                    stickyNoteController.IsStickyNoteMaxCountExceeded = validPageIds.Count == pageIdsToCopy.Count ? Errors.None : Errors.PageCountOver;
                    break;
                case Errors.StickyNoteCountOver:
                    int stickyNoteCount = 0;
                    foreach (PageId pages in pageIdsToCopy)
                    {
                        // The sticky-note counts of the kept pages accumulate, and the total is
                        // compared with the note's current total. For example, with a limit of 10,
                        // a current total of 6 and pages holding 3 and 2 notes, the first page
                        // keeps 9 and the second page would reach 11 and stops the loop.
                        stickyNoteCount += stickyNoteController.GetStickynotesCount(pages);
                        if ((stickyNoteController.GetTotalStickynoteCount() + stickyNoteCount) > MainTab.currentSettings.PensoftAppSettings.MaximumStickyNotesPerSheet)
                            break;
                        validPageIds.Add(pages);
                    }
                    // When every page fits, the earlier page-count result is kept, so a
                    // PageCountOver recorded by the first check is not overwritten.
                    stickyNoteController.IsStickyNoteMaxCountExceeded = validPageIds.Count == pageIdsToCopy.Count ? stickyNoteController.IsStickyNoteMaxCountExceeded : Errors.StickyNoteCountOver;
                    break;
            }
            if (validPageIds.Count == 0)
            {
                throw new SHPenException(stickyNoteController.IsStickyNoteMaxCountExceeded, new Exception("Page count over"));
            }
            return validPageIds;
        }

        /// <summary>
        /// Copies the given pages, shows an indeterminate progress bar for larger copies, and
        /// records the first page's data in Globals.CopiedPageData. ValidationBeforePaste is reset
        /// to a no-op at the start.
        /// </summary>
        private void CopySelectedPages(Collection<PageId> ids)
        {
            ProgressBarHandler prgBarHdlr = null;
            ValidationBeforePaste = () => { };
            try
            {

                // The flag is true when the count differs from the previous copy, or when any id
                // is missing from it. The progress bar then appears only for a multi-page copy of
                // a new selection.
                bool pIdsValidateStatus = (selectedThumbnailIds.Count == ids.Count) ? false : true;
                if (!pIdsValidateStatus)
                {
                    ids.ToList().ForEach(pid =>
                    {
                        var isPresent = selectedThumbnailIds.ToList().Any(thumbId => thumbId.Value == pid.Value);
                        if (!isPresent)
                        {
                            pIdsValidateStatus = !isPresent;
                        }
                    });
                }
                if (ids.Count > 1 & pIdsValidateStatus)
                {
                    // Normal and Tokoroten windows place the bar from the window's DPI-scaled Left
                    // and size. Other modes use the sheet list's margin and the fixed wide-board
                    // dimensions.
                    if (((App)Application.Current).ApplicationMode == App.AppMode.Normal || ((App)Application.Current).ApplicationMode == App.AppMode.Tokoroten)
                    {
                        double tmpLeft = Left * Globals.GetCurrentScalingFactorForDPI().X;
                        prgBarHdlr = new ProgressBarHandler(0, tmpLeft, new Size(this.ActualWidth, this.ActualHeight));
                    }
                    else
                    {
                        prgBarHdlr = new ProgressBarHandler(0, PSNoteManager.Margin.Left, new System.Windows.Point(App.WIDEBOARDWIDTH, App.WIDEBOARDHEIGHT));
                    }
                    prgBarHdlr.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
                }
                noteController.CopyPage(ids);
                if (ids.Count > 0)
                {
                    PageId pid = ids.First();
                    Globals.CopiedPageData = noteController.GetPageData(pid);
                }
                // The copied ids become the new comparison set for the next copy and for
                // ValidateBeforePasteOperation.
                selectedThumbnailIds = ids;
            }
            catch (SHPenException ex)
            {
                // Only page-count and out-of-memory errors show a message. Any other
                // SHPenException code is caught without any action.
                switch (ex.ErrorCode)
                {
                    case Errors.PageCountOver:
                        Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                        break;
                    case Errors.OutOfMemory:
                        Globals.ShowPensoftMessage(Properties.Resources.OutOfMemoryException, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                        // After running out of memory, the cached page list is reloaded from the
                        // controller.
                        pages = noteController.GetSortedPages(SortTypes.Ascending);
                        break;
                }
            }
            finally
            {
                // Invoke at Background priority runs after pending higher-priority UI work and
                // blocks until the bar is closed, whether or not the copy succeeded.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (prgBarHdlr != null)
                        prgBarHdlr.Close();

                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Copies the earlier selection after trimming it to the page limit, then to the
        /// sticky-note limit. Exceptions from CheckLimitation propagate to the caller.
        /// </summary>
        private void ValidateBeforePasteOperation()
        {
            Collection<PageId> pageIds = CheckLimitation(selectedThumbnailIds, Errors.PageCountOver);
            
            Collection<PageId> pageIdsToRemove = CheckLimitation(pageIds, Errors.StickyNoteCountOver);

            // The full selection and the limit flag are saved before the copy, because
            // CopySelectedPages replaces selectedThumbnailIds with the trimmed list.
            Collection<PageId> cachedPageIds = new Collection<PageId>(selectedThumbnailIds);
            Errors copyErrors = stickyNoteController.IsStickyNoteMaxCountExceeded;
            CopySelectedPages(pageIdsToRemove);
            // The saved flag and the full selection are restored, so later steps see the limit
            // result and the original selection rather than what the copy left behind.
            stickyNoteController.IsStickyNoteMaxCountExceeded = copyErrors;
            selectedThumbnailIds = new Collection<PageId>(cachedPageIds);
        }
    }
}
