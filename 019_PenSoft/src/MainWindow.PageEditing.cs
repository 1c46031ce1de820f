/*
 * Implements the page-level editing of the main window's note: pasting, duplicating, clearing,
 * inserting and deleting pages, keeping the page thumbnail list numbered after each change,
 * launching the external mail program, and exporting pages to PDF. The page operations share one
 * sequence. Pages are changed through noteController, and sticky notes and bookmarks are changed
 * through their own controllers. The canvas then closes its page and opens the new currentPageId,
 * the canvas is resized, and RefreshSheetListThumbnailData re-tags the thumbnail list. Operations
 * on several pages show an indeterminate progress bar, which a finally block closes. Page count is
 * capped at Constants.MaxNumberOfSheets, and SHPenException error codes are turned into message
 * boxes.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Windows.Controls;
using System.Xml.Linq;
using SquareMenu;
using LibDCOSetting;
using LicenseRegistration;
using Sharp.CustomDialog;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using CustomizeSettingsTool;
using System.Windows.Controls.Primitives;
using System.Management;
using System.Windows.Ink;
using System.Net.NetworkInformation;
using PenSoft.StickyNotes;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;
using System.Security.Cryptography.X509Certificates;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Reloaded from the note controller's ascending page order after an out-of-memory failure
        /// in paste or duplicate.
        /// </summary>
        protected Collection<PageId> pages;

        /// <summary>
        /// this result is used when file is saved using save button rather than save as button which allows to select new path.
        /// </summary>
        public MyDialogResult savedCustomFileDialogResult;



        /// <summary>
        /// Used when pages are deleted, so that bookmarks on deleted pages are removed along with
        /// them.
        /// </summary>
        BookMarkController bookMarkController;

        /// <summary>
        /// Decides which copied pages may be pasted, is passed to every new thumbnail, and selects
        /// the transparent-board save routine when exporting.
        /// </summary>
        bool isTransparent = false;



        /// <summary>
        /// Holds the pages of the note. Every add, paste, duplicate and delete here goes through
        /// it, and WaitRequest is called after batches before results are relied on.
        /// </summary>
        public SHPenNoteController noteController;

        #region Delegates
        #endregion

        #region Private Variables



        #endregion
        #region Methods
        #region Form Event Methods



        /// <summary>
        /// Pastes the copied pages so they follow page pid: the paste target is pid + 1, so for pid
        /// 3 the pasted pages start at index 4.
        /// </summary>
        private void PasteSelectedPages(int pid)
        {
            // The delegate is assigned before the try, but it is invoked inside the try, so an
            // SHPenException raised by validation reaches the catch below.
            ValidationBeforePaste = new ValidationBeforePasteDelegate(ValidateBeforePasteOperation);
            ProgressBarHandler prgBarHdlr = null;
            // A progress bar is created only when something has been copied; with nothing copied,
            // prgBarHdlr stays null and every Close call is skipped.
            if (Globals.CopiedPageData != null)
            {
                if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode || App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                {
                    // In Normal and Tokoroten modes the bar is placed at the window's Left scaled
                    // by the DPI factor (Left 100 at a factor of 1.5 gives 150) and sized to the
                    // window.
                    prgBarHdlr = new ProgressBarHandler(0, Left * Globals.GetCurrentScalingFactorForDPI().X, new Size(ActualWidth, ActualHeight));
                }
                else
                {
                    // In other modes the bar is placed from the thumbnail panel's left margin and
                    // sized to the wide-board constants.
                    prgBarHdlr = new ProgressBarHandler(0, PSNoteManager.Margin.Left, new Point(App.WIDEBOARDWIDTH, App.WIDEBOARDHEIGHT));
                }
                prgBarHdlr.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
            }
            try
            {
                this.ValidationBeforePaste();

                Collection<PageId> pageIds = new Collection<PageId>();
                int targetIndex = pid + 1;

                // Pasting is allowed only while the note is below the sheet cap. At the cap, the
                // bar is closed before the message is shown, and the method returns.
                if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
                {
                    if (Globals.CopiedPageData != null)
                    {
                        // A copied White page is pasted only when not transparent, and a
                        // Transparent page only when transparent. On a mismatch pageIds stays
                        // empty, so no thumbnails are added, but WaitRequest and the sticky-note
                        // check still run.
                        switch (Globals.CopiedPageData.Background.BackgroundType)
                        {
                            case BackgroundTypes.White:
                                if (!isTransparent)
                                {
                                    pageIds = noteController.PastePage(targetIndex);
                                }
                                break;
                            case BackgroundTypes.Transparent:
                                if (isTransparent)
                                {
                                    pageIds = noteController.PastePage(targetIndex);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    if (prgBarHdlr != null) prgBarHdlr.Close();
                    Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                    return;
                }

                if (pageIds.Count > 0)
                {
                    // Thumbnail positions start at pid. With pid 2 and three pasted pages, pageNum
                    // runs 1 to 3, which gives positions 2, 3 and 4.
                    int thumbnailIndex = pid;

                    int pageNum = 1;
                    foreach (PageId pageId in pageIds)
                    {
                        // The k-th pasted page takes its sticky notes from the k-th entry of
                        // selectedThumbnailIds, so that list must hold at least one id per pasted
                        // page, in the same order.
                        var selectedThumbnailId = selectedThumbnailIds[pageNum - 1];
                        var thumbnailNumber = thumbnailIndex + pageNum - 1;

                        PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(pageId, pageThumbnailSize), thumbnailNumber, (noteController.GetPageData(pageId).PageIndex).ToString(), isTransparent);
                        pageNum++;
                        // After the loop, currentPageId is the last pasted page, and that page is
                        // opened on the canvas below.
                        currentPageId = pageId;
                        // Copying sticky notes of the selected page to newly created page.
                        stickyNoteController.DuplicateStickyNotes(selectedThumbnailId, currentPageId);
                    }
                    // The old page is closed before the sticky notes and the new page are opened.
                    // The thumbnail matching the canvas page index is then selected, and the list
                    // is re-tagged.
                    objectCanvas.ClosePage(true);
                    this.OpenStickyNote();
                    objectCanvas.OpenPage(currentPageId);
                    this.ResetCanvasSize();
                    PSNoteManager.SetSelection(objectCanvas.GetPageIndex());
                    RefreshSheetListThumbnailData();
                }
                // The wait lets the paste finish before the sticky-note limit recorded by
                // DuplicateStickyNotes is checked. Either error code is rethrown so that the catch
                // shows the matching message.
                noteController.WaitRequest();
                if (SHPenException.Errors.PageCountOver == stickyNoteController.IsStickyNoteMaxCountExceeded || SHPenException.Errors.StickyNoteCountOver == stickyNoteController.IsStickyNoteMaxCountExceeded)
                {
                    // throwing exception to revert back the changes.
                    throw new SHPenException(stickyNoteController.IsStickyNoteMaxCountExceeded, new Exception("page count over"));
                }
            }
            catch (SHPenException ex)
            {
                // The bar is closed and set to null here, so the finally block does not close it a
                // second time.
                if (prgBarHdlr != null) prgBarHdlr.Close();
                prgBarHdlr = null;
                switch (ex.ErrorCode)
                {
                    case SHPenException.Errors.OutOfMemory:
                        Globals.ShowPensoftMessage(Properties.Resources.OutOfMemoryException, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                        // After running out of memory, the cached page list is reloaded, because
                        // the paste may have added only some of the pages.
                        pages = noteController.GetSortedPages(SortTypes.Ascending);
                        break;
                    case SHPenException.Errors.PageCountOver:
                        Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                        break;
                    case SHPenException.Errors.StickyNoteCountOver:
                        // The message is filled in with the per-sheet sticky-note maximum from the
                        // current settings.
                        Globals.ShowPensoftMessage(string.Format(Properties.Resources.MaxStickyNoteLimitReached, MainTab.currentSettings.PensoftAppSettings.MaximumStickyNotesPerSheet), MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                        break;
                }
                return;
            }
            finally
            {
                // Resetting the flag to None means the next paste does not see an error left over
                // from this one.
                if (prgBarHdlr != null) prgBarHdlr.Close();
                stickyNoteController.IsStickyNoteMaxCountExceeded = SHPenException.Errors.None;
            }
        }

        /// <summary>
        /// Inserts copies of the pages in ids after the last page in ids. If the last id is page 5,
        /// copies go to 6, 7 and so on, in the order of ids. ids must not be empty, because Last()
        /// is called on it.
        /// </summary>
        private void DuplicateSeletedPages(Collection<PageId> ids)
        {
            ProgressBarHandler prgBarHdlr = null;
            // This priority is used only to close the progress bar in finally: Normal when
            // IsMichigan2STB is set, otherwise Background.
            DispatcherPriority dispatcherPriority = PenSoft.PensoftWindow.IsMichigan2STB ? DispatcherPriority.Normal : DispatcherPriority.Background;
            // Nothing is duplicated if the note is already exactly at the cap.
            if (noteController.GetPageCount() == Constants.MaxNumberOfSheets)
            {
                Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                return;
            }
            // A progress bar is shown only when more than one page is duplicated.
            if (ids.Count() > 1)
            {
                if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode || App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                {
                    prgBarHdlr = new ProgressBarHandler(0, Left * Globals.GetCurrentScalingFactorForDPI().X, new Size(ActualWidth, ActualHeight));
                }
                else
                {
                    prgBarHdlr = new ProgressBarHandler(0, PSNoteManager.Margin.Left, new Point(App.WIDEBOARDWIDTH, App.WIDEBOARDHEIGHT));
                }
                prgBarHdlr.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
            }
            bool isMaxPageLimitExceeds = false;
            try
            {
                int targetIndex = noteController.GetPageData(ids.Last()).PageIndex;
                int pageNum = 1;
                foreach (var id in ids)
                {
                    // Duplication stops before a page whose sticky notes would push the total past
                    // MaximumStickyNotesPerSheet. With a total of 18, a page holding 3 and a limit
                    // of 20, 21 > 20 stops the loop. Copies already made are kept.
                    if ((stickyNoteController.GetTotalStickynoteCount() + stickyNoteController.GetStickynotesCount(id)) > MainTab.currentSettings.PensoftAppSettings.MaximumStickyNotesPerSheet)
                    {
                        stickyNoteController.isStickyNoteMaxLimitExceeds = true;
                        break;
                    }
                    // The cap is checked again on every pass because each copy raises the page
                    // count. Reaching the cap stops the loop, and the message is shown in finally.
                    if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
                    {
                        // The thumbnail position lags the insert index by one: with targetIndex 5,
                        // the first copy goes to index 6 and its thumbnail to position 5.
                        var thumbnailNumber = targetIndex + pageNum - 1;
                        var pageId = noteController.DuplicatePage(id, targetIndex + pageNum);
                        stickyNoteController.DuplicateStickyNotes(id, pageId);

                        // The thumbnail image and label are taken from the source page id rather
                        // than from the copy. The refresh after the loop then re-tags the list.
                        PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(id, pageThumbnailSize), thumbnailNumber, (noteController.GetPageData(id).PageIndex).ToString(), isTransparent);
                        pageNum++;
                    }
                    else
                    {
                        RefreshSheetListThumbnailData();
                        isMaxPageLimitExceeds = true;
                        break;
                    }
                }
                RefreshSheetListThumbnailData();
            }
            catch (SHPenException ex)
            {
                // Only out-of-memory shows a message here. Any other SHPenException code returns
                // without one, and finally still runs.
                if (ex.ErrorCode == SHPenException.Errors.OutOfMemory)
                {
                    Globals.ShowPensoftMessage(Properties.Resources.OutOfMemoryException, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                    pages = noteController.GetSortedPages(SortTypes.Ascending);
                }
                return;
            }
            finally
            {
                // The wait comes before the bar closes, so the bar stays up until the controller
                // has finished. The page-cap message takes precedence over the sticky-note
                // message, and the sticky flag is cleared only after its message is shown.
                noteController.WaitRequest();
                Dispatcher.Invoke(new Action(() =>
                {
                    if (prgBarHdlr != null) prgBarHdlr.Close();
                }), dispatcherPriority, null);
                if (isMaxPageLimitExceeds)
                {
                    Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                }
                else if (stickyNoteController.isStickyNoteMaxLimitExceeds)
                {
                    Globals.ShowPensoftMessage(string.Format(Properties.Resources.MaxStickyNoteLimitReached, MainTab.currentSettings.PensoftAppSettings.MaximumStickyNotesPerSheet), MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                    stickyNoteController.isStickyNoteMaxLimitExceeds = false;
                }
            }
        }

        /// <summary>
        /// Updates the thumbnail page numbers to map it with actual page number.
        /// </summary>
        public void RefreshSheetListThumbnailData()
        {
            // Page numbers are updated first. Then, for each page in ascending order, the
            // thumbnail whose PageNumber equals that position (1, 2, 3 and so on) is found. Every
            // ThumbnailData must have a numeric PageNumber, since it is parsed with int.Parse.
            this.PSNoteManager.UpdatePageNumbers();
            var index = 1;
            var sortedPageIds = noteController.GetSortedPages(SortTypes.Ascending);
            if (sortedPageIds != null)
            {
                foreach (var pid in sortedPageIds)
                {
                    var itemToDelete = PSNoteManager.PageThumbnailsControl.ThumbnailListData.OfType<ThumbnailData>().Where(X => int.Parse(X.PageNumber) == index).FirstOrDefault();
                    if (itemToDelete != null)
                    {
                        itemToDelete.PageNumber = index.ToString();
                        // The list alternates thumbnails and separator buttons. The entry right
                        // after a thumbnail is treated as its separator, so thumbnail "3" at list
                        // position 4 tags the separator at position 5 with "3".
                        var thumbnailPosition = PSNoteManager.PageThumbnailsControl.ThumbnailListData.IndexOf(itemToDelete);
                        (PSNoteManager.PageThumbnailsControl.ThumbnailListData[thumbnailPosition + 1] as SheetSeperatorButtonData).Tag = index.ToString();
                    }
                    index++;
                }
            }
            // Runs after the loop, so the page index details reflect the re-tagged list.
            this.UpdatePageIndexDetails();
        }
        #region SendEmail

        private void SendEmail(string attachmentPath, IntPtr handleParent, bool bWaitForExit = false, int monitorIndex = -1)
        {
            try
            {
                // Nothing is launched if a process named SharpMail is already running.
                if (Process.GetProcessesByName("SharpMail").Length == 0)
                {
                    // The current directory of the whole process is switched to the entry
                    // assembly's folder, and SharpMail.exe is looked for there. If the location
                    // cannot be resolved, the method returns.
                    Assembly thisAssembly = Assembly.GetEntryAssembly();
                    if (null != thisAssembly && Path.GetDirectoryName(thisAssembly.Location) != null)
                        Environment.CurrentDirectory = Path.GetDirectoryName(thisAssembly.Location);
                    else
                        return;

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    string cFile = Path.Combine(Environment.CurrentDirectory, "SharpMail.exe");
                    string names = Globals.GetTemporaryFolder() + "mail.csv";
                    double parentScale = Globals.GetCurrentScalingFactor().X;
                    // The child program's scale comes from the MenuSize4K setting, truncated to an
                    // integer.
                    int childScale = (int)App.DefaultSettings.PensoftAppSettings.MenuSize4K;
                    if (System.IO.File.Exists(cFile))
                    {
                        startInfo.FileName = cFile;
                        // A monitorIndex of -1 omits -xpos. Otherwise the index is passed first,
                        // and the parent handle moves to the third argument.
                        if (monitorIndex == -1)
                        {
                            // The parent window handle is passed in hexadecimal (0x1A2B becomes
                            // "1A2B"). The other arguments are the mail.csv file in the temporary
                            // folder, the attachment, the Addr.dat and smtp.dat files in the app
                            // data folder, the on-screen keyboard flag and the timeout.
                            startInfo.Arguments = String.Format("-create -parent {0} -scale {1} \"{2}\" -attpath \"{3}\" -apath \"{4}\" -spath \"{5}\" -keyboard \"{6}\" -Timeout \"{7}\"",
                                handleParent.ToString("X"), childScale, names, attachmentPath,
                                Path.Combine(Globals.GetAppDataFolder(), "Addr.dat"), Path.Combine(Globals.GetAppDataFolder(), "smtp.dat"), App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard, App.DefaultSettings.PensoftAppSettings.GoogleTimeOutValue);
                        }
                        else
                        {
                            startInfo.Arguments = String.Format("-create -xpos {0} -scale {1} -parent {2} \"{3}\" -attpath \"{4}\" -apath \"{5}\" -spath \"{6}\" -keyboard \"{7}\" -Timeout \"{8}\"", monitorIndex, childScale, handleParent.ToString("X"), names, attachmentPath,
                                Path.Combine(Globals.GetAppDataFolder(), "Addr.dat"), Path.Combine(Globals.GetAppDataFolder(), "smtp.dat"), App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard, App.DefaultSettings.PensoftAppSettings.GoogleTimeOutValue);
                        }
                        Process sendMailProcess = Process.Start(startInfo);
                        // Exited fires only when EnableRaisingEvents is true. It is hooked up so
                        // that the licence state is rechecked and the window re-enabled once the
                        // mail program closes.
                        sendMailProcess.EnableRaisingEvents = true;
                        sendMailProcess.Exited += SendMailProcess_Exited;
                        // When bWaitForExit is set, the calling thread blocks until the mail
                        // program exits.
                        if (bWaitForExit && sendMailProcess != null)
                        {
                            sendMailProcess.WaitForExit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void SendMailProcess_Exited(object sender, EventArgs e)
        {
            // Process.Exited is raised off the UI thread, so the work is marshalled through the
            // Dispatcher.
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The licence controller is recreated after the mail program closes, using the
                // MenuSize4K scale on 4K screens and 1.0 otherwise. The licence module is
                // restarted only when the licence type differs from the type held before.
                LicenseContoller.EnumLicenseType previousLicenseType = ((App)Application.Current).licenseContoller.GetLicenseType();
                ((App)Application.Current).licenseContoller = LicenseContoller.GetInstance(true,
                    Globals.Is4KResolution() ? (int)App.DefaultSettings.PensoftAppSettings.MenuSize4K : 1.0, App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard);
                if (!previousLicenseType.Equals(((App)Application.Current).licenseContoller.GetLicenseType()))
                {
                    MainTab.RestartLicenseModule(this);
                }
            }));
            // Runs after the licence check, so the window is enabled only after any licence module
            // restart.
            this.Dispatcher.Invoke(new Action(() => IsEnabled = true));
        }

        #endregion

        private void ClearSelectedPages(Collection<PageId> ids)
        {
            // Each non-empty page is opened on the canvas before RemoveAllObject, which acts on
            // the open page. After the loop, currentPageId is the last page that was cleared.
            foreach (PageId pid in ids)
            {
                // considering the blank page, no need to clear the page.
                if (!noteController.IsEmptyPage(pid))
                {
                    currentPageId = pid;
                    objectCanvas.ClosePage(true);
                    objectCanvas.OpenPage(currentPageId);
                    this.ResetCanvasSize();
                    objectCanvas.RemoveAllObject();
                    App.UsageLog.TrackGeneric("\"Sheet clear\" is executed");
                    // The thumbnail is refreshed at the canvas's page index, so the list shows the
                    // cleared page.
                    PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
                }
            }
        }

        /// <summary>
        /// Adds a blank page right after page pid (pid 3 gives index 4) and switches the canvas to
        /// it. The sheet cap is checked first.
        /// </summary>
        private void InsertPage(int pid, bool isToRemoveSelectedObjects = true)
        {
            if (isToRemoveSelectedObjects)
            {
                RemovedObjectsFromCanvas();
            }

            int targetIndex = pid + 1;
            // Pen input is stopped through the strokes or the timers, depending on IsBigPad2PenOn,
            // before the page changes.
            if (IsBigPad2PenOn)
            {
                StopAllPenStrokes(true);
            }
            else
            {
                StopAllPenTimers(true);
            }

            //keep copy of last page before we insert a new page..
            if (IsCurrentPageValid(currentPageId))
            {
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), objectCanvas.GetPageIndex());
            }

            if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
            {
                PageId pageId;
                BackgroundSetting bs = null;
                // White pages use the working area and the default background colour. Transparent
                // pages use the full monitor size and a transparent background.
                Size pageSize = GetWorkingArea();
                switch (IsTransparent)
                {
                    case true:
                        pageSize = Globals.GetCurrentMonitorTotalSize(this);
                        bs = new BackgroundSettingTransparent();
                        break;
                    case false:
                        var backcolor = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                        var showGridLines = App.DefaultSettings.PensoftAppSettings.ShowGridLines;
                        bs = new BackgroundSettingWhite(backcolor);
                        break;
                    default:
                        break;
                }

                // The page is timestamped with the current UTC ticks.
                var pageData = new PageData(1, pageSize, bs, DateTime.UtcNow.Ticks);

                //set image if any.
                SetBackgroundToNewPage(pageData);

                // The page is added at pid + 1. The background is captured and the sticky note
                // closed before the old page closes and the new one opens.
                pageId = noteController.AddPage(pageData, targetIndex);
                CaptureBackgroundForTransparent();
                CloseStickyNote();
                objectCanvas.ClosePage(true);
                currentPageId = pageId;
                objectCanvas.OpenPage(currentPageId);
                // The thumbnail goes to list position pid with label pid, and the refresh below
                // re-tags the separators.
                PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), pid, pid.ToString(), isTransparent);
                this.ResetCanvasSize();
                RefreshSheetListThumbnailData();
            }
            else
            {
                Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
            }
        }

        private void DeletePage(Collection<PageId> ids)
        {
            ProgressBarHandler prgBarHdlr = null;
            // The canvas page index is read before anything is deleted, so it still refers to the
            // page that was open.
            int targetIndex = objectCanvas.GetPageIndex();
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode || App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
            {
                // A progress bar is shown only for more than one page. Its placement depends on
                // the mode, as in paste.
                if (ids.Count() > 1)
                {
                    prgBarHdlr = new ProgressBarHandler(0, Left * Globals.GetCurrentScalingFactorForDPI().X, new Size(ActualWidth, ActualHeight));
                    prgBarHdlr.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
                }
            }
            else
            {
                if (ids.Count() > 1)
                {
                    prgBarHdlr = new ProgressBarHandler(0, PSNoteManager.Margin.Left, new Point(App.WIDEBOARDWIDTH, App.WIDEBOARDHEIGHT));
                    prgBarHdlr.ShowIndeterminateProgressBar(Properties.Resources.PleaseWait);
                }
            }
            try
            {
                CloseStickyNote();
                // delete all the pages including current page.
                if (ids.Count == noteController.GetPageCount())
                {
                    foreach (PageId pageId in ids)
                    {
                        stickyNoteController.DeleteStickyNotesOnPage(pageId);
                        bookMarkController.DeleteBookMark(pageId);
                    }
                    // All pages are deleted in one call and the thumbnail list is emptied. A fresh
                    // page is then added, so the note is not left without pages.
                    noteController.DeletePage(noteController.GetSortedPages(SortTypes.Ascending));
                    PSNoteManager.PageThumbnailsControl.ThumbnailListData.Clear();
                    // insert one sheet after delete...
                    this.InsertPageAfterDelete();
                    noteController.WaitRequest();
                    // This early return goes through finally, but the bar has already been set to
                    // null, so finally does nothing more.
                    if (prgBarHdlr != null)
                    {
                        prgBarHdlr.Close();
                        prgBarHdlr = null;
                    }
                    return;
                }
                else
                {
                    foreach (PageId pageId in ids)
                    {
                        stickyNoteController.DeleteStickyNotesOnPage(pageId);
                        bookMarkController.DeleteBookMark(pageId);
                        // The thumbnail is removed by the page's index while the page still
                        // exists, because its index can no longer be read after DeletePage.
                        PSNoteManager.RemoveThumbnail(noteController.GetPageData(pageId).PageIndex, false);

                        noteController.DeletePage(pageId);
                    }
                }

                Collection<PageId> sortedIds = noteController.GetSortedPages(SortTypes.Ascending);
                if (sortedIds != null)
                {
                    // Page indexes here are 1-based. With 5 pages, page 3 open and one page
                    // deleted, 3 < 4, so sortedIds[2], the third remaining page, is opened. With
                    // page 5 open, 5 >= 4, so the last page is opened.
                    if (targetIndex >= sortedIds.Count)
                    {
                        currentPageId = sortedIds.Last();
                        objectCanvas.ClosePage(true);
                        this.OpenStickyNote();
                        objectCanvas.OpenPage(currentPageId);
                    }
                    else
                    {
                        currentPageId = sortedIds[targetIndex - 1];
                        objectCanvas.ClosePage(true);
                        this.OpenStickyNote();
                        objectCanvas.OpenPage(currentPageId);
                    }
                }
                this.ResetCanvasSize();
                RefreshSheetListThumbnailData();
            }
            catch (Exception ex)
            {
                // Any failure, not only SHPenException, shows the default error and is logged.
                Globals.ShowPensoftMessage(Properties.Resources.DefaultErrorMessage, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                Globals.Log(ex);
                return;
            }
            finally
            {
                // Waiting and closing happen only when a bar exists, so a single-page delete does
                // not wait here.
                if (prgBarHdlr != null)
                {
                    noteController.WaitRequest();
                    if (prgBarHdlr != null)
                    {
                        prgBarHdlr.Close();
                        prgBarHdlr = null;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes all the previously loaded background images.
        /// </summary>
        private void DeleteTempBackgroundImages()
        {
            try
            {
                // Only files that still exist are deleted, and the dictionary is cleared once all
                // have been handled. If a delete throws, the entries stay and the failure is
                // rethrown as a FileAccess error.
                foreach (BackgroundImageSettings imgsettings in lstOfTempFiles.Values)
                {
                    if (System.IO.File.Exists(imgsettings.ImageFilePath))
                    {
                        System.IO.File.Delete(imgsettings.ImageFilePath);
                    }
                }
                lstOfTempFiles.Clear();
            }
            catch (Exception ex)
            {
                throw new SHPenException(SHPenException.Errors.FileAccess, ex.InnerException);
            }
        }

        /// <summary>
        /// Builds the same kind of blank page as InsertPage, but at index 1. It is called when
        /// every page has been deleted, so the cap check passes because the count is then 0.
        /// </summary>
        private void InsertPageAfterDelete()
        {
            if (noteController.GetPageCount() < Constants.MaxNumberOfSheets)
            {
                PageId pageId;
                BackgroundSetting bs = null;
                Size pageSize = GetWorkingArea();
                switch (IsTransparent)
                {
                    case true:
                        pageSize = Globals.GetCurrentMonitorTotalSize(this);
                        bs = new BackgroundSettingTransparent();
                        break;
                    case false:
                        var backcolor = App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground;
                        var showGridLines = App.DefaultSettings.PensoftAppSettings.ShowGridLines;
                        bs = new BackgroundSettingWhite(backcolor);
                        break;
                    default:
                        break;
                }
                var pageData = new PageData(1, pageSize, bs, DateTime.UtcNow.Ticks);
                //set image if any.
                SetBackgroundToNewPage(pageData);

                // No sticky note is closed here, because DeletePage already closed it.
                pageId = noteController.AddPage(pageData, 1);
                currentPageId = pageId;
                //if we need to keep the background details as is in transparent mode, calling below method.
                CaptureBackgroundForTransparent();
                objectCanvas.ClosePage(true);
                objectCanvas.OpenPage(currentPageId);
                this.ResetCanvasSize();
                // The thumbnail goes to position 0 in the list that DeletePage emptied, labelled
                // with the canvas page index.
                PSNoteManager.AddThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), 0, objectCanvas.GetPageIndex().ToString(), isTransparent);
            }
            else
            {
                Globals.ShowPensoftMessage(Properties.Resources.MaxNumberOfSheets, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
            }
        }

        /// <summary>
        /// Assigns the background settings to the new page being created.
        /// </summary>
        /// <param name="pageData"></param>
        private void SetBackgroundToNewPage(PageData pageData)
        {
            //set image if any.
            if (!String.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage) && !IsTransparent && File.Exists(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
                // This runs only when a default image path is set, the page is not transparent and
                // the file exists. In that case it replaces whatever background the caller put on
                // pageData.
                BitmapImage btImage = new BitmapImage();
                using (FileStream fs = File.OpenRead(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
                {
                    btImage.BeginInit();
                    // OnLoad reads the whole image during EndInit, so the stream can be closed
                    // afterwards. Freeze makes the bitmap immutable, so it can be used from other
                    // threads.
                    btImage.CacheOption = BitmapCacheOption.OnLoad;
                    btImage.StreamSource = fs;
                    btImage.EndInit();
                    btImage.Freeze();
                    fs.Close();
                    fs.Dispose();
                }
                // The new white background carries the default colour, the fit type and the loaded
                // image, with FileTypes.Unknown as its type.
                pageData.Background = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground, App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType, btImage, FileTypes.Unknown);
            }
        }

        /// <summary>
        /// Saves the pages with data as a pdf file and returns its path. For e-mail the file goes to the temporary folder.
        /// </summary>
        private string ConvertToPdf(Collection<PageId> ids, bool IsEmail)
        {
           FileTypes fileType = FileTypes.Pdf;
            // Only pages with data are exported. If there are none, a message is shown
            // (EmptyNoteMsg for e-mail, Empty otherwise) and null is returned.
            Collection<PageId> editedPageIdList = GetPagesWithData(ids);
            if (editedPageIdList.Count > 0)
            {
                if (!IsEmail)
                {
                    // The save dialog gets a default file name, the transparent flag and the
                    // edited page count. When it returns a result, it is stored for the plain save
                    // action, and the first chosen file becomes openedfilePath.
                    var dialogResult = Globals.SaveCustomDialog(GetDefaultFileName(fileType), fileType, IsTransparent, GetEditedPages().Count);
                    if (dialogResult.result != null)
                    {
                        savedCustomFileDialogResult = null;
                        savedCustomFileDialogResult = dialogResult;
                        this.saveFileType = fileType;
                        openedfilePath = dialogResult.result.FileList[0];
                    }
                    try
                    {
                        SaveSubmenuControl.SavePropertyEventArgs onlineArgs = new SaveSubmenuControl.SavePropertyEventArgs()
                        {
                            filePath = openedfilePath,
                            FileType = fileType,
                            CustomFileDialogResult = savedCustomFileDialogResult
                        };
                        if (dialogResult != null && dialogResult.result != null)
                        {
                            BitmapImage bi = null;
                            // A background screenshot is taken only in transparent mode and passed
                            // to the save routine.
                            if (isTransparent)
                                bi = GetBoardBackgroundScreenShot(500);

                            // Online, Google, OneDrive and SharePoint storage each use their own
                            // save routine. Any other storage is saved locally, through the
                            // transparent-board routine or the normal one. Every routine that
                            // returns false raises a FileAccess error.
                            switch (savedCustomFileDialogResult.result.Storage)
                            {
                                case Sharp.CustomDialog.DialogResult.StorageType.OnlineStorage:
                                    if (!ProgressSaveToDataCabinateOnline(onlineArgs, fileType, editedPageIdList, bi))
                                    {
                                        throw new SHPenException(SHPenException.Errors.FileAccess);
                                    }
                                    break;
                                case Sharp.CustomDialog.DialogResult.StorageType.GoogleStorage:
                                    if (!ProgressSaveToGoogleDriveOnline(onlineArgs, fileType, editedPageIdList, bi))
                                    {
                                        throw new SHPenException(SHPenException.Errors.FileAccess);
                                    }
                                    break;
                                case Sharp.CustomDialog.DialogResult.StorageType.OneDriveStorage:
                                    if (!ProgressSaveToOneDriveOnline(onlineArgs, fileType, editedPageIdList, bi))
                                    {
                                        throw new SHPenException(SHPenException.Errors.FileAccess);
                                    }
                                    break;
                                case Sharp.CustomDialog.DialogResult.StorageType.SharePointStorage:
                                    if (!ProgressSaveToSharePointOnline(onlineArgs, fileType, editedPageIdList, bi))
                                    {
                                        throw new SHPenException(SHPenException.Errors.FileAccess);
                                    }
                                    break;
                                default:
                                    if (isTransparent)
                                    {
                                        if (!ProgreessForSaveTransparentBoardNote(openedfilePath, fileType, editedPageIdList, bi))
                                        {
                                            throw new SHPenException(SHPenException.Errors.FileAccess);
                                        }
                                    }
                                    else if (!ProgreessForSaveNote(openedfilePath, fileType, editedPageIdList))
                                    {
                                        throw new SHPenException(SHPenException.Errors.FileAccess);
                                    }
                                    break;
                            }
                        }
                        return openedfilePath;
                    }
                    catch (SHPenException)
                    {
                        // On a FileAccess failure, the error message shows the target path, and
                        // null tells the caller nothing was saved.
                        Globals.ShowPensoftMessage(Properties.Resources.ResourceManager.GetString("SaveFileError") + "\r\n" + openedfilePath, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                        return null;
                    }
                }
                else
                {
                    // For e-mail no dialog is shown, and the PDF goes to the temporary folder.
                    return SaveFileToTempFolder(fileType, editedPageIdList);
                }
            }
            else
            {
                if (IsEmail)
                {
                    Globals.ShowPensoftMessage(Properties.Resources.EmptyNoteMsg, MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow, -1);
                }
                else
                {
                    Globals.ShowPensoftMessage(Properties.Resources.Empty, MessageBoxButton.OK, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow, -1);
                }
                return null;
            }
        }

        /// <summary>
        /// Save pdf file to users temporary folder
        /// </summary>
        private string SaveFileToTempFolder(FileTypes filetype, Collection<PageId> editedPageIdList)
        {
            try
            {
                DateTime now = DateTime.Now;
                // The name comes from the local time, so a save at 14:05:09 gives a name ending in
                // _140509.pdf. Two saves within the same second use the same name.
                string timestamp = now.ToString("yyyyMMdd_HHmmss") + ".pdf";

                string fullName = Path.Combine(Globals.GetTemporaryFolder(), timestamp);

                if (!string.IsNullOrEmpty(fullName))
                {
                    // In transparent mode the board background screenshot is taken and saved with
                    // the pages. Otherwise the normal note save is used.
                    if (isTransparent)
                    {
                        BitmapImage bi = GetBoardBackgroundScreenShot(500);

                        if (!ProgreessForSaveTransparentBoardNote(fullName, filetype, editedPageIdList, bi))
                        {
                            throw new SHPenException(SHPenException.Errors.FileAccess);
                        }
                    }
                    else if (!ProgreessForSaveNote(fullName, filetype, editedPageIdList))
                    {
                        throw new SHPenException(SHPenException.Errors.FileAccess);
                    }
                }
                return fullName;
            }
            catch (SHPenException)
            {
                // A save failure is reported in a message and returned as null, just as in
                // ConvertToPdf.
                Globals.ShowPensoftMessage(Properties.Resources.ResourceManager.GetString("SaveFileError") + "\r\n" + openedfilePath, MessageBoxButton.OK,MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1);
                return null;
            }
        }
        #endregion
        #endregion
    }

}
