/*
 * Coordinates several Tokoroten display windows, each registered in
 * TokorotenMultipageController.tokorotenViews and sharing one note's sorted page list. Most
 * methods loop over that collection and treat this window differently from the others: this window
 * gets the navigation buttons, note manager, menu, gesture buttons and pan window, while the other
 * views are reduced to page numbers with their controls hidden. Navigation and undo/redo paths
 * open a page in this window, then refresh thumbnails and page indexes, and often call
 * HandleMultiSheetOpenInTokorotenMode so every display reloads. Image import picks a target sheet
 * for each file, places the image according to the import-mode setting, and then restores a
 * selection mode on the square menu.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;

using Microsoft.Win32;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using SquareMenu;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.ElnoVo.Note;
using System.Windows.Interactivity;
using System.Xml.Linq;
using System.Security.AccessControl;

namespace PenSoft
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        #region TOKOROTEN (2/17/2023)
        /// <summary>
        /// Reopens the page touched by an undo or redo. Only the first ID is used, and only when it
        /// is a PageId; any other ID does nothing. If the page is not current here and no Tokoroten
        /// view shows it, this window closes its pages and opens it. Otherwise the page's thumbnail
        /// is updated and this window's own current page is redrawn in place.
        /// </summary>
        private void OpenPageOnUndoRedo_Tokoroten(Collection<ID> id)
        {
            if (id.FirstOrDefault() is PageId pgId)
            {
                // IsPageOpen becomes true if any registered view shows the page, this window
                // included, because the loop does not skip this window.
                bool IsPageOpen = false;
                foreach (var window in TokorotenMultipageController.tokorotenViews.Values)
                {
                    if (window.currentPageId == id.FirstOrDefault())
                    {
                        IsPageOpen = true;
                    }
                }
                //If the current page is not open in the current window, close the page of current window and open the page with undo/redo pageid.
                if (currentPageId == null || !currentPageId.Equals(id.FirstOrDefault()) && !IsPageOpen)
                {
                    // Because && binds tighter than ||, this branch also runs whenever this window
                    // has no current page. After closing, the page is opened here only when
                    // isPageAlreadyOpened finds no display already showing it.
                    CloseallPages(true);
                    {
                        // isPageAlreadyOpened returns false outside Tokoroten mode, so in that
                        // mode the page is always opened here.
                        if (!isPageAlreadyOpened(pgId))
                        {
                            OpenPage(pgId);
                            currentPageId = pgId;
                        }
                    }

                    // Once the page has changed, the index, navigation buttons and canvas size are
                    // refreshed before all displays reload. The window is then activated if it was
                    // not active.
                    UpdatePageIndexDetails();
                    SheetNavControlBtnState();
                    ResetCanvasSize();
                    HandleMultiSheetOpenInTokorotenMode();    //Load all the pages in all the current tokoroten dispalys.
                    if (!IsActive)
                    {
                        Activate();
                    }
                }
                else
                {
                    // The thumbnail slot is the 1-based position in ascending order, so a page at
                    // index 2 updates thumbnail 3. IndexOf gives -1 for a page not in the list,
                    // and then no thumbnail is updated.
                    int CurrentPageindex = noteController.GetSortedPages(SortTypes.Ascending).IndexOf(id.FirstOrDefault() as PageId);
                    if (CurrentPageindex >= 0)
                    {
                        UpdateSheetThumbnails(id.FirstOrDefault() as PageId, CurrentPageindex + 1);
                    }

                    // This closes and reopens currentPageId, which is this window's own page and
                    // not necessarily the undo/redo page, so the visible sheet is redrawn with the
                    // change applied.
                    objectCanvas.ClosePage(true);
                    objectCanvas.OpenPage(currentPageId);
                    UpdatePageIndexDetails();
                    ResetCanvasSize();
                }
            }
        }

        //Check if the pageid is already opened in any other display. If so restrict the user from doing undo/redo operation.
        private bool isPageAlreadyOpened(PageId pageId)
        {
            // Outside Tokoroten mode no page counts as open elsewhere.
            if (App.AppMode.Tokoroten != ((App)App.Current).ApplicationMode)
                return false;
            // Every registered view is checked, this window included, using Equals on non-null
            // page IDs.
            foreach (var window in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (window.currentPageId != null && window.currentPageId.Equals(pageId))
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Tests the argument that is passed in, not the window field of the same name. The result
        /// is true exactly when it is non-null.
        /// </summary>
        internal bool IsCurrentPageValid(PageId currentPageId)
        {
            if (currentPageId != null)
                return true;
            return false;
        }

        /// <summary>
        /// Copies the note manager's Previous and Next enabled state, and the visibility of
        /// Previous, Next and Add, onto the sheet navigation control. This happens only when the
        /// window is active or the app is not pinned; otherwise the navigation control keeps its
        /// earlier state.
        /// </summary>
        internal void SheetNavControlBtnState()
        {
            if (IsActive || !App.IsPinned)
            {
                if (!PSNoteManager.BtnPrevious.IsEnabled)
                {
                    sheetNavigationControl.SetPreviousSheetButtonState(false);
                }
                else
                {
                    sheetNavigationControl.SetPreviousSheetButtonState(true);
                }
                if (!PSNoteManager.BtnNext.IsEnabled)
                {
                    sheetNavigationControl.SetNextSheetTokorotenButtonState(false);
                }
                else
                {
                    sheetNavigationControl.SetNextSheetTokorotenButtonState(true);
                }
                sheetNavigationControl.NextSheet_Button.Visibility = PSNoteManager.BtnNext.Visibility;
                sheetNavigationControl.AddSheet_Button.Visibility = PSNoteManager.BtnAdd.Visibility;
                //Show/Hide the navigation sheet button based on PrevButton.
                sheetNavigationControl.PreviousSheet_Button.Visibility = PSNoteManager.BtnPrevious.Visibility;
            }
        }

        internal void HideNotemanagerControls()
        {
            // Collapses the search, board list and restore parts of the note manager. Nothing in
            // this method makes them visible again.
            PSNoteManager.SearchPanel.Visibility = Visibility.Collapsed;
            PSNoteManager.txtSearch.Visibility = Visibility.Collapsed;
            PSNoteManager.BoardListGrid.Visibility = Visibility.Collapsed;
            PSNoteManager.RestoreButtonGrid.Visibility = Visibility.Collapsed;
        }

        internal void ShowFullScreenSheetList()
        {
            // Full-screen mode is entered only when the sheet list is open and also flagged as
            // full-screen.
            if (PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen && PSNoteManager.IsSheetListOpen)
                PSNoteManager.FullScreenMode();
        }

        internal void HideNavigationControls()
        {
            // This window is left untouched. Every other view is switched to the reduced layout
            // from ShowPageNumberOnTokorotenViews.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!item.Equals(this))
                {
                    item.ShowPageNumberOnTokorotenViews();
                }
            }
        }
        internal void ShowPageNumberOnTokorotenViews()
        {
            // The NoteManagerGrid stays visible while the Previous, Next and Add buttons are
            // collapsed, so a non-active display offers no sheet navigation.
            sheetNavigationControl.NoteManagerGrid.Visibility = Visibility.Visible;
            sheetNavigationControl.PreviousSheet_Button.Visibility = Visibility.Collapsed;
            sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
            sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
        }
        internal void ShowSingleRowSheetList()
        {
            // Each view whose sheet list is in single-row Tokoroten mode and not full-screen gets
            // its list width set, but only while the app is pinned and this window's
            // DummyPageCanvas is not visible. SingleRowMode is called on this window's thumbnails
            // control once for each matching view.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!item.PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen && item.PSNoteManager.PageThumbnailsControl.IssinglerowModeTokoroten && App.IsPinned && DummyPageCanvas.Visibility != Visibility.Visible)
                {
                    item.PSNoteManager.SetSheetListWidth(item);
                    PSNoteManager.PageThumbnailsControl.SingleRowMode();
                }
            }
        }

        internal void SetTokorotenWindowSize()
        {
           // Height and width come from the Tokoroten working area. The window's position is not
           // changed.
           System.Windows.Size tokorotenWindow = TokorotenUtilityClass.GetTokorotenWorkingArea();

            Height = tokorotenWindow.Height;
            Width = tokorotenWindow.Width;
        }
        internal void ShowHideNotemanager()
        {
            // Gives this window the active role and puts every other view into the passive role.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (this.Equals(item))
                {
                    item.SheetNavControlBtnState();
                    // The note manager and menu are shown when this window's square menu exists
                    // and is not zoomed in, or whenever the app is pinned. A window with no square
                    // menu that is unpinned skips this step.
                    if ((item.localSquareMenu != null && !item.localSquareMenu.squareMenuControl.isZoomIn) || App.IsPinned)
                    { // Note manage out of screen when closing square menu
                        item.PSNoteManager.ShowNoteManager();
                        item.ShowHideMenu(true);
                    }

                    // The menu style setting and the enum are compared as int values. The
                    // classic-menu navigation buttons appear only in the unpinned classic style.
                    if (!App.IsPinned && (int)App.DefaultSettings.PensoftAppSettings.MenuStyle == (int)MenuStyle.ClassicMenu)
                    {
                        ClassicMenuNavigationButton.Visibility = Visibility.Visible;
                        PSClassicMenuControl.BtnClassicMenuNavigation.Visibility = Visibility.Visible;
                    }
                   
                    if (!App.IsPinned && PSClassicMenuControl.IsFloating())
                    {
                        item.ShowHideMenu(true);
                    }

                    // Context menus are closed after the note manager may have been shown again.
                    item.PSNoteManager.HideAllContextMenus();
                }
                else
                {
                    // Each passive view unloads its sheet list if it is open, runs the
                    // HideNoteManager storyboard and hides its menu. FindResource throws when the
                    // key cannot be resolved, so that storyboard must be reachable from the view's
                    // note manager.
                    item.ShowPageNumberOnTokorotenViews();
                    if (item.PSNoteManager.IsSheetListOpen)
                        UnloadSheetList(item);

                    Storyboard storyboard = item.PSNoteManager.FindResource("HideNoteManager") as Storyboard;
                    storyboard.Begin();
                    item.ShowHideMenu(false);
                   
                }
            }
        }

        internal void ShowOrHideSheetexpansionElements()
        {
            // Only this window follows the global sheet-expansion gesture setting. Every other
            // view has those buttons disabled, so at most one display offers them.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                 if (this.Equals(item))
                     item.EnableDisableGestureSheetexpansionButtons(Globals.ISSheetExpansionGestureOn());
                 else
                     item.EnableDisableGestureSheetexpansionButtons(false);
            }
        }
        internal void ShowHideMenu(bool isShowMenu)
        {
            // Only the classic menu style changes anything here. Square and other styles fall
            // through to UpdateStickyNote, which runs for every style.
            MenuStyle menuStyle = App.DefaultSettings.PensoftAppSettings.getMenuStyle(true);
            switch (menuStyle)
            {
                case MenuStyle.ClassicMenu:
                    // A floating classic menu is either shown at the floating position saved in
                    // settings or collapsed.
                    if (PSClassicMenuControl.IsFloating())
                    {
                        if (isShowMenu)
                        {
                            PSClassicMenuControl.Visibility = Visibility.Visible;
                            Point p = MainTab.currentSettings.PensoftAppSettings.classicMenuFloatingPosition;
                            PSClassicMenuControl.moveClassicMenu(p.X, p.Y);
                        }
                        else 
                        {
                            PSClassicMenuControl.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (isShowMenu && !PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
                    {
                        if (PSClassicMenuControl.ClassicmenurootGrid.Visibility != Visibility.Visible)
                        {
                            PSClassicMenuControl.ShowClassicMenu(true);
                        }
                    }
                    else
                    {
                        PSClassicMenuControl.HideClassicMenu();
                        ClassicMenuNavigationButton.Visibility = Visibility.Collapsed;
                        PSClassicMenuControl.BtnClassicMenuNavigation.Visibility = Visibility.Collapsed;
                    }
                    break;
                case MenuStyle.SquareMenu:
                    break;
                default:
                    break;
            }
            //updateing the sticky note //tokoroten
            UpdateStickyNote();
        }
        internal void UnloadSheetList(MainWindow window)
        {
            // Works on the sheet list of the window that is passed in, which may be another view
            // rather than this one.
            window.PSNoteManager.PageThumbnailsControl.HideSheetListThumbnail(false);
        }

        internal void DisableSheetSizeChangeFeature()
        {
            // Turns off all three screen-size options in this window's settings panel. Their
            // checked state is left as it was.
            this.penSoftSettings.rdScreenSize.IsEnabled = false;
            this.penSoftSettings.rdScreenSizeFullHD.IsEnabled = false;
            this.penSoftSettings.rdScreenSizeHD.IsEnabled = false;

        }

        internal void DisableOverlayFeature()
        {
            // Disables both choices for the overlay board and for desktop screen capture.
            this.penSoftSettings.rdOverlayBoardOFF.IsEnabled = false;
            this.penSoftSettings.rdOverlayBoardON.IsEnabled = false;
            this.penSoftSettings.rdCaptureDesktopScreenOFF.IsEnabled = false;
            this.penSoftSettings.rdCaptureDesktopScreenON.IsEnabled = false;
        }

        internal void DisableWhiteBoardLastState()
        {
            // Besides disabling both choices, this forces full screen to checked and last state to
            // unchecked, so the panel shows full screen as the selected option.
            this.penSoftSettings.rdFullScreen.IsEnabled = false;
            this.penSoftSettings.rdLastState.IsEnabled = false;
            this.penSoftSettings.rdLastState.IsChecked = false;
            this.penSoftSettings.rdFullScreen.IsChecked = true;
        }
        internal void DisableMaxNumberOfWhiteBoardsFeature()
        {

            // Both choices for the maximum number of boards are disabled. Their checked state is
            // not changed.
            this.penSoftSettings.rdMaxNoofBoards1.IsEnabled = false;
            this.penSoftSettings.rdMaxNoofBoards4.IsEnabled = false;
        }
        internal void NavigateToNext()
        {
            // Example with sorted pages A, B, C, D: if NavigateToNextPage fails and the next view
            // shows D (index 3), this window opens C, the page just before it. If this window
            // already shows the last page, or the next view's page is first or missing (index 0 or
            // -1), OpenPage(null) is called. An empty page list makes Last() throw.
            Collection<PageId> pageIds = noteController.GetSortedPages(SortTypes.Ascending);
            if (!pageIds.Last().Equals(currentPageId))
            {
                if (!NavigateToNextPage())
                {
                    //If the displayed sheet is in last, navigate to next display sheet.
                    int displayNoByWindow = (TokorotenMultipageController.tokorotenViews.Values.ToList()).IndexOf(this);
                    if (displayNoByWindow >= 0)
                    {
                        int nextDisplayByWindow = displayNoByWindow + 1;
                        // With no view after this one, OpenPage(null) is called.
                        if (nextDisplayByWindow < TokorotenMultipageController.tokorotenViews.Values.Count)
                        {
                            var pageID = (TokorotenMultipageController.tokorotenViews.Values.ToList()[nextDisplayByWindow].currentPageId);             
                            int pageIndex = pageIds.IndexOf(pageID);
                            if (pageIds.Count > pageIndex - 1)
                            {
                                if(pageIndex >0)
                                {
                                    OpenPage(pageIds[pageIndex - 1]);        
                                    // The sticky note is reopened and the canvas resized only when
                                    // a real page was opened.
                                    OpenStickyNote();
                                    ResetCanvasSize();
                                }
                                else
                                {
                                    OpenPage(null);
                                }
                            }
                        }
                        else
                        {
                            //No next display sheets.
                            OpenPage(null);
                        }
                    }
                }
            }
            else
            {
                OpenPage(null);
            }
            // The thumbnail collection is refreshed on every path, including when nothing was
            // opened.
            UpdateSheetThumbnailCollection();
        }

        internal void AddSheet()
        {
            //For inidividual Windows. We are not able to user the sheetid during close(if note is saving anyframes) and open (immediately after saving anyframes) so prevent the multiple page add in the same display sheetList
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (this.Equals(item))
                {
                    HandleExternalAppCmdNavigateToNextPage(true);
                    HandleMultiSheetOpenInTokorotenMode();    //Load all the pages in all the current tokoroten dispalys.
                    SheetNavControlBtnState();
                }
                else
                {
                    item.CloseStickyNote();
                }
            }
            UpdateSheetThumbnailCollection();
        }       

        internal void NavigateToPrevious()
        {
            // Example with pages A, B, C, D: if NavigateToPreviousPage(false) fails and the
            // previous view shows B (index 1), this window opens C, the page just after it. The
            // first display (index 0) never goes back to another display. If the previous view's
            // page is last, nothing opens.
            if (!NavigateToPreviousPage(false))
            {
                //If the displyed sheet is in first, navigate to previous display sheet
                int displayNoByWindow = (TokorotenMultipageController.tokorotenViews.Values.ToList()).IndexOf(this);
                if (displayNoByWindow > 0)
                {
                    // This local variable holds the previous display's page and hides this
                    // window's field of the same name inside this block.
                    var currentPageId = (TokorotenMultipageController.tokorotenViews.Values.ToList()[displayNoByWindow - 1].currentPageId);
                    if(currentPageId != null)
                    {
                        Collection<PageId> pageIds = noteController.GetSortedPages(SortTypes.Ascending);
                        if (pageIds != null)
                        {
                            // If that page is not in the list, IndexOf gives -1, the check passes
                            // whenever the list is not empty, and pageIds[0] opens.
                            int pageIndex = pageIds.IndexOf(currentPageId);
                            if (pageIds.Count > pageIndex + 1)
                            {
                                OpenPage(pageIds[pageIndex + 1]);
                                OpenStickyNote();
                                ResetCanvasSize();
                            }
                        }
                    }
                }
            }
            UpdateSheetThumbnailCollection();
        }
        #endregion


        #region --Multiple Sheet Functionality for Tokoroten--
        //Insert new page and show in the current sheet.
        public void ImportImageFilesInTokorotenMode(List<String> imageFiles, List<String> deleteFileList, bool isFormCommandLine = false, bool isImportLast = false)
        {
            // Extensions are upper-cased before the lookup, so matching ignores case. Files with
            // other extensions are skipped by continue, which also skips their deletion, the
            // thumbnail update and GC.Collect.
            List<string> imageExtensionList = new List<string> { ".JPG", ".JPEG", ".BMP", ".GIF", ".PNG", ".TIF", ".TIFF" };

            // Only the first failure for a file shows a message. Later failures in the same import
            // are silent.
            bool isErrorOccurred = false;

            // isImageImported stays false while importing. It becomes true only when the
            // try/finally finishes without an exception escaping.
            isImageImported = false;
            int imageIndex = 0;

            //Show Progress bar.
            ProgressBarHandler progressBar = null;

            //Get current pointer location.
            Point DevicePoint = new Point();

            // Rotation of more than 5 files imported through command line is wrong.
            Collection<ObjectId> objIds = null;

            // The scale is read once before the loop and read again only if that value is
            // negative.
            double scale = objectCanvas.GetScale();

            // The progress bar is used only for two or more files. Its x position is the window's
            // Left multiplied by the DPI scaling factor.
            if (imageFiles.Count > 1)
            {
                // show progress only when images are more than 1
                progressBar = new ProgressBarHandler(imageFiles.Count, Left * Globals.GetCurrentScalingFactorForDPI().X, new Size(ActualWidth, ActualHeight));
            }
            // These keep the page and first object from the first file that produces them. Later
            // files do not overwrite them.
            PageId LastimportpageId = null;
            ObjectId lastObjectId = null;
            try
            {
                foreach (string image in imageFiles)
                {
                    imageIndex++;
                    // A missing file is skipped without a message and is not deleted, but the
                    // thumbnail update and GC.Collect below still run for it.
                    if (File.Exists(image))
                    {
                        try
                        {
                            if (!imageExtensionList.Contains(Path.GetExtension(image).ToUpperInvariant()))
                                continue;

                            // Update progress console
                            if (progressBar != null)
                            {
                                progressBar.UpdateProgressBarStatus(PenSoft.Properties.Resources.ResourceManager.GetString("IsLoading") + Path.GetFileName(image), imageIndex);
                            }

                            RemovedObjectsFromCanvas();

                            #region For importing last page in tokoroten

                            // An import-last run stops only when the page count exceeds
                            // MaxNumberOfSheets. A normal import stops as soon as the count
                            // reaches the limit. In this branch the progress bar is left for the
                            // finally block to close.
                            if (noteController.GetPageCount() > Constants.MaxNumberOfSheets & isImportLast)
                            {
                                Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.ImportMaximum, 
                                    Constants.MaxNumberOfSheets.ToString()), 
                                    MessageBoxButton.OK, MessageBoxImage.Hand, 
                                    ((App)App.Current).ActiveWindow);
                                break;
                            }
                            if (noteController.GetPageCount() >= Constants.MaxNumberOfSheets && !isImportLast)
                            {
                                if (progressBar != null)
                                {
                                    progressBar.Close();
                                }
                                Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.ImportMaximum, 
                                    Constants.MaxNumberOfSheets.ToString()), MessageBoxButton.OK,
                                    MessageBoxImage.Hand, ((App)App.Current).ActiveWindow);
                                // Stopping at the sheet limit also deletes every file in the
                                // image's folder, so the remaining queued imports are dropped;
                                // command-line imports are never deleted.
                                if (!isFormCommandLine)
                                {
                                    Globals.DeleteAllFiles(Path.GetDirectoryName(image));
                                }
                                break;
                            }
                            bool isLastPage = false;

                            #endregion

                            if (!isFormCommandLine)
                            {
                                // DevicePoint is (0,0) for the first image and the previous
                                // sheet's centre for later ones.
                                this.RetrieveSquareMenu(((App)App.Current).MOUSE_ID, DevicePoint);
                            }

                            string currentImportImageMode = string.Empty;
                            Size sheetSize;

                            try
                            {
                                // Multiple sheets in Tokoroten
                                Collection<PageId> emptyPageIds = CheckIsEmptyPage();
                                var tokorotenSortedsheets = noteController.GetSortedPages(SortTypes.Ascending);
                                if (isImportLast)
                                {
                                    currentPageId = tokorotenSortedsheets.Last();
                                    objectCanvas.ClosePage(true);
                                    objectCanvas.OpenPage(currentPageId);
                                }
                                else if (emptyPageIds.Count > 0)
                                {
                                    PageId emptypageId = emptyPageIds.Last();
                                    if (tokorotenSortedsheets.IndexOf(emptypageId) == tokorotenSortedsheets.Count - 1)
                                    {
                                        InsertPage(tokorotenSortedsheets.Count, true);
                                        isLastPage = true;
                                    }
                                    else
                                    {
                                        objectCanvas.ClosePage(true);
                                        objectCanvas.OpenPage(tokorotenSortedsheets[tokorotenSortedsheets.IndexOf(emptypageId) + 1]);
                                        currentPageId = tokorotenSortedsheets[tokorotenSortedsheets.IndexOf(emptypageId) + 1];
                                    }
                                }
                                else
                                {
                                    objectCanvas.ClosePage(true);
                                    objectCanvas.OpenPage(tokorotenSortedsheets[0]);
                                    currentPageId = tokorotenSortedsheets[0];
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure while choosing the sheet is shown, but the import
                                // continues on whatever page is current.
                                Globals.ShowPensoftMessage(ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)App.Current).ActiveWindow);
                            }

                            if (!isLastPage)
                            {
                                // The canvas is resized unless a new page was just appended by
                                // InsertPage.
                                ResetCanvasSize();
                            }

                            // Workaround for memory problems
                            if (0 > scale)
                            {
                                scale = objectCanvas.GetScale();
                            }

                            #region Import Image
                            // Import Image File
                            currentImportImageMode = App.DefaultSettings.PensoftAppSettings.SheetSettings.ImportImages;
                            // The centre of the current sheet is passed by ref to the import
                            // methods and is later reused to place the square menu.
                            DevicePoint = GetCurrentSheetCenterPoint();
                            sheetSize = noteController.GetPageData(currentPageId).PageSize;
                            try
                            {
                                // The mode is compared without regard to case against three names.
                                // Any other value imports nothing for this file, though the file
                                // is still deleted when the import is not from the command line.
                                if (string.Compare(currentImportImageMode, "Background", true) == 0)
                                {
                                    ImportImagesasSheetBackground(ref objIds,image, ref sheetSize);
                                }
                                else if (string.Compare(currentImportImageMode, "WithNoMargin", true) == 0)
                                {
                                    ImportImagesWithoutMargin(ref DevicePoint, ref objIds, scale, image, ref sheetSize);
                                }
                                else if (string.Compare(currentImportImageMode, "WithMargin", true) == 0)
                                {
                                    ImportImagesWithMargin(ref DevicePoint, ref objIds, scale, image,ref sheetSize);
                                }
                            }
                            catch (Exception e)
                            {
                                // Placement failures are only logged, with no message, and the
                                // loop moves on to the next file.
                                Globals.Log(e);
                            }

                            if (LastimportpageId == null)
                                LastimportpageId = currentPageId;
                            if (lastObjectId == null && objIds != null && 0 < objIds.Count)
                                lastObjectId = objIds.ElementAt(0);
                            
                            // While the window is not yet loaded and the mode is not Background,
                            // the imported objects are selected. The primary mode is set to
                            // rectangle or lasso select from SelectType, and to all square menus
                            // when BigPad2Pen is on.
                            if (!this.IsLoaded && string.Compare(currentImportImageMode, "Background", true) != 0)
                            {
                                if (objIds != null && 0 < objIds.Count)
                                {
                                    hitObjects = objectCanvas.GetOperationObject(objIds);
                                }
                                SquareMenu.SquareMenuMode nmode = (App.DefaultSettings.PensoftAppSettings.SelectType == SelectMode.RectSelect ? SquareMenu.SquareMenuMode.RectSelect : SquareMenu.SquareMenuMode.LassoSelect);

                                primarySquareMenuMode = nmode;
                                if (IsBigPad2PenOn) { SetAllSquaremenuMode(nmode, null, true); }
                            }
                            #endregion Import Image
                        }
                        catch (Exception ex)
                        {
                            if (!isErrorOccurred)
                            {
                                Globals.ShowPensoftMessage(ex.Message, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)App.Current).ActiveWindow);
                                isErrorOccurred = true;
                            }
                        }

                        if (!isFormCommandLine)
                        {
                            // Since it is imported via workstyle, no need to delete the file.
                            // Since image not deleted, it can be re-used. If not delete automatically during shutdown
                            Globals.DeleteFile(image);
                        }

                        // The import notifier is collapsed after each existing file, whether or
                        // not it imported.
                        ImportImageNotifier.Visibility = Visibility.Collapsed;
                    }

                    // The thumbnail at the canvas's current page index is regenerated at
                    // pageThumbnailSize after each file that passes the extension check.
                    PSNoteManager.UpdateThumbnail(
                        noteController.GetPageThumbnail(currentPageId, pageThumbnailSize),
                        objectCanvas.GetPageIndex());

                    // A full garbage collection is forced after each file.
                    GC.Collect(); // will collect all generations
                }

                if (LastimportpageId != null)
                {
                    // After the loop, the page that received the first import is reopened here, or
                    // the current page if none did, and then all displays reload.
                    this.currentPageId = LastimportpageId;
                }
                OpenPage(currentPageId);
                HandleMultiSheetOpenInTokorotenMode();    //Load all the pages in all the current tokoroten dispalys.
                // Every path in deleteFileList is deleted after import, whatever the source of the
                // import.
                if (deleteFileList != null && deleteFileList.Count > 0)
                {
                    foreach (var file in deleteFileList)
                    {
                        Globals.DeleteFile(file);
                    }
                }
                // When not from the command line and objIds exists, the first imported object is
                // selected. With no object recorded, GetOperationObject(null) is used instead.
                if (!isFormCommandLine && objIds != null)
                {
                    if (lastObjectId != null)
                    {
                        Collection<ObjectId> lastObjectIds = new Collection<ObjectId> { lastObjectId };
                        
                        hitObjects = objectCanvas.GetOperationObject(lastObjectIds);
                        
                    }
                    else
                    {
                        hitObjects = objectCanvas.GetOperationObject(null);
                    }
                    Squaremenu maxSquareMenu = null;
                    SquareMenu.SquareMenuMode nmode = (App.DefaultSettings.PensoftAppSettings.SelectType == SelectMode.RectSelect ? SquareMenu.SquareMenuMode.RectSelect : SquareMenu.SquareMenuMode.LassoSelect);
                    if (!isFormCommandLine)
                    {
                        maxSquareMenu = RetrieveSquareMenu(((App)App.Current).MOUSE_ID, DevicePoint);
                         // The magnifier is hidden so it does not stay over the newly imported
                         // selection.
                         if (MagnifierPanel.Visibility == Visibility.Visible)
                             SetMagnifierVisibility(false);
                        if (string.Compare(App.DefaultSettings.PensoftAppSettings.SheetSettings.ImportImages, "Background", true) != 0)
                        {
                            // The chained assignment sets both the window's primarySquareMenuMode
                            // and the menu's PrimaryMode to the same select mode.
                            primarySquareMenuMode = maxSquareMenu.squareMenuControl.PrimaryMode = nmode;
                            maxSquareMenu.squareMenuControl.SetSquareMenuCurrentMode(nmode);
                            // The Select submenu is rebuilt for the menu's device, and the
                            // indicator icon updated, only in square menu style and when
                            // defaultIndicator exists.
                            if (defaultIndicator != null && App.DefaultSettings.PensoftAppSettings.getMenuStyle(true) == MenuStyle.SquareMenu)
                            {
                                maxSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select] = CreateSelectionControl(maxSquareMenu.squareMenuControl.DeviceId);
                                defaultIndicator.ChangeIndicatorImage(maxSquareMenu.subMenuControlList[Squaremenu.SubSquareMenu.Select].IconImage);
                            }
                            if (IsBigPad2PenOn) { SetSelectionCtrlModeAfterImortorInsertImage(); }
                            this.SetCursor(null, maxSquareMenu);
                        }

                        // The transform of the selected object starts only in the app's active
                        // window.
                        if (this == ((App)App.Current).ActiveWindow)
                            TransformSelectedObject(null, maxSquareMenu.squareMenuControl.DeviceId);
                    }
                    else
                    {
                        primarySquareMenuMode = nmode;
                    }
                }

                // The sheet list thumbnails and page index are refreshed once, after all files.
                RefreshSheetListThumbnailData();
                UpdatePageIndexDetails();
            }
            finally
            {
                // The progress bar is closed even when an exception escapes the import.
                if (progressBar != null)
                {
                    progressBar.Close();
                }
            }

            isImageImported = true;

        }

        internal void ClassicMenuNavigation()
        {
            // Every other view toggles its classic-menu navigation button, hides its classic menu,
            // collapses both navigation buttons and runs its HideNoteManager storyboard. This
            // window is left unchanged.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!item.Equals(this))
                {
                    item.ClassicMenuNavigationButton.NavigateClassicMenu();// needs to classicmenutoggle when hcange another window classic mode navigation close button
                    item.PSClassicMenuControl.HideClassicMenu();
                    item.ClassicMenuNavigationButton.Visibility = Visibility.Collapsed;
                    item.PSClassicMenuControl.BtnClassicMenuNavigation.Visibility = Visibility.Collapsed;
                    Storyboard storyboard = item.PSNoteManager.FindResource("HideNoteManager") as Storyboard;
                    storyboard.Begin();

                }
            }
        }
        internal void SwitchFloatingMenu()
        {
            // ActionSwitchingBtn is called on every other view's classic menu control. This
            // window's own control is not touched.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (!item.Equals(this))
                {
                    item.PSClassicMenuControl.ActionSwitchingBtn();
                }
            }
        }
        internal void HideFullScreenSheetListInOtherWindows()
        {
            // Views that are not loaded yet are skipped. Each other loaded view puts its note
            // manager in hidden mode, then disengages the stylus if its square menu is in
            // RectSelect and engages it in any other mode.
            foreach (var item in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (item.IsLoaded && !item.Equals(this))
                {
                    item.PSNoteManager.HiddenMode();
                    if (item.localSquareMenu != null)
                    {
                        if (SquareMenu.SquareMenuMode.RectSelect == item.localSquareMenu.squareMenuControl.Mode)
                        {
                             item.DisEngaugeStylus();
                        }
                        else
                        {
                            item.EngaugeStylus();
                        }
                    }
                }
            }
        }
        internal void ShowPanWindowInActiveWindow()
        {
            // Each other view's own pan window control is removed from its UICanvas, so only this
            // window shows one.
            foreach (var window in TokorotenMultipageController.tokorotenViews.Values)
            {
                if (window != this && window.UICanvas.Children.Contains(window.panWindowCtrl))
                {
                    window.UICanvas.Children.Remove(window.panWindowCtrl);
                }
            }
            // The saved position is applied only when the control is added, so a pan window
            // already shown here stays where it is.
            if(!UICanvas.Children.Contains(panWindowCtrl))
            {
                Point p = MainTab.currentSettings.PensoftAppSettings.PanWindowCtrlPosition;
                panWindowCtrl.SetPanWindowPostion(p.X, p.Y);
                UICanvas.Children.Add(panWindowCtrl);
            }
        }
        #endregion
    }
}
