/*
 * Runs the main window's save flow, plus screen capture, undo/redo and paste placement. When the
 * save submenu reports a change, the handler either restores the square menu on close, or works
 * out the file type and page list, captures a desktop background for transparent boards, sends the
 * save to an online store or a local path, and may then run an external custom save program and
 * close the window on save-and-quit. The capture methods fade, hide or minimize the window and
 * pump the dispatcher so that change renders. They then sleep, copy screen pixels into a frozen
 * JPEG BitmapImage and restore the UI. Undo and redo ask the note controller for the affected
 * page, reopen it and animate when the page size changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Threading;

using Sharp.CustomDialog;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.ElnoVo.MisaZo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Microsoft.Win32;
using SquareMenu;
namespace PenSoft
{
    /// <summary>
    /// The PenSoft Main Window
    /// </summary>
    public partial class MainWindow : PensoftWindow
    {
        /// <summary>
        /// Save property changed event
        /// </summary>
        /// <param name="sender">
        /// Event raise control object
        /// </param>
        /// <param name="e">
        /// Custom event argument
        /// </param>
        public void SavePropertySubMenu_SavePropertyChanged(object sender, BaseSMSubmenuPropertyChangedEventArgs e)
        {
            // The edited-page count is written to shared global state at the start of every save
            // event, including the closing case, before any save clears edited status.
            Globals.modifiedSheetCount = this.GetEditedPages().Count;

            // Precondition: e must be a SavePropertyEventArgs; any other type gives null here, and
            // the next line throws.
            SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs = e as SaveSubmenuControl.SavePropertyEventArgs;

            // Closing branch: the submenu is being dismissed and nothing is saved; it only
            // restores the square menu and, on Cancel, passes the cancel on.
            if (savePropertyEventArgs.IsClosing)
            {
                // The sender's Id finds the square menu that owns the submenu; if no menu matches,
                // the handler ends silently.
                Squaremenu savesquaremenu = RetrieveSquareMenu((sender as SubMenuBase).Id);
                if (savesquaremenu == null)
                {
                    return;
                }

                // The mode is set back to previousMode both before and after the zoom-out and
                // unload, so whatever mode those calls leave behind is overwritten.
                savesquaremenu.squareMenuControl.SetSquareMenuCurrentMode(savesquaremenu.squareMenuControl.previousMode);
                SetCursor(null, savesquaremenu);

                // Unload all function submenu
                savesquaremenu.squareMenuControl.ZoomOut();
                // The AllFunction submenu slot can be null, so it is unloaded only when present.
                if (savesquaremenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction] != null)
                {
                    savesquaremenu.subMenuControlList[Squaremenu.SubSquareMenu.AllFunction].UnloadSubmenu();
                }
                savesquaremenu.squareMenuControl.SetSquareMenuCurrentMode(savesquaremenu.squareMenuControl.previousMode);

                // On Cancel, message 1 goes to the external app handler and a click on the
                // save-exit cancel button is simulated. The result is then reset to None so these
                // same args no longer report Cancel.
                if (savePropertyEventArgs.SaveSubmenuDialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                   this.ExternalAppCmdHandlerSendMessage(1);
                  SaveExitControl.btnCancel.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                   savePropertyEventArgs.SaveSubmenuDialogResult = System.Windows.Forms.DialogResult.None;
               }
               return;
            }
            // Result messages are shown by default; a full-screen sheet list or a custom save
            // program turns them off below.
            var IsDisplayResultMsg = true;
            // Starts at the out-of-range value (FileTypes)(-1), so any FileType the switch does
            // not list reaches the save routines as that value.
            var fileType = (FileTypes)(-1);

            // Each listed case copies the requested type unchanged, so for these five formats
            // fileType equals savePropertyEventArgs.FileType; the switch acts only as a filter.
            switch (savePropertyEventArgs.FileType)
            {
                // Multi-page bitmap: one TIFF holding every sheet.
                case FileTypes.Tiff:
                    fileType = FileTypes.Tiff;
                    break;

                case FileTypes.Swsx:
                    fileType = FileTypes.Swsx;
                    break;

                // Single-page bitmaps: one image file per sheet.
                case FileTypes.Jpeg:
                case FileTypes.Png:
                case FileTypes.Bmp:
                    fileType = savePropertyEventArgs.FileType;
                    break;

                case FileTypes.Pdf:
                    fileType = FileTypes.Pdf;
                    break;

                case FileTypes.Swso:
                    fileType = FileTypes.Swso;
                    break;
            }
              // Default page list: every page, in ascending order, that has content or at least
              // one sticky note.
              Collection<PageId> pagelist = CheckIsEmptyPage();

            // With the sheet list in full screen, only the user's selected sheets are saved, and
            // the result message is suppressed.
            if (PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
            {
                pagelist.Clear();
                pagelist = selectedSheets;
                IsDisplayResultMsg = false;
            }

            try
            {
                // When a custom save program follows, the built-in result message is not shown.
                if (!String.IsNullOrEmpty(savePropertyEventArgs.CustomSaveExePath))
                {
                    IsDisplayResultMsg = false;
                }
                BitmapImage transperentBoardBackground = null;
                // For a transparent board, a desktop screenshot is taken with 500 ms of extra
                // wait; it is passed to the save and may become the current sheet background.
                if (this.isTransparent)
                {
                     transperentBoardBackground = this.GetBoardBackgroundScreenShot(500);
                    SetCurrentSheetBackgroundOnSave(transperentBoardBackground);
                }
                // The storage type picks the target. Each helper returns false on failure, which
                // is turned into SHPenException so one catch reports every failure. Unlike the
                // other three online branches, the data cabinet branch shows no save result here.
                switch (savePropertyEventArgs.CustomFileDialogResult.result.Storage)
                {
                    case Sharp.CustomDialog.DialogResult.StorageType.OnlineStorage:
                        if (!ProgressSaveToDataCabinateOnline(savePropertyEventArgs, fileType, pagelist, transperentBoardBackground, IsDisplayResultMsg))
                        {
                            throw new SHPenException(SHPenException.Errors.FileAccess);
                        }
                        break;

                    case Sharp.CustomDialog.DialogResult.StorageType.GoogleStorage:
                        if (!ProgressSaveToGoogleDriveOnline(savePropertyEventArgs, fileType, pagelist, transperentBoardBackground, IsDisplayResultMsg))
                        {
                            throw new SHPenException(SHPenException.Errors.FileAccess);
                        }
                        Globals.DisplaySaveResult(Window.GetWindow(this));
                        break;

                    case Sharp.CustomDialog.DialogResult.StorageType.OneDriveStorage:
                        if (!ProgressSaveToOneDriveOnline(savePropertyEventArgs, fileType, pagelist, transperentBoardBackground, IsDisplayResultMsg))
                        {
                            throw new SHPenException(SHPenException.Errors.FileAccess);
                        }
                        Globals.DisplaySaveResult(Window.GetWindow(this));
                        break;
                    case Sharp.CustomDialog.DialogResult.StorageType.SharePointStorage:
                        if (!ProgressSaveToSharePointOnline(savePropertyEventArgs, fileType, pagelist, transperentBoardBackground, IsDisplayResultMsg))
                        {
                            throw new SHPenException(SHPenException.Errors.FileAccess);
                        }
                        Globals.DisplaySaveResult(Window.GetWindow(this));
                        break;

                    // Local and any unlisted storage types land here; transparent boards use the
                    // variant that carries the background screenshot.
                    default:
                        if (isTransparent)
                        {
                            if (!this.ProgreessForSaveTransparentBoardNote(savePropertyEventArgs.filePath, fileType, pagelist, transperentBoardBackground, IsDisplayResultMsg))
                            {
                                throw new SHPenException(SHPenException.Errors.FileAccess);
                            }
                        }
                        else
                        {
                            if (!this.ProgreessForSaveNote(savePropertyEventArgs.filePath, fileType, pagelist, IsDisplayResultMsg))
                            {
                                throw new SHPenException(SHPenException.Errors.FileAccess);
                            }
                        }
                        break;
                }

                // Only the native Swso and Swsx formats retitle the window as "<name> -
                // <application title>", e.g. a chosen file "Meeting.swsx" gives "Meeting - "
                // followed by the title.
                switch (fileType)
                {
                    case FileTypes.Swso:
                    case FileTypes.Swsx:
                        this.Title = Path.GetFileNameWithoutExtension(savePropertyEventArgs.CustomFileDialogResult.result.FileName) + " - " + PenSoft.Properties.Resources.ApplicationTitle;
                        break;
                    default:
                        break;
                }
            }
            catch (SHPenException)
            {
                // Shows the error with the target path and returns early, so the custom save,
                // save-and-quit and mode-specific steps are skipped; exceptions other than
                // SHPenException are not caught here.
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.SaveFileError + "\r\n" + savePropertyEventArgs.filePath, MessageBoxButton.OK, MessageBoxImage.Hand, (Application.Current as App).ActiveWindow);
                return;
            }


            // Zero means success; it stays zero when no custom program runs, so save-and-quit can
            // still proceed.
            int status = 0;
            if (!String.IsNullOrEmpty(savePropertyEventArgs.CustomSaveExePath))
            {
                // The flag is raised only around the external run; the capture methods read it and
                // lengthen their delay to 1000 ms.
                Globals.SetCustomFileDialogFlag(true);
                status = this.ExecuteCustomSave(savePropertyEventArgs.CustomSaveExePath, savePropertyEventArgs.filePath, savePropertyEventArgs.WaitCommand);
                Globals.SetCustomFileDialogFlag(false);
                //if success then clear edited status
                if (status == 0)
                    noteController.ClearEditedStatus();
                else
                {
                    // A nonzero exit code takes the same cancel path as a cancelled dialog, and
                    // edited status is kept.
                    this.ExternalAppCmdHandlerSendMessage(1);
                    SaveExitControl.btnCancel.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }
            }
            // Save-and-quit deletes every page from the controller before closing. The flag is
            // cleared first so a re-entered save does not repeat this, and it runs only when the
            // custom save succeeded or none ran.
            if (this.IsSaveQuit && status == 0)
            {
                foreach (var item in noteController.GetSortedPages(SortTypes.Ascending))
                {
                    noteController.DeletePage(item);
                }

                this.IsSaveQuit = false;
                this.Close();
            }
            // Tokoroten mode notifies listeners only after an Swsx save; WideBoard mode hides the
            // progress window instead; other modes do neither.
            if (App.AppMode.Tokoroten == (Application.Current as App).ApplicationMode)
            {
                if (fileType == FileTypes.Swsx)
                {
                    tokorotenArgs.SelectedEventType = TokorotenEventType.SaveFileInformation;
                    // calling out event
                    OnTokorotenEventsChanged(this, tokorotenArgs);
                }
            }
            else
                if (App.AppMode.WideBoard == (Application.Current as App).ApplicationMode )
                   LibProgressWindow.LibProgressWindow.HideProgressWindow(true);
             
        }

        /// <summary>
        /// Acts only when desktop capture is enabled in the sheet settings. The screenshot becomes
        /// the background only if the sheet has none, so a user's background is kept. The thumbnail
        /// is refreshed even when no page data is found.
        /// </summary>
        private void SetCurrentSheetBackgroundOnSave(BitmapImage transperentBoardBackground)
        {
            if (App.DefaultSettings.PensoftAppSettings.SheetSettings.CaptureDesktopScreen)
            {
                PageData currentsheetdata = this.noteController.GetPageData(this.currentPageId);
                if (currentsheetdata != null)
                {
                    if (currentsheetdata.Background.BgImage == null && transperentBoardBackground != null)
                    {
                        objectCanvas.SetBackgroundImage(transperentBoardBackground, FitTypes.FitSheet);
                    }
                }

                var index = objectCanvas.GetPageIndex();
                PSNoteManager.UpdateThumbnail(noteController.GetPageThumbnail(currentPageId, pageThumbnailSize), index);
            }

        }

        private int ExecuteCustomSave(string CustomSaveExePath, string filePath, string waitCommand)
        {
            string ProcessName = string.Empty;
            string Argument = string.Empty;
            try
            {
                //Split the custom save process name and command
                String[] CustomCommandArray = CustomSaveExePath.Replace("\"", String.Empty).Split(new string[] { ".exe" }, StringSplitOptions.None);
                ProcessName = CustomCommandArray[0] + ".exe";
                Argument = CustomCommandArray[1].TrimStart();
                // start the custom exe with file path as an argument
                Argument = Argument.Replace("%f", string.Format("\"{0}\"", filePath));
            }
            catch(Exception)
            {}
            // Wait mapping: "0" stays "0", and "2" or any other value becomes "1".
            if ("2" == waitCommand)
                    waitCommand = "1";
            string waitCommandValue = ("0" == waitCommand) ? "0" : "1";
            // The runner's return code is passed back as is; the caller treats 0 as success.
            int errcode =Globals.RunExternalAppProcess(ProcessName, Argument,waitCommandValue, "Save", false);

            // A current-user registry value under the save key is deleted after every run,
            // whatever the result, and the window is then invalidated.
            Globals.DeleteHKCURegistryValue("Software\\SHARP\\PenSoftware\\Save");
            Globals.WindowInvalidate(Window.GetWindow(this));
            return errcode;
        }

        /// <summary>
        /// Saves into a fresh temp folder under the dialog's first file name, then uploads each
        /// file found there. For image and PDF formats, each upload targets its own name: target
        /// /docs/note.png with name note.png (8 characters) drops "/note.png", giving
        /// /docs/note_1.png. The name is then updated so the next pass strips that name instead.
        /// </summary>
        private void SaveToDataCabinateOnline(SaveSubmenuControl.SavePropertyEventArgs savePropertyEventArgs, Sharp.RenbeTix.SHPenData.Types.FileTypes fileType, Collection<Sharp.RenbeTix.SHPenData.PageId> savePageIdList, BitmapImage transperentBoardBackground = null, bool isEditClear = true)
        {
            var filename = Path.GetFileName(savePropertyEventArgs.CustomFileDialogResult.result.FileList[0]);
            string tempfolder = Globals.GetTempFolder(true);
            string temppath = tempfolder + "\\" + filename;
            // The transparent variant is used only when a background screenshot exists; otherwise
            // the plain note save runs.
            if (this.isTransparent && transperentBoardBackground != null)
            {
                this.noteController.SaveTransparentBoardNote(temppath, fileType, savePageIdList, transperentBoardBackground, isEditClear);
            }
            else
            {
                this.noteController.SaveNote(temppath, fileType, savePageIdList, isEditClear);
            }

            DirectoryInfo tempdirInfo = new DirectoryInfo(tempfolder);
            FileInfo[] tempFilesInfo = tempdirInfo.GetFiles();
            string filepath = string.Empty;
            string tmppath = savePropertyEventArgs.filePath;
            for (int i = 0; i < tempFilesInfo.Length; i++)
            {
                filepath = temppath;
                if (fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Bmp || fileType == (FileTypes.Pdf))
                {
                    filepath = tempfolder + "/" + tempFilesInfo[i].ToString();
                    tmppath = tmppath.Remove(tmppath.Length - 1 - filename.Length) + "/" + Path.GetFileName(filepath);
                    filename = tempFilesInfo[i].ToString();
                }
                                
                // On the first failed upload, the temp folder is removed and a file-access error
                // is thrown, so later files are not uploaded.
                if (false == Globals.UploadFileOnDCO(savePropertyEventArgs.CustomFileDialogResult.dcoStrage, filepath, tmppath))
                {
                    Globals.DeleteFolder(tempfolder);
                    throw new SHPenException(SHPenException.Errors.FileAccess);
                }
            }
            Globals.DeleteFolder(tempfolder);
        }

        /// <summary>
        /// Returns the system temp path plus "Pensoft", deleting and recreating the folder first.
        /// Directory.Delete without recursion throws if the folder holds files; any exception here
        /// is swallowed and the path is returned anyway.
        /// </summary>
        private string GetTempFolder(string fileName)
        {
            var tempFolder = string.Empty;
            try
            {
                tempFolder = Path.GetTempPath() + "Pensoft";
                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder);
                }
                Directory.CreateDirectory(tempFolder);
            }
            catch (Exception)
            {
            }

            return tempFolder;
        }

        /// <summary>
        /// Used in Save property changed even. Check the non empty sheets for the save operation while buttons clicked
        /// </summary>
        /// <returns>List of non empty sheets</returns>
        public Collection<PageId> CheckIsEmptyPage()
        {
            // If the controller returns no page list, an empty collection is returned and nothing
            // is saved.
            Collection<PageId> pageList = null;
            Collection<PageId> savePageList = new Collection<PageId>();
            pageList = noteController.GetSortedPages(SortTypes.Ascending);

            if (pageList != null)
            {
                foreach (PageId pageId in pageList)
                {
                    // A page is kept if it is not empty or if it carries at least one sticky note,
                    // so a note-only page is still saved.
                    if ((noteController.IsEmptyPage(pageId) != true) || (0 < noteController.GetStickyNotePages(pageId).Count))
                    {
                        savePageList.Add(pageId);
                    }
                }
            }

            return savePageList;
        }


        /// <summary>
        /// Captures and sets background screen shot.
        /// </summary>
        internal void CaptureAndSetBackGroundScreenShot()
        {
            // The window is hidden during the capture so it does not appear in the image. The
            // result is registered as the overlay-mode background before the window is shown
            // again, and the cache is rebuilt after.
            Hide();
            BitmapImage boardbkgupdate = this.GetBoardBackgroundScreenShot(0);
            SHPenController.GetInstance().RegisterCaptureImageForOverlayModeBackGround(boardbkgupdate);
            Show();
            CreateCacheWithoutErasableImage();
        }


        
        /// <summary>
        /// Thin wrapper matching the delegate signature, so the capture can be marshalled through
        /// the dispatcher.
        /// </summary>
        internal BitmapImage delegateHhandlerGetBoardBackgroundScreenShot(int additionalwait)
        {
            return GetBoardBackgroundScreenShot(additionalwait);
        }

        internal BitmapImage GetBoardBackgroundScreenShotWithDelegate(int additionalwait = 0)
        {
            // Dispatcher.Invoke runs the capture synchronously on the UI thread, so a caller on
            // another thread blocks until the image is returned.
            return (BitmapImage)this.Dispatcher.Invoke(new delegateGetBoardBackgroundScreenShot(this.delegateHhandlerGetBoardBackgroundScreenShot), additionalwait);
        }

        internal BitmapImage GetBoardBackgroundScreenShot2(int additionalwait = 0)
        {
            // Whatever value is passed, this variant waits 200 ms on top of
            // ScreenCaptureDelayValue.
            additionalwait = 200;
            var WdwInteropHelper = new WindowInteropHelper(this);
            var screenshotInfo = new BitmapImage();

            // During a custom file dialog, the delay field is raised to 1000 ms; nothing here
            // lowers it again, so later captures keep the longer wait.
            if (Globals.customFileDialogFlag)
                ScreenCaptureDelayValue = 1000;

            // hide unnecessary objects
            this.ProtecterCanvas.Visibility = System.Windows.Visibility.Visible;
            this.SubMenuGrid.Opacity = 0;
            this.SubGrid.Opacity = 0;

            // you have to wait a little bit to wait for finishing delegating
            Thread.Sleep(ScreenCaptureDelayValue + additionalwait);

            // Invoking an empty action at Render priority lets already queued rendering run, so
            // the opacity changes reach the screen before copying.
            Dispatcher.Invoke(new Action(()=>
                Thread.Sleep(1)), System.Windows.Threading.DispatcherPriority.Render);

            try
            {
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(WdwInteropHelper.Handle);
                // The bitmap matches the screen's working area (screen minus taskbar), copied from
                // the working-area origin to 0,0.
                var screenshot = new System.Drawing.Bitmap(currentScreen.WorkingArea.Width, currentScreen.WorkingArea.Height);

                using (var screenshotgraphic = System.Drawing.Graphics.FromImage(screenshot))
                {
                    screenshotgraphic.CopyFromScreen(currentScreen.WorkingArea.X, currentScreen.WorkingArea.Y, 0, 0, currentScreen.WorkingArea.Size, System.Drawing.CopyPixelOperation.SourceCopy);
                }

                var screenshot2 = screenshot;
                // The GDI+ bitmap is encoded as JPEG and its bytes are copied into a new stream
                // for the BitmapImage. Freeze makes the image immutable and usable from other
                // threads.
                using (var memory = new System.IO.MemoryStream())
                {
                    screenshot2.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);

                    screenshotInfo.BeginInit();
                    screenshotInfo.StreamSource = new MemoryStream(memory.ToArray());
                    screenshotInfo.EndInit();
                    screenshotInfo.Freeze();
                }
            }
            catch (Exception)
            {
            }
            // show the objects again
            this.SubGrid.Opacity = 1;
            this.SubMenuGrid.Opacity = 1;
            this.ProtecterCanvas.Visibility = System.Windows.Visibility.Collapsed;
            Dispatcher.Invoke(new Action(()=>
                    Thread.Sleep(1)), System.Windows.Threading.DispatcherPriority.Render);

            return screenshotInfo;

        }

        /// <summary>
        /// To capture the current screen shot
        /// </summary>
        internal BitmapImage GetBoardBackgroundScreenShot(int additionalwait = 0)
        {

            // Alpha 1 instead of fully transparent, with the near-zero RootGrid opacity below,
            // hides the window content from the capture while keeping a background set.
            this.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
            //this fools the OS into providing us with the correct background image. Since
            //we need a partially transparent window, this now means that the background image has to be
            //created at the level of WPF proper since OS doesn't render partially transparent frames.
            RootGrid.Opacity = 0.001;


            // Returns null when there is no drawing canvas; the save handler passes that null on
            // as the background.
            if (this.drawingCanvas == null)
                return null;
            // Pen input is disabled during the capture, so strokes cannot be added while the
            // window is faded.
            this.drawingCanvas.IsEnabled = false;
            if (inputdynamicRenderer != null) inputdynamicRenderer.Enabled = false;

            PSNoteManager.PageThumbnailsControl.TemporaryHideAllContextMenus();

            // Posting a Background-priority callback that ends the frame, then pushing the frame,
            // processes all higher-priority work, rendering included, so the fade is drawn before
            // the sleep.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new DispatcherOperationCallback(
                    delegate(object parameter)
                    {
                        frame.Continue = false;
                        return null;
                    }), null);
            Dispatcher.PushFrame(frame);


            BitmapImage screenshotInfo = new BitmapImage();
            if (Globals.customFileDialogFlag)
                ScreenCaptureDelayValue = 1000;
            // Blocks the UI thread; for example, a delay of 1000 ms plus the save handler's 500
            // gives 1500 ms.
            Thread.Sleep(ScreenCaptureDelayValue + additionalwait);

            try
            {
                var WdwInteropHelper = new WindowInteropHelper(this);
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(WdwInteropHelper.Handle);
                System.Drawing.Bitmap screenshot;
                 // for DPI, the size needs to be transformed
                 var currentscalingfactor = Globals.GetCurrentScalingFactorForDPI();

                // In transparent mode the bitmap is the window's size divided by the scaling
                // factor, e.g. ActualWidth 1920 with factor 1.5 gives 1280 pixels; otherwise it is
                // the whole working area.
                if (IsTransparent) // if it is transparent mode, take a screenshot only from desktop
                {
                    screenshot = new System.Drawing.Bitmap((int)(ActualWidth / currentscalingfactor.X), (int)(ActualHeight / currentscalingfactor.Y));
                }
                else // normal screenshot
                {
                    screenshot = new System.Drawing.Bitmap(currentScreen.WorkingArea.Width, currentScreen.WorkingArea.Height);
                } // if transparent

                using (var screenshotgraphic = System.Drawing.Graphics.FromImage(screenshot))

                {
                    // Both branches copy from the working-area origin; transparent mode only
                    // limits the size, not the start point.
                    if (!IsTransparent)
                    {
                        screenshotgraphic.CopyFromScreen(currentScreen.WorkingArea.X, currentScreen.WorkingArea.Y, 0, 0, currentScreen.WorkingArea.Size, System.Drawing.CopyPixelOperation.SourceCopy);
                    }
                    else
                        screenshotgraphic.CopyFromScreen(currentScreen.WorkingArea.X, currentScreen.WorkingArea.Y, 0, 0, new System.Drawing.Size((int)(ActualWidth / currentscalingfactor.X), (int)(ActualHeight / currentscalingfactor.Y)), System.Drawing.CopyPixelOperation.SourceCopy);

                }



                var screenshot2 = screenshot;
                using (var memory = new System.IO.MemoryStream())
                {
                    screenshot2.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);

                    screenshotInfo.BeginInit();
                    screenshotInfo.StreamSource = new MemoryStream(memory.ToArray());
                    screenshotInfo.EndInit();
                    screenshotInfo.Freeze();
                }
            }
            catch (Exception)
            {

            }
            // Exceptions are swallowed above, so restoring opacity, background, context menus and
            // input always runs, and an empty uninitialised BitmapImage is returned on failure.
            RootGrid.Opacity = 1;
            this.Background = new SolidColorBrush(Colors.Transparent);
            PSNoteManager.PageThumbnailsControl.BringBackContextMenuState();
            this.drawingCanvas.IsEnabled = true;
            if (inputdynamicRenderer != null) inputdynamicRenderer.Enabled = true;

            return screenshotInfo;
        }

        /// <summary>
        /// To capture the current screen shot
        /// </summary>
        internal BitmapImage GetBoardBackgroundScreenShotFromNavigation(int additionalwait = 0)
        {
            // The starting state is remembered, so a window that was already minimized is not
            // minimized or set back to maximized.
            bool initialStateisMinimized = this.WindowState == System.Windows.WindowState.Minimized;
            PSNoteManager.PageThumbnailsControl.TemporaryHideAllContextMenus();
            // The window is minimized before the wait so the capture shows only the desktop behind
            // it.
            if (!initialStateisMinimized)
                WindowState = System.Windows.WindowState.Minimized;
            // Pumps the dispatcher as in the main capture, so the minimize is processed before the
            // sleep.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new DispatcherOperationCallback(
                    delegate(object parameter)
                    {
                        frame.Continue = false;
                        return null;
                    }), null);
            Dispatcher.PushFrame(frame);
            BitmapImage screenshotInfo = new BitmapImage();
            if (Globals.customFileDialogFlag)
                ScreenCaptureDelayValue = 1000;
            Thread.Sleep(ScreenCaptureDelayValue + additionalwait);
            try
            {
                var WdwInteropHelper = new WindowInteropHelper(this);
                System.Windows.Forms.Screen currentScreen = System.Windows.Forms.Screen.FromHandle(WdwInteropHelper.Handle);
                var screenshot = new System.Drawing.Bitmap(currentScreen.WorkingArea.Width, currentScreen.WorkingArea.Height);
                using (var screenshotgraphic = System.Drawing.Graphics.FromImage(screenshot))
                {
                    screenshotgraphic.CopyFromScreen(currentScreen.WorkingArea.X, currentScreen.WorkingArea.Y, 0, 0, currentScreen.WorkingArea.Size, System.Drawing.CopyPixelOperation.SourceCopy);
                }

                var screenshot2 = screenshot;
                using (var memory = new System.IO.MemoryStream())
                {
                    screenshot2.Save(memory, System.Drawing.Imaging.ImageFormat.Jpeg);

                    screenshotInfo.BeginInit();
                    screenshotInfo.StreamSource = new MemoryStream(memory.ToArray());
                    screenshotInfo.EndInit();
                    screenshotInfo.Freeze();
                }
            }
            catch (Exception)
            {

            }
            // MaximizeWindow is called in every case; WindowState is forced to Maximized only if
            // the window was not minimized at the start.
            this.MaximizeWindow();
            if (!initialStateisMinimized)
                this.WindowState = System.Windows.WindowState.Maximized;
            PSNoteManager.PageThumbnailsControl.BringBackContextMenuState();
            return screenshotInfo;
        }

        #region UndoRedo

        /// <summary>
        /// Perform the redo operation
        /// </summary>
        private void PerformRedoOperation()
        {
            // Records the current page and its size before redoing, so both can be compared after
            // the controller switches pages.
            if (this.noteController.IsRedoable())
            {
                //to store the current page
                var prePageId = this.currentPageId;
                // Precondition: the current page must have page data, because PageSize is read
                // without a null check.
                var prepageSize = noteController.GetPageData(currentPageId).PageSize;
                // Redo returns the affected IDs; the first one decides which page is reopened.
                var id = this.noteController.Redo();
                //on undo redo of new sheet
                if ((Application.Current as App).ApplicationMode == App.AppMode.Tokoroten)
                    OpenPageOnUndoRedo_Tokoroten(id);
                else
                    OpenPageOnUndoRedo(id);
                PerformPageUndoRedoOperation(prepageSize, noteController.GetPageData(currentPageId).PageSize);

                // The sticky note is reopened only when redo moved to another page.
                if (!prePageId.Equals(currentPageId))
                {
                    //to open the sticky note 
                    OpenStickyNote();
                }
                // Redo clears the page preview and updates the canvas, whereas undo removes
                // objects from the canvas instead.
                drawingCanvas.ClearPagePreview();
                this.drawingCanvas.CanvasUpdate();
                App.UsageLog.TrackGeneric("\"Redo\" is executed");
            }
        }
        /// <summary>
        /// Raised by Control.
        /// </summary>
        /// <param name="sender">The control(Menu Icon) that raised the event.</param>
        /// <param name="e">EventArgs.
        /// </param>
        private void RedoControl_OnRedoPropertyChanged(object sender, EventArgs e)
        {
            PerformRedoOperation();
        }
        /// <summary>
        /// Perform the undo operation when ctrl+z key event raised
        /// </summary>
        private void PerformUndoOperation()
        {
            if (this.noteController.IsUndoarable())
            {
                var prePageId = this.currentPageId;
                var prepageSize = noteController.GetPageData(currentPageId).PageSize;
                // Same flow as redo; Tokoroten mode also refreshes the sheet navigation state
                // after reopening.
                var id = this.noteController.Undo();
                //on undo redo of new sheet
                if ((Application.Current as App).ApplicationMode == App.AppMode.Tokoroten)
                {
                    OpenPageOnUndoRedo_Tokoroten(id);
                    TokorotenMultipageController.UpdateSheetNavControlState();
                }
                else
                    OpenPageOnUndoRedo(id);
                PerformPageUndoRedoOperation(prepageSize, noteController.GetPageData(currentPageId).PageSize);

                // Runs for every undo, after the page reopen and any size animation.
                RemovedObjectsFromCanvas(true);
                if (!prePageId.Equals(currentPageId))
                {
                    //to open the sticky note 
                    OpenStickyNote();
                }
                App.UsageLog.TrackGeneric("\"Undo\" is executed");
            }
        }

        /// <summary>
        /// This needs to be called during any operation that results in a page size change in undo/ redo operations.
        /// </summary>
        /// <param name="previousPageSize"></param>
        /// <param name="currentPageSize"></param>
        private void PerformPageUndoRedoOperation(System.Windows.Size previousPageSize, System.Windows.Size currentPageSize)
        {
            // Animates only when the size changed. For a 1920x1080 page at scale 1 with RootGrid
            // 1600x900, the differences are 320 and 180, giving a rect at (-160, -90) that centres
            // the page.
            if (previousPageSize.Equals(currentPageSize)) return;

            var diff_x = (currentPageSize.Width * currentSclaefactor) - RootGrid.ActualWidth;
            var diff_y = (currentPageSize.Height * currentSclaefactor) - RootGrid.ActualHeight;

            StartSheetAnimation("MoveBookMark", currentPageSize, new Rect(new System.Windows.Point(-diff_x / 2, -diff_y / 2), currentPageSize));
        }
        /// <summary>
        /// Raised by Control.
        /// </summary>
        /// <param name="sender">The control(Menu Icon) that raised the event.</param>
        /// <param name="e">EventArgs.
        /// </param>
        private void UndoControl_OnUndoPropertyChanged(object sender, EventArgs e)
        {
            PerformUndoOperation();
        }

        /// <summary>
        /// Open the page which last undo and redo
        /// </summary>
        /// <param name="id"></param>
        private void OpenPageOnUndoRedo(Collection<ID> id)
        {
            // Precondition: id holds at least one element. Only a PageId there triggers a reopen,
            // and the page is closed and reopened even when it did not change, which refreshes the
            // canvas.
            if (id[0] is PageId)
            {
                if (!this.currentPageId.Equals((PageId)id[0]))
                {
                    this.currentPageId = (PageId)id[0];
                }
                //close the current page
                this.objectCanvas.ClosePage(true);
                //open the new page
                this.objectCanvas.OpenPage(this.currentPageId);

                // Page index details and canvas size are refreshed after the reopen, so they
                // follow the newly opened page.
                UpdatePageIndexDetails();
                ResetCanvasSize();
            }
        }

        #endregion

        #region paste Operation

        private void PasteControl_OnPastePropertyChanged(object sender, PasteControlEventArgs e)
        {
            PasteControl paste = sender as PasteControl;
            // The paste control's Id finds its square menu; the menu zooms out before pasting, and
            // nothing happens if no menu matches.
            Squaremenu squaremenu = RetrieveSquareMenu(paste.Id);
            if (squaremenu != null)
            {
                squaremenu.squareMenuControl.ZoomOut();
                PerformPasteOperation(squaremenu);
            }
        }

        /// <summary>
        /// Pastes the image at current display.
        /// </summary>
        /// <returns></returns>
        public System.Windows.Point PasteImageAtCurrentDisplay()
        {
            var pastePoint = new System.Windows.Point();

            // consider the zoom factor
            var zoomFactor = objectCanvas.GetScale();

            // The smaller of the X and Y scale factors converts both axes.
            var widthtransformationfactor = Math.Min(multitouchCanvas.GetCurrentScaleFactorX(), multitouchCanvas.GetCurrentScaleFactorY());


            // The icon offset of 32 grows with zoom; at zoom 2 it is 64.
            var offsetPoint = zoomFactor * /* paste icon offset */ 32;

            double diffX = 0, diffY = 0;

            var drawingCanvasRect = multitouchCanvas.GetDraiwngcanvasPosition();

            // Only the canvas's offset magnitude is used. A canvas at (-300, -150) with factor 1.5
            // gives diffX 200 and diffY 100.
            diffX = Math.Abs(drawingCanvasRect.Location.X) / widthtransformationfactor;
            diffY = Math.Abs(drawingCanvasRect.Location.Y) / widthtransformationfactor;

            //if in the case of board mode left panel, the above difference already accounts what would be required. If still the left panel is indended and present, then the difference is simply 0. 
           //Now, when bookmark is present, left overlap produces a zero or positive value, while right overlap produces a zero or negative value.
            if (0 < drawingCanvasRect.Left) { diffX = 0; };
            // A positive Left or Top means the canvas already starts inside the view, so that axis
            // gets no correction.
            if (0 < drawingCanvasRect.Top) { diffY = 0; }

            // A left-aligned classic menu pushes the point past its width; e.g. width 80 plus
            // diffX 200 and offset 64 gives X 344 and Y 164.
            if (MenuStyle.ClassicMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle && System.Windows.HorizontalAlignment.Left == PSClassicMenuControl.HorizontalAlignment)
                pastePoint.X = PSClassicMenuControl.ActualWidth + offsetPoint;
            else
                pastePoint.X = offsetPoint;

            pastePoint.X = diffX + pastePoint.X;
            pastePoint.Y = diffY + offsetPoint;

            return pastePoint;
        }
        #endregion
    }
}
