/*
 * Drives the note window's text search and its page navigation. A search gets matches for the
 * current note, sorts them through noteController and keeps them in searchResultData, with
 * SearchIndex as the cursor. The next and previous handlers move that cursor with wrap-around,
 * open the match's page through NavigateToPage and move a single yellow highlight. Page changes
 * from thumbnails, the previous and next buttons, and new sheets mostly follow one order: clear
 * selected and text objects, stop pen strokes or timers, close the page on objectCanvas, open the
 * new currentPageId, then ResetCanvasSize and refresh the page index and thumbnails. Square menus
 * and the board list popup are zoomed out or unloaded around these actions.
 */
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows.Input;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Controls;
using Sharp.RenbeTix.ElnoVo;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using System.Collections.ObjectModel;
using Sharp.RenbeTix.SHPenData.Types;
using System.Linq;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.Win32;
using System.ComponentModel;
using System.Windows.Ink;
using PenSoft.Properties;
using System.Collections.Concurrent;
using SCB = System.ComponentModel.BackgroundWorker;
using System.Windows.Xps;
using GallaVan;
using System.Printing;
using System.Xml.Linq;
using SquareMenu;
using System.Windows.Automation;
using System.Linq.Expressions;

#pragma warning disable CS1591

namespace PenSoft
{
    /// <summary>
    /// Handles Application UI in Normal Mode, Transparent Mode and Mirror Mode.
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        // WPF TextBox.LostFocus event occurs on Forms MessageBox close
        public void CloseBoardListPopUp()
        {
            // Unloads only while the popup is visible, so calling this when the popup is hidden
            // does nothing.
            if (BoardListctrl.IsVisible)
                BoardListctrl.UnloadSubmenu();
        }
        /// <summary>
        /// Call back for board list window button click.
        /// </summary>
        private void BoardListctrl_WindowButtonClicked(object sender, EventArgs e)
        {
            // Any text object being edited is dropped first. The control is added to UICanvas only
            // if it is not already a child, because WPF throws when the same element is added to a
            // panel twice.
            RemoveTextObject(true);
            if (!UICanvas.Children.Contains(BoardListctrl))
            {
                UICanvas.Children.Add(BoardListctrl);
            }
        }
        private void PSNoteManager_SearchTextBoxFocus(object sender, EventArgs e)
        {
            // Focusing the search box drops in-progress text and selected objects, so they are
            // settled before a search can switch pages.
            RemoveTextObject(true);
            RemovedObjectsFromCanvas();
        }
        private void PSNoteManager_ExitSearchButtonClick(object sender, EventArgs e)
        {
            ExitSearch();
        }
        /// <summary>
        /// Returns the current application state to normal and clears changes done by Search process.
        /// </summary>
        private void ExitSearch()
        {
            // Adds text-object removal and collapsing of the mouse square menu before ClearSearch,
            // which is public and can also be called without these steps.
            RemoveTextObject(true);
            ZoomOutSubMenu();
            ClearSearch();
        }
        /// <summary>
        /// Clears the content done by search and remove this from UI.
        /// </summary>
        public void ClearSearch()
        {
            // With no valid current page, the highlights and buttons stay as they are, so the
            // search UI is reset only while a page is open.
            if (!IsCurrentPageValid(currentPageId))
            {
                return;
            }
            // Removes every yellow match highlight, not only the current one.
            objectCanvas.CancelAllHighlightObject();
            // Returns the toolbar to its idle state: only the search button stays visible, while
            // exit, next, previous and the index label are collapsed.
            PSNoteManager.BtnSearch.Visibility = Visibility.Visible;
            PSNoteManager.BtnSearchExit.Visibility = Visibility.Collapsed;
            PSNoteManager.BtnSearchNext.Visibility = Visibility.Collapsed;
            PSNoteManager.BtnSearchPrevious.Visibility = Visibility.Collapsed;
            PSNoteManager.LblSearchIndex.Visibility = Visibility.Collapsed;
            // An empty box makes later next and previous clicks disable both buttons and show the
            // "Percent" resource label.
            PSNoteManager.SearchTextBox.Text = "";
        }
        private void PSNoteManager_SearchButtonClick(object sender, EventArgs e)
        {
            // Pending text and selected objects are cleared before the results can open another
            // page.
            RemoveTextObject(true);
            RemovedObjectsFromCanvas();
            SHPenController SP = SHPenController.GetInstance();
            searchResultData = new Collection<SearchResultData>();
            // Results are fetched for the note id from noteController and then sorted, so
            // SearchIndex always refers to positions in this sorted order.
            searchResultData = SP.SearchNote(PSNoteManager.SearchTextBox.Text, noteController.GetNoteId());
            searchResultData = noteController.GetSortedSearchResultData(searchResultData);
            // When an earlier search text exists, all highlights are cancelled and SearchIndex
            // restarts at 0, so the new result list is walked from its first match.
            if (!string.IsNullOrEmpty(previousText) || previousText == PSNoteManager.SearchTextBox.Text.ToString())
            {
                Collection<ObjectId> oIds = new Collection<ObjectId>();
                foreach (SearchResultData temp in searchResultData)
                {
                    oIds.Add(temp.ObjectId);

                }
                objectCanvas.CancelAllHighlightObject();

                SearchIndex = 0;
            }
            // A match is shown only when the text is non-empty and there is at least one result.
            // The match's page is opened with the animation flag false, the object is highlighted,
            // and the text is stored as previousText.
            if (PSNoteManager.SearchTextBox.Text != "" && searchResultData != null && searchResultData.Count > 0)
            {
                NavigateToPage(searchResultData[SearchIndex].ObjectId.ParentId, false);
                ObjectHilight(searchResultData[SearchIndex].ObjectId, true);
                previousText = PSNoteManager.SearchTextBox.Text.ToString();
                SetSearchPreviousNext();
            }
            // With no results, next and previous are disabled, the label shows the "Percent"
            // resource string, and the sticky note is closed and reopened.
            if (searchResultData.Count == 0)
            {
                PSNoteManager.LblSearchIndex.Content = SearchIndex.ToString() + "/" + searchResultData.Count;
                PSNoteManager.BtnSearchNext.IsEnabled = false;
                PSNoteManager.BtnSearchPrevious.IsEnabled = false;
                PSNoteManager.LblSearchIndex.Content = Properties.Resources.ResourceManager.GetString("Percent");

                CloseStickyNote();
                OpenStickyNote();
            }
            else
            {
                // The label is 1-based: SearchIndex 0 out of 3 results shows "1/3". Only next is
                // enabled here; previous keeps whatever SetSearchPreviousNext set above.
                PSNoteManager.LblSearchIndex.Content = (SearchIndex + 1).ToString() + "/" + searchResultData.Count;
                PSNoteManager.BtnSearchNext.IsEnabled = true;
            }
        }
        /// <summary>
        /// Handles the hilighting of the objcts
        /// </summary>
        /// <param name="objIds"></param>
        /// <param name="isHilight"></param>
        private void ObjectHilight(Collection<ObjectId> objIds, Boolean isHilight)
        {
            // Highlighting maps every id to a yellow brush in one dictionary for
            // objectCanvas.HighlightObject. Dictionary.Add throws ArgumentException if the
            // collection holds the same id twice. Unhighlighting passes the collection straight to
            // CancelHighlightObject.
            if (isHilight == true)
            {
                Dictionary<ObjectId, Brush> ids = new Dictionary<ObjectId, Brush>();
                foreach (ObjectId temp in objIds)
                {
                    ids.Add(temp, Brushes.Yellow);
                }

                objectCanvas.HighlightObject(ids);
            }
            else
            {
                objectCanvas.CancelHighlightObject(objIds);
            }
        }
        /// <summary>
        /// Handles the hilighting of the objcts
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="isHilight"></param>
        private void ObjectHilight(ObjectId objId, Boolean isHilight)
        {
            // The single-id form wraps the id in a one-entry dictionary or collection, so it uses
            // the same objectCanvas calls as the collection overload.
            if (isHilight == true)
            {
                Dictionary<ObjectId, Brush> ids = new Dictionary<ObjectId, Brush>();
                ids.Add(objId, Brushes.Yellow);

                objectCanvas.HighlightObject(ids);
            }
            else
            {
                Collection<ObjectId> temp = new Collection<ObjectId>();
                temp.Add(objId);
                objectCanvas.CancelHighlightObject(temp);
            }
        }
        /// <summary>
        /// Set the SearchPrevious and Search Next details.
        /// </summary>
        private void SetSearchPreviousNext()
        {
            CloseStickyNote();
            // Previous and next are both enabled only when there is more than one result and
            // SearchIndex is non-negative. With a single result there is nowhere to move, so both
            // are disabled, as they are for null results. The sticky note is closed before this
            // check and reopened at the end.
            if (searchResultData != null && SearchIndex >= 0)
            {

                if (searchResultData.Count > 1)
                {
                    PSNoteManager.BtnSearchPrevious.IsEnabled = true;
                    PSNoteManager.BtnSearchNext.IsEnabled = true;
                }
                else
                {
                    PSNoteManager.BtnSearchPrevious.IsEnabled = false;
                    PSNoteManager.BtnSearchNext.IsEnabled = false;
                }
            }
            else
            {
                PSNoteManager.BtnSearchPrevious.IsEnabled = false;
                PSNoteManager.BtnSearchNext.IsEnabled = false;
            }

            OpenStickyNote();

        }
        private void PSNoteManager_SearchNextClick(object sender, EventArgs e)
        {
            // The square menu zoom-out and the removal of selected objects happen even when there
            // are no results.
            ZoomOutSubMenu();
            RemovedObjectsFromCanvas();
            // Returns early only when there are no results and the cursor is at 0.
            if (searchResultData == null && SearchIndex == 0)
            {

                return;
            }
            // Emptying the search box disables both buttons and shows the "Percent" label, but
            // stepping through the stored results still continues below.
            if (PSNoteManager.SearchTextBox.Text == "")
            {
                PSNoteManager.BtnSearchNext.IsEnabled = false;
                PSNoteManager.BtnSearchPrevious.IsEnabled = false;
                PSNoteManager.LblSearchIndex.Content = Properties.Resources.ResourceManager.GetString("Percent");
            }
            // The current match loses its highlight before the cursor advances, so only one match
            // is yellow at a time.
            if (searchResultData != null && searchResultData.Count > 0)
            {
                ObjectHilight(searchResultData[SearchIndex].ObjectId, false);
                SearchIndex++;
            }
            if (searchResultData != null)
            {
                // Past the last result the cursor wraps to 0. With 3 results and SearchIndex 2, it
                // becomes 3, fails the Count > 3 test, is reset to 0, and the label shows "1/3".
                if (searchResultData.Count > SearchIndex && searchResultData.Count > 0)
                {
                    NavigateToPage(searchResultData[SearchIndex].ObjectId.ParentId, false);
                    ObjectHilight(searchResultData[SearchIndex].ObjectId, true);
                }
                else
                {
                    SearchIndex = 0;
                    NavigateToPage(searchResultData[SearchIndex].ObjectId.ParentId, false);
                    ObjectHilight(searchResultData[SearchIndex].ObjectId, true);
                }
                PSNoteManager.LblSearchIndex.Content = (SearchIndex + 1).ToString() + "/" + searchResultData.Count;

                // Re-evaluates the previous and next buttons for the new cursor, with the sticky
                // note closed and reopened around the update.
                SetSearchPreviousNext();
            }
        }
        private void PSNoteManager_SearchPreviousClick(object sender, EventArgs e)
        {
            // Unlike next, previous returns whenever there are no results, before any canvas
            // cleanup.
            if (searchResultData == null)
            {

                return;
            }
            RemovedObjectsFromCanvas();
            if (PSNoteManager.SearchTextBox.Text == "")
            {
                PSNoteManager.BtnSearchNext.IsEnabled = false;
                PSNoteManager.BtnSearchPrevious.IsEnabled = false;
                PSNoteManager.LblSearchIndex.Content = Properties.Resources.ResourceManager.GetString("Percent");
            }
            if (searchResultData != null)
            {
                if (searchResultData.Count > 0)
                {
                    // The current highlight is removed before the cursor steps back, keeping a
                    // single yellow match.
                    ObjectHilight(searchResultData[SearchIndex].ObjectId, false);
                    SearchIndex--;
                }
                // Below 0 the cursor wraps to the last result. With 3 results and SearchIndex 0,
                // it becomes -1, fails 0 <= -1, is set to 2, and the label shows "3/3".
                // NavigateToPage gets true here, where the next handler passes false.
                if (0 <= SearchIndex && searchResultData.Count > 0)
                {
                    NavigateToPage(searchResultData[SearchIndex].ObjectId.ParentId, true);
                    ObjectHilight(searchResultData[SearchIndex].ObjectId, true);
                }
                else
                {
                    SearchIndex = searchResultData.Count - 1;
                    NavigateToPage(searchResultData[SearchIndex].ObjectId.ParentId, true);
                    ObjectHilight(searchResultData[SearchIndex].ObjectId, true);
                }

                PSNoteManager.LblSearchIndex.Content = (SearchIndex + 1).ToString() + "/" + searchResultData.Count;

            }
            SetSearchPreviousNext();
        }
        private void PSNoteManager_BoardListClicked(object sender, EventArgs e)
        {
            RemovedObjectsFromCanvas(true);
            // The same click toggles the popup: IsBoardListOpen decides whether it is unloaded or
            // shown.
            if (PSNoteManager.IsBoardListOpen)
            {
                BoardListctrl.UnloadSubmenu();
            }
            else
            {
                UnloadClassicSubmenu(null);//CE budget choice zooom out
                // Every square menu is zoomed out before the list is shown, after the classic
                // submenus are unloaded.
                ZoomOutAllSquareMenu();
                ShowBoardList();
            }
        }
        private void ShowBoardList()
        {
            // When IsBigPad2PenOn is set, pen strokes are stopped; otherwise pen timers are. The
            // thumbnail handler uses the same mapping.
            if (IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
            // The page preview on the drawing canvas is cleared before the list appears.
            drawingCanvas.ClearPagePreview();
            if (BoardListctrl != null)
            {
                if (BoardListctrl.IsLoaded)
                {
                    BoardListctrl.SetButtonVisibilityAfterLoad();
                }
                // The control is removed and then added again, so it ends up as the last child of
                // UICanvas. With equal ZIndex, WPF draws the last child above the earlier ones.
                UICanvas.Children.Remove(BoardListctrl);
                if (!UICanvas.Children.Contains(BoardListctrl))
                {
                    UICanvas.Children.Add(BoardListctrl);
                }
                // The top is set to half the canvas height, so the popup's top edge starts at the
                // vertical middle. For example, an 800-high canvas puts it at 400.
                Canvas.SetTop(BoardListctrl, UICanvas.ActualHeight / 2);
                BoardListctrl.Visibility = Visibility.Visible;
                // IsBoardListOpen is set only when the control exists; with a null BoardListctrl
                // the flag is left unchanged.
                PSNoteManager.IsBoardListOpen = true;
            }

            // Any rectangle selection is cancelled, whether or not the list was shown.
            CancelRectSelect();
        }
        /// <summary>
        /// Reset the size of the Canvas to fit in the SubGrid.
        /// </summary>
        protected void ResetCanvasSize()
        {
            if (!IsCurrentPageValid(currentPageId))
            {
                return;
            }
            // Both canvases first take the page's stored size.
            PageData pageData = noteController.GetPageData(currentPageId);
            objectCanvas.SetObjectCanvasWidth = pageData.PageSize.Width;
            objectCanvas.SetObjectCanvasHeight = pageData.PageSize.Height;
            drawingCanvas.Width = pageData.PageSize.Width;
            drawingCanvas.Height = pageData.PageSize.Height;

            // In transparent mode after load, both canvases are resized to the current monitor
            // work area, but only when their size differs. The object canvas page size and
            // initialWorkingArea are then set from that area and its location.
            if (this.isTransparent && this.IsLoaded)
            {
                Rect monitorWorkingArea = Globals.GetCurrentMonitorWorkArea(null);
                System.Windows.Point point = monitorWorkingArea.Location;
                if (((FrameworkElement)(this.objectCanvas)).Width != monitorWorkingArea.Size.Width ||
                    ((FrameworkElement)(this.objectCanvas)).Height != monitorWorkingArea.Size.Height)
                {
                    ((FrameworkElement)(this.objectCanvas)).Width = this.drawingCanvas.Width = monitorWorkingArea.Size.Width;
                    ((FrameworkElement)(this.objectCanvas)).Height = this.drawingCanvas.Height = monitorWorkingArea.Size.Height;

                    this.objectCanvas.SetPageSize(point, monitorWorkingArea.Size);
                    this.initialWorkingArea = monitorWorkingArea;
                }
            }
            // defaultScaleFactor is the smaller ratio, so the whole page fits SubGrid. A 1920x1080
            // page in a 960x720 grid gives 0.5 and about 0.667, so 0.5 is used. Both ratios use
            // pageData's size, even after the transparent-mode resize above.
            double scaleX = this.SubGrid.ActualWidth / pageData.PageSize.Width;
            double scaleY = this.SubGrid.ActualHeight / pageData.PageSize.Height;
            defaultScaleFactor = Math.Min(scaleX, scaleY);
            // The multitouch canvas reloads the page data after all sizes are set.
            multitouchCanvas.ReloadCurrentPageData();
        }
        private void PSNoteManager_PageClicked(object sender, RoutedEventArgs e)
        {
            // Pending selections and text are settled and pen input stopped before any page
            // switch.
            EngaugeStylus();
            AddTempObjectsToObjectCanvas();
            Boolean IsNextPage = true;
            // A ThumbnailData sender means a page thumbnail was chosen. Any other sender goes to
            // the else branch, which unloads classic submenus.
            ThumbnailData selectedThumbNail = sender as ThumbnailData;
            if (selectedThumbNail != null)
            {
                // PageNumber is a 1-based string, so thumbnail "3" gives index 2 into the
                // ascending sorted pages. int.Parse throws FormatException for non-numeric text.
                int selectedPageNo = int.Parse(selectedThumbNail.PageNumber) - 1;
                Collection<PageId> sortedPages = noteController.GetSortedPages(SortTypes.Ascending);
                // GetPageIndex is compared against the 1-based number, so clicking the page that
                // is already open only reopens the sticky note and returns.
                if (objectCanvas.GetPageIndex() == selectedPageNo + 1)
                {
                    //If same page selected then no thing to do
                    OpenStickyNote();
                    return;
                }
                if (IsTransparent)
                {
                    CaptureBackgroundForTransparent();
                }
                // The thumbnail of the page being left is refreshed while currentPageId still
                // names it, before the switch.
                PSNoteManager.RefreshThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                CloseStickyNote();
                if (sortedPages != null)
                {
                    // selectedPageNo indexes sortedPages directly, so it must lie within the page
                    // count.
                    currentPageId = sortedPages[selectedPageNo];
                    objectCanvas.ClosePage(true);
                    OpenStickyNote();
                    objectCanvas.OpenPage(currentPageId);
                }

                ResetCanvasSize();
                // Sets the animation direction: an index lower than lastSetPageNo gives IsNextPage
                // true, otherwise false. For example, moving from index 4 to index 1 gives true.
                if (selectedPageNo < lastSetPageNo)
                {
                    IsNextPage = true;
                }
                else
                {
                    IsNextPage = false;
                }
                // Each touch renderer whose EraserFlag is 1 has st cleared and is recreated before
                // the page animation.
                foreach (int TouchID in inputdynamicRenderer.outrendererDict.Keys)
                {
                    if ((object)inputdynamicRenderer.outrendererDict[TouchID] != null && inputdynamicRenderer.outrendererDict[TouchID].EraserFlag == 1)
                    {
                        inputdynamicRenderer.outrendererDict[TouchID].st.Clear();
                        inputdynamicRenderer.outrendererDict[TouchID].Recreate();
                    }
                }

                // No animation runs when the index equals lastSetPageNo. lastSetPageNo is updated
                // last, so the next click compares against this page.
                if (selectedPageNo != lastSetPageNo)
                {
                    PageAnimeStart(IsNextPage);
                }

                UpdatePageIndexDetails();
                lastSetPageNo = selectedPageNo;
            }
            else
            {
                // For each square menu in the app's squareMenuList, the first Classic-mode submenu
                // is unloaded if one exists.
                var ids = ((PenSoft.App)(System.Windows.Application.Current)).squareMenuList.Keys;

                foreach (int id in ids)
                {
                    Squaremenu Temp = RetrieveSquareMenu(id);
                    if (Temp != null)
                    {
                        var submenuControlList = Temp.squareMenuControl.SquareMenuButtonAssignmentList.Where(itemTemp => itemTemp.Value.SubmenuSquareMenuMode == SquareMenuMode.Classic).Select(itemTemp => itemTemp.Value).ToList();
                        if (submenuControlList.Count() != 0)
                        {
                            submenuControlList.First().UnloadSubmenu();
                        }
                    }
                }
            }
            // EraserUsedBy is reset to -1 for both kinds of sender.
            inputdynamicRenderer.EraserUsedBy = -1;
        }
        private void AddTempObjectsToObjectCanvas()
        {
            // Selected objects are removed only when some are selected. Text objects are always
            // removed, then strokes or timers are stopped depending on IsBigPad2PenOn.
            if (drawingCanvas.selectedObjectList.Count > 0)
            {
                RemovedObjectsFromCanvas();
            }
            RemoveTextObject(true);
            if (!IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
        }
        /// <summary>
        /// Navigates to new page which is selected from ThumbnailList.
        /// </summary>
        /// <param name="pageIdToNavigate"></param>
        private void NavigateToPage(PageId pageIdToNavigate, bool isPageAnimationNext)
        {
            // Nothing happens when the target has the same Value as the current page, so matches
            // on the open page cause no reload or animation.
            if (currentPageId.Value != pageIdToNavigate.Value)
            {
                try
                {
                    // GetPageData is called only to check that the page can still be read. Any
                    // exception returns without changing the page.
                    noteController.GetPageData(pageIdToNavigate);
                }
                catch //Last page was deleted so check this condition
                {
                    return;
                }
                // currentPageId is set before the page is reopened because ResetCanvasSize reads
                // it to size the canvases. UpdatePageIndexDetails runs after the animation has
                // started.
                currentPageId = pageIdToNavigate;
                objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPageId);
                ResetCanvasSize();
                PageAnimeStart(isPageAnimationNext);
                UpdatePageIndexDetails();
            }
        }
        private void PSNoteManager_ShowThumbnailClick(object sender, EventArgs e)
        {
            // Selected objects are removed only when the list is non-null and non-empty.
            if (drawingCanvas.selectedObjectList != null && drawingCanvas.selectedObjectList.Count > 0)
            {
                RemovedObjectsFromCanvas();
            }
            if (IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
            // An empty thumbnail list is filled with every page. Otherwise, after a multi-page
            // move the whole sheet list is refreshed and the flag cleared; if there was no move,
            // only the current page's thumbnail is updated.
            if (PSNoteManager.NoteThumbnailList.Items.Count == 0)
            {
                PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
            }
            else
            {
                if (PSNoteManager.PageThumbnailsControl.IsMultiPageMove)
                {
                    RefreshSheetListThumbnailData();
                    PSNoteManager.PageThumbnailsControl.IsMultiPageMove = false;
                }
                else
                {
                    PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                }
            }
        }
        internal bool PageZoomOut()
        {
            // Both zoom helpers forward to multitouchCanvas when it exists and return false in
            // every case.
            if (multitouchCanvas != null)
            {
                multitouchCanvas.PageZoomOut();
            }
            return false;
        }
        internal bool PageZoomIn()
        {
            if (multitouchCanvas != null)
            {
                multitouchCanvas.PageZoomIn();
            }
            return false;
        }
        /// <summary>
        /// To Zoom out the squaremenu is collapsed.
        /// </summary> 
        public void ZoomOutSubMenu()
        {
            // The mouse square menu is looked up with a zero point and a MouseDown event type. If
            // it is found, SetSquareMenuState is called for MOUSE_ID with true.
            Point mousePosition = new Point(0.0, 0.0);
            Squaremenu square = RetrieveSquareMenu(((PenSoft.App)(System.Windows.Application.Current)).MOUSE_ID, mousePosition, SquareMenu.DeviceType.Mouse, MainWindow.EventType.MouseDown, null, null);
            if (square != null)
            {
                SetSquareMenuState(((PenSoft.App)(System.Windows.Application.Current)).MOUSE_ID, true);
            }
        }
        public void ZoomOutAllSquareMenu()
        {
            Point mousePosition = new Point(0.0, 0.0);
            Squaremenu squareMenu = RetrieveSquareMenu(((PenSoft.App)(System.Windows.Application.Current)).MOUSE_ID, mousePosition, SquareMenu.DeviceType.Mouse, MainWindow.EventType.MouseDown, null, null);
            if (squareMenu != null)
            {
                squareMenu.squareMenuControl.ZoomOut();
            }

            // Every other entry of squareMenuList is zoomed out too, skipping key 0.
            foreach (KeyValuePair<int, Squaremenu> remoteId in ((PenSoft.App)(System.Windows.Application.Current)).squareMenuList)
            {
                if (remoteId.Key != 0)
                {
                    remoteId.Value.squareMenuControl.ZoomOut();
                }
            }
        }
        public void ZoomOutAllSubmenu()
        {
            foreach (Squaremenu item in ((PenSoft.App)(System.Windows.Application.Current)).squareMenuList.Values)
            {
                // ToList copies the submenu entries into a new list, which is then walked; null
                // entries are skipped.
                item.subMenuControlList.ToList().ForEach(p =>
                {
                    if (p.Value != null)
                        p.Value.UnloadSubmenu();
                });
            }
            // The board list popup is unloaded only while it is open, after all submenus.
            if (PSNoteManager.IsBoardListOpen)
            {
                BoardListctrl.UnloadSubmenu();
            }
        }
        /// <summary>
        /// Captures the screen image and save in the page data so that it could be used as a background.
        /// </summary>
        protected void CaptureBackgroundForTransparent()
        {
            // A screenshot is taken only in transparent mode with CaptureDesktopScreen enabled,
            // and only for a page with no background image, so an existing background is never
            // replaced.
            if (IsTransparent && App.DefaultSettings.PensoftAppSettings.SheetSettings.CaptureDesktopScreen)
            {
                PageData pageData = noteController.GetPageData(currentPageId);
                if (null != pageData && pageData.Background.BgImage == null)
                {
                    // A null bitmap leaves the page background unchanged; otherwise it is fitted
                    // to the sheet.
                    BitmapImage bs = GetBoardBackgroundScreenShotFromNavigation(0);
                    if (bs != null)
                    {
                        objectCanvas.SetBackgroundImage(bs, FitTypes.FitSheet);
                    }
                }
            }
        }
        private void PSNoteManager_NoteManagerAddClick(object sender, EventArgs e)
        {
            // Pen timers, text and menus are settled before the page is added. Afterwards
            // magnifier or spotlight mode gets its background set again, and the background image
            // is checked.
            StopAllPenTimers(true);
            RemoveTextObject(true);
            ZoomOutSubMenu();
            ZoomOutAllSquareMenu();
            AddNewPage();
            Squaremenu square = RetrieveSquareMenu(((PenSoft.App)(System.Windows.Application.Current)).MOUSE_ID);
            if (square != null)
                if (((square.squareMenuControl.Mode == SquareMenuMode.Magnifier) || (square.squareMenuControl.Mode == SquareMenuMode.SpotLightMode)))
                    SetMagnifierBackground();
            CheckForBackGroundImage();
        }
        public void AddNewPage(Boolean addTOFirst = false)
        {
            // isNewPageAdded is set before any check, so it is true even when the sheet limit
            // stops the add.
            RemovedObjectsFromCanvas();
            isNewPageAdded = true;

            // The page being left is captured for transparent mode before the switch.
            CaptureBackgroundForTransparent();
            if (!IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
            // The page size defaults to the working area; transparent pages use the whole monitor
            // size instead.
            Size pageSize = GetWorkingArea();
            try
            {
                // Pages are added only while the count is below Constants.MaxNumberOfSheets. At
                // the limit a message is shown and the method returns.
                if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
                {
                    PageId newPageId;
                    BackgroundSetting backgroundSetting = null;
                    if (IsTransparent)
                    {
                        backgroundSetting = new BackgroundSettingTransparent();
                        pageSize = Globals.GetCurrentMonitorTotalSize(this);
                    }
                    else
                    {
                        System.Windows.Media.Color pageColor = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                        backgroundSetting = new BackgroundSettingWhite(pageColor);
                    }
                    PageData newPageData = new PageData(1, pageSize, backgroundSetting, DateTime.UtcNow.Ticks);
                    SetBackgroundToNewPage(newPageData);
                    // With addTOFirst the page is inserted at position 1. Otherwise it goes to
                    // GetPageCount() + 1, after the last page: with 4 pages it is placed at 5.
                    if (addTOFirst)
                    {
                        newPageId = noteController.AddPage(newPageData, 1);
                    }
                    else
                    {
                        newPageId = noteController.AddPage(newPageData, noteController.GetPageCount() + 1);
                    }
                    // The thumbnail of the page being left is updated while currentPageId still
                    // names it.
                    Collection<PageId> sortedPages = noteController.GetSortedPages(SortTypes.Ascending);
                    if (sortedPages != null)
                        PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(sortedPages[sortedPages.IndexOf(currentPageId)], pageThumbnailSize), objectCanvas.GetPageIndex());
                    CloseStickyNote();
                    objectCanvas.ClosePage(true);
                    currentPageId = newPageId;
                    objectCanvas.OpenPage(currentPageId);
                    // GetPageIndex is 1-based, so the new thumbnail goes at list position index -
                    // 1 with the label index.
                    int index = objectCanvas.GetPageIndex();
                    if (PSNoteManager.NoteThumbnailList.Items.Count == 0)
                    {
                        PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
                    }
                    else
                    {
                        PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), index - 1, index.ToString(), isTransparent);
                    }
                    UpdatePageIndexDetails();
                    ResetCanvasSize();
                    PSNoteManager.PageThumbnailsControl.SelectPageThumbnail(index);
                    CreateCacheWithoutErasableImage();
                }
                else
                {
                    Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK, MessageBoxImage.Hand, ((PenSoft.App)(System.Windows.Application.Current)).ActiveWindow);
                    return;
                }
            }
            catch (SHPenException)
            {
                // An SHPenException from the add path is reported with the same sheet-limit
                // message.
                Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK, MessageBoxImage.Hand, ((PenSoft.App)(System.Windows.Application.Current)).ActiveWindow);
                return;
            }
            catch (Exception ex)
            {
                // Only an OutOfMemoryException gets a message; other exceptions are caught without
                // one.
                if (ex is OutOfMemoryException)
                {
                    Globals.ShowPensoftMessage(Properties.Resources.OutOfMemoryException, MessageBoxButton.OK, MessageBoxImage.Hand, ((PenSoft.App)(System.Windows.Application.Current)).ActiveWindow);
                }
            }
            // Runs after a successful add or a caught general exception, but not after the two
            // early returns.
            ValidateMwSheetExpansionStatus();
        }
        private void PSNoteManager_PreviousPageClick(object sender, EventArgs e)
        {
            // After navigating, the background image is checked, menus and text are closed, the
            // page preview is cleared, and drawingCanvas settings are refreshed for the page now
            // shown.
            StopAllPenTimers(true);
            NavigateToPreviousPage();
            CheckForBackGroundImage();
            ZoomOutSubMenu();
            ZoomOutAllSquareMenu();
            RemoveTextObject(true);
            drawingCanvas.ClearPagePreview();
            drawingCanvas_UpdateSettingsChanged();
        }
        /// <summary>
        /// Navigate to the previous page if there is any on the left side otherwise it will add new empty page to left side.
        /// </summary>
        /// <returns></returns>
        public Boolean NavigateToPreviousPage(Boolean addTOFirst = false, bool isFromGesture = false)
        {
            // Calls made while a page animation is running return false without doing anything.
            if (isPageAnimetionMoving)
            {
                return false;
            }
            Boolean pageChangeSuccessful = false;
            RemovedObjectsFromCanvas();
            RemoveTextObject(true);
            if (!IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }
            // In Tokoroten mode a gesture is passed to OnTokorotenEventsChanged as
            // NavigateToPreviousSheet and reported as success, without changing the page here.
            if (isFromGesture && ((PenSoft.App)(System.Windows.Application.Current)).ApplicationMode == App.AppMode.Tokoroten)
            {
                tokorotenArgs.SelectedEventType = TokorotenEventType.NavigateToPreviousSheet;
                OnTokorotenEventsChanged.Invoke(this, tokorotenArgs);
                return true;
            }
            if (!IsCurrentPageValid(currentPageId))
            {
                return pageChangeSuccessful;
            }
            // GetPageIndex is 1-based, so currentPageIndex is 0-based and the target is
            // sortedPages[currentPageIndex - 1]. On page 3, currentPageIndex is 2 and index 1
            // opens; on page 1 it is 0 and the first-page branches run.
            int currentPageIndex = objectCanvas.GetPageIndex() - 1;
            Collection<PageId> sortedPages = noteController.GetSortedPages(SortTypes.Ascending);
            if (PSNoteManager.NoteThumbnailList.Items.Count == 0)
            {
                PSNoteManager.SetThumbnails(noteController.GetPageThumbnails(pageThumbnailSize), isTransparent);
            }
            PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
            if (0 < currentPageIndex)
            {
                CaptureBackgroundForTransparent();
                CloseStickyNote();
                if (sortedPages != null)
                {
                    currentPageId = sortedPages[currentPageIndex - 1];
                }
                objectCanvas.ClosePage(true);
                OpenStickyNote();
                // OpenPage runs through Dispatcher.Invoke at Normal priority, which returns only
                // after the delegate has run, so the steps below see the opened page.
                this.Dispatcher.Invoke(() =>
                {
                    objectCanvas.OpenPage(currentPageId);
                },
                System.Windows.Threading.DispatcherPriority.Normal);
                UpdatePageIndexDetails();

                ResetCanvasSize();
                CreateCacheWithoutErasableImage();
                PageAnimeStart(true);
                // Leaving the last page hides the add-sheet button and clears isLastPage.
                if (isLastPage)
                {
                    HideAddSheetButton();
                }
                pageChangeSuccessful = true;
                UpdatePageIndexDetails();
            }
            else if (addTOFirst)
            {
                // On the first page, addTOFirst inserts a new page before it; pageChangeSuccessful
                // stays false in this case.
                AddNewPage(addTOFirst);
            }
            else
            {
                //Page animation should appear at the time of expansion Enhancement at the last page
                OpenPage(null);
                // OpenPage(null) is called otherwise, and that is counted as a successful change.
                pageChangeSuccessful = true;
            }
            return pageChangeSuccessful;
        }
        /// <summary>
        /// To Show the Add Sheet button while clicking the previous page button
        /// </summary>
        private void ShowAddSheetButton()
        {
            // ShowAddSheetButton and HideAddSheetButton keep isLastPage in step with the add-sheet
            // button shown by PSNoteManager.
            PSNoteManager.ShowAddSheetButton();
            isLastPage = true;
        }
        /// <summary>
        /// To Hide the Add Sheet button while not clicking last page button
        /// </summary>
        private void HideAddSheetButton()
        {
            PSNoteManager.HideAddSheetButton();
            isLastPage = false;
        }
        private void PSNoteManager_NextPageClick(object sender, EventArgs e)
        {
            StopAllPenTimers(true);
            ZoomOutSubMenu();
            ZoomOutAllSquareMenu();
            Point point = (sender as NoteManagerControl).TransformToAncestor(this).Transform(new System.Windows.Point(0, 0));
            Squaremenu square = RetrieveSquareMenu(((PenSoft.App)(System.Windows.Application.Current)).MOUSE_ID);
            // NavigateToNextPage runs only when the mouse square menu is found. Magnifier or
            // spotlight mode then gets its background set for the new page.
            if (square != null)
            {
                NavigateToNextPage();
                if (((square.squareMenuControl.Mode == SquareMenuMode.Magnifier) || (square.squareMenuControl.Mode == SquareMenuMode.SpotLightMode)))
                    SetMagnifierBackground();
            }
            // The background check, preview clearing and settings refresh run whether or not
            // navigation happened.
            CheckForBackGroundImage();
            drawingCanvas.ClearPagePreview();
            drawingCanvas_UpdateSettingsChanged();
        }
    }
}
