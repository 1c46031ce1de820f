/*
 * Runs multi-board mode, where one shared note is spread over several touch-screen windows, with
 * one MainWindow per touch screen up to Constants.MaxNoOfBoardsInTokoroten. The constructor sets
 * the application mode and marks which of the sorted screens are touch screens. Start then builds
 * a note controller, creates or opens the note, makes a window per touch screen, places pages on
 * them, shows them and sets the sheet navigation buttons. The static tokorotenViews dictionary and
 * _notecontroller are shared by all boards, and each board sends its activation, navigation, sheet
 * and closing events to mainWindow_TokorotenEvent, which keeps the other boards in step.
 * Registered user controls make a visible dialog on one board disable the others until it hides,
 * and closing all boards can call Start again to rebuild the set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigureTouchPanels;
using CustomizeSettingsTool.Models;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;

namespace PenSoft
{
    /// <summary>
    /// Holds the board windows of one multi-board session. The window map and note controller are
    /// static, which lets the static UpdateSheetNavControlState reach them from any board.
    /// </summary>
    public class TokorotenMultipageController
    {
        /// <summary>
        /// Maps each touch screen to its board window. Code below treats the order of Values as
        /// board order (first board, last board, index lookups), and that order comes from the
        /// order Start added the windows in.
        /// </summary>
        internal static Dictionary<TokorotenScreen, MainWindow> tokorotenViews;
        /// <summary>
        /// One note controller shared by every board. It is replaced on each Start and set to null
        /// after a failed open, so CreateNote has to build a new one.
        /// </summary>
        protected static SHPenNoteController _notecontroller;
        /// <summary>
        /// Screens as returned by TokorotenUtilityClass.GetSortedScreenLayout. A screen's index in
        /// this list is the screen number handed to each window, to GetLocation and to the app's
        /// board list.
        /// </summary>
        protected List<TokorotenScreen> allScreens;
        /// <summary>
        /// A backed-up note picked during Start. When it is set, CreateNote reopens it instead of
        /// creating a new note.
        /// </summary>
        protected NoteId TokorotenBackUpNote;
        /// <summary>
        /// Controls that already carry the visibility and unload handlers.
        /// Register_As_Application_Modal checks this list so the same control is never subscribed
        /// twice.
        /// </summary>
        private List<FrameworkElement> registeredUserControls = new List<FrameworkElement>();

        /// <summary>
        /// The mode is switched before anything else because CreateNote later checks it to size
        /// pages to the primary screen and to create one page per board.
        /// </summary>
        internal TokorotenMultipageController()
        {
            ((App)App.Current).ApplicationMode = App.AppMode.Tokoroten;
            // Saved touch-panel settings are used only if they describe as many displays as are
            // attached now. A null result or a count mismatch (for example 2 saved, 3 attached)
            // sends the list through SetDisplaySettings instead, passed by ref so that method may
            // replace the list itself. Otherwise the touch flags are copied by position, so saved
            // display i must describe sorted screen i.
            var touchPanelDisplaySettings = TokorotenUtilityClass.DeSerializeSettings();
            allScreens = TokorotenUtilityClass.GetSortedScreenLayout();
            if (touchPanelDisplaySettings == null ||
                touchPanelDisplaySettings.AllDisplays.Count != allScreens.Count)
                TokorotenUtilityClass.SetDisplaySettings(ref allScreens);
            //TouchPanels for each display should be configured in each display
            else
                for (var index = 0; index < touchPanelDisplaySettings.AllDisplays.Count; index++)
                    allScreens[index].IsTouchScreen = touchPanelDisplaySettings.AllDisplays[index].IsTouchDisplay;

        }

        /// <summary>
        /// Builds the whole multi-board session and returns true on every path that does not throw.
        /// The finally block hides the splash even when window creation throws. Start is also
        /// called again from the Closed handler to rebuild the boards after all of them have
        /// closed.
        /// </summary>
        public virtual bool Start(string CommandLineFilePath, OpenTypes openType, FileTypes fileType)
        {
            LibSHSplashWindow.LibSHSplashWindow.ShowSplashWindow();
            try
            {
                // The app-wide board list is emptied here because CreateTokorotenWindow adds every
                // board to it again under its screen number.
                App.TraceLog.TraceFunc("TokorotenMultiPageController.Start", new object[] { " CommandLineFilePath = ", CommandLineFilePath, " openType =", openType, " fileType =", fileType });
                ((App)Application.Current).whiteBoardList.Clear();

                // A new dictionary on each call, so a restart from the Closed handler does not
                // carry over the closed windows and Add does not meet the old screen keys.
                tokorotenViews = new Dictionary<TokorotenScreen, MainWindow>();


                // The controller has to exist before GetBackupNoteForTokoroten, which reads each
                // backup note's default page through it.
                _notecontroller = SHPenController.GetInstance().CreateNoteController();
                TokorotenBackUpNote = GetBackupNoteForTokoroten();
                // Images and PDFs are not opened as notes here. Like an empty path, they start
                // from a blank note, and the path is still passed on to the board windows below.
                if (string.IsNullOrEmpty(CommandLineFilePath) || fileType == FileTypes.Png || fileType == FileTypes.Jpeg || fileType == FileTypes.Bmp || fileType == FileTypes.Pdf)
                {
                    // create note if file name is empty or Image file or PDF file
                    CreateNote();
                    App.TraceLog.TraceFunc("TokorotenMultiPageController.Start", new object[] { " Note for empty/image/pdf created" });

                }
                else
                {
                    // open file which has been double clicked
                    OpenNote(CommandLineFilePath, fileType, openType);
                }

                App.TraceLog.TraceFunc("TokorotenMultiPageController.Start", new object[] { " Total monitors  = ", allScreens.Count });

                // Only touch screens get a board, and the loop stops once MaxNoOfBoardsInTokoroten
                // windows exist. The screen index i is kept as the board's screen number, so
                // numbers skip non-touch screens. For example, screens 0 and 2 touch and screen 1
                // not give boards numbered 0 and 2.
                for (var i = 0; i < allScreens.Count; i++)
                {
                    if (allScreens[i].IsTouchScreen)
                    {
                        if (tokorotenViews.Count == Constants.MaxNoOfBoardsInTokoroten)
                            break;
                        MainWindow window = null;
                        // The board on screen 0 always receives the command-line path. Boards on
                        // other screens receive it only for Swsx files and an empty path for every
                        // other type. The screen-0 branch runs only when screen 0 itself is a
                        // touch screen.
                        if (i == 0)
                        {

                            window = CreateTokorotenWindow(CommandLineFilePath, openType, fileType, i);

                        }
                        else
                        {
                            if (fileType == FileTypes.Swsx)
                            {

                                window = CreateTokorotenWindow(CommandLineFilePath, openType, fileType, i);


                            }
                            else
                            {

                                window = CreateTokorotenWindow(string.Empty, openType, fileType, i);

                            }

                            // Only the board on screen 0 keeps a taskbar entry. Every other board
                            // is hidden from the taskbar.
                            window.ShowInTaskbar = false;
                        }
                        App.TraceLog.TraceFunc("TokorotenMultiPageController.Start", new object[] { " New View  = ", window.GetHashCode(), " Created ", " Screen No: ", i });
                    }
                }

                CommandLineFilePath = string.Empty;
                // Order matters here. Pages are placed before any board is shown, and the
                // navigation buttons are set only after ShowWindows has shown the boards and
                // activated the current screen, since UpdateSheetNavControlState reads IsActive.
                OpenPagesFromRight();
                ShowWindows();
                UpdateSheetNavControlState();
            }
            finally
            {
                LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
            }
            return true;
        }

        /// <summary>
        /// Opens a note file into the shared controller, passing the fixed size pair 768x768 and
        /// 3840x2160 with horizontal fit. Image and PDF types skip the whole body because Start
        /// already made a blank note for them. An empty file name also does nothing. A failed load
        /// shows a message, drops the controller and falls back to a blank note through CreateNote.
        /// </summary>
        protected void OpenNote(string fileName, FileTypes fileType, OpenTypes openType) // moved to a function for simplicity
        {
            if (fileType != FileTypes.Jpeg && fileType != FileTypes.Png &&
                fileType != FileTypes.Bmp && fileType != FileTypes.Pdf)
            {
                try // if any opening issue is there from cmd line then we need to display open file error rather then a shut down :)
                {
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        // An SHPenException with DBVersionUnknown gets the update-required
                        // message. Every other SHPenException, and any other exception, gets the
                        // invalid-file-format message.
                        try
                        {
                            _notecontroller.OpenNote(fileName, fileType, openType, new Size(768, 768), new Size(3840, 2160), FitTypes.Horizontal, null);
                        }
                        catch (SHPenException ex)
                        {
                            // The splash is hidden before the message box appears, so it does not
                            // stay on screen while the user reads and answers the message.
                            LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();

                            if (ex.ErrorCode == SHPenException.Errors.DBVersionUnknown)
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.UpdateRequired, MessageBoxButton.OK,
                                                MessageBoxImage.Hand, ((App)App.Current).ActiveWindow, -1);
                            else
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK,
                                         MessageBoxImage.Hand, ((App)App.Current).ActiveWindow, -1);
                            _notecontroller = null;

                            CreateNote();
                        }
                        catch (Exception)
                        {
                            LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();

                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK,
                                                MessageBoxImage.Hand, ((App)App.Current).ActiveWindow, -1);
                            _notecontroller = null;
                            CreateNote();
                        }
                    }
                }
                catch (Exception)
                {
                    // Reached only when the recovery path itself throws, for example when
                    // CreateNote fails after a bad file. In that case the application shuts down
                    // instead of showing the error.
                    App.Current.Shutdown();
                }
            }
        }

        /// <summary>
        /// Lays pages out from the right-hand board. Every board first gets PageSetup(-1), then
        /// only the last board gets PageSetup with min(pageCount, boardCount) - 1 and starts
        /// multi-sheet opening. With 5 pages and 3 boards the last board gets index 2. With 2 pages
        /// and 3 boards it gets index 1.
        /// </summary>
        private void OpenPagesFromRight()
        {
            var pages = _notecontroller.GetSortedPages(SortTypes.Ascending);
            // When the controller returns no sorted pages, no board is set up at all.
            if (pages == null)
                return;
            tokorotenViews.Values.ToList().ForEach(p => p.PageSetup(-1));

            // This needs at least one board in tokorotenViews. The last board in board order
            // drives page placement for all of them.
            var windowToOpenPageIn = tokorotenViews.Values.Last();
            if (pages.Count <= tokorotenViews.Values.Count)
                windowToOpenPageIn.PageSetup(pages.Count - 1);
            else
                windowToOpenPageIn.PageSetup(tokorotenViews.Values.Count - 1);
            App.TraceLog.TraceFunc("TokorotenMultiPageController.OpenPagesFromRight", new object[] { " PageSetup for window = ", windowToOpenPageIn.GetHashCode() });
            windowToOpenPageIn.HandleMultiSheetOpenInTokorotenMode(true);

        }

        /// <summary>
        /// Picks the first backed-up note whose default page has a white background, then empties
        /// the app's backup list. A later Start therefore finds no backups and returns null.
        /// </summary>
        protected NoteId GetBackupNoteForTokoroten()
        {
            NoteId noteHasOnlyOnePage = null;
            if (((App)App.Current).BackUpNotes.Count > 0) // if multiple notes were backedup during MB before crash we need to loop through all notes and find the first note with only page
            {
                noteHasOnlyOnePage =
                    ((App)App.Current).BackUpNotes.Where(
                        p => _notecontroller.GetDefaultPageData(p).Background.BackgroundType == BackgroundTypes.White).FirstOrDefault();
                ((App)App.Current).BackUpNotes.Clear();
            }
            // Null when there were no backups or when none had a white background. CreateNote then
            // builds a new note instead of reopening one.
            return noteHasOnlyOnePage;
        }

        /// <summary>
        /// Prepares a one-page template and note data, then either creates a note with one page per
        /// board or reopens the waiting backup note. It can be called from Start or from OpenNote's
        /// error path, and _notecontroller may be null at that point.
        /// </summary>
        protected void CreateNote()
        {
            TokorotenUtilityClass.GetGridLinesVisibility();
            var background = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground);

            // background stream must be loaded only when a note is opened or created in tokoroten mode, otherwise the background for all pages will point to the same stream, and will result in some exceptions.
            PageData pageData = null;
            // In multi-board mode the page matches the primary screen's full bounds in pixels, for
            // example 1920x1080. In any other mode the virtual GetPageData chooses the size.
            if (((App)App.Current).ApplicationMode == App.AppMode.Tokoroten)
            {
                var pageSize = new Size(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
                pageData = new PageData(1, pageSize, background, DateTime.UtcNow.Ticks);
            }
            else
                pageData = GetPageData(background);

            // A configured default background image is used only when its file exists. A missing
            // or empty setting leaves the plain background built above.
            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage) && File.Exists(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
                var image = new BitmapImage();
                using (var fileStream = File.OpenRead(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
                {
                    image.BeginInit();
                    // OnLoad decodes the whole image during EndInit, so the file stream can be
                    // closed right after. Freeze makes the bitmap read-only and usable from other
                    // threads.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = fileStream;
                    image.EndInit();
                    image.Freeze();
                    fileStream.Close();
                    fileStream.Dispose();
                }
                // The page background is replaced by one that keeps the default colour setting and
                // adds the loaded image with the configured fit type.
                pageData.Background = new BackgroundSettingWhite(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackground, App.DefaultSettings.PensoftAppSettings.SheetSettings.FileFitType, image, FileTypes.Jpeg);
            }

            // The new note starts untitled, with empty name and path strings, as an Swsx note
            // whose three timestamps are the current UTC ticks.
            var noteData = new NoteData(string.Empty, 1, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, FileTypes.Swsx, string.Empty);

            var noOfTouchScreens = allScreens.Where(p => p.IsTouchScreen).Count();
            // If the limit were 3, then 4 touch screens would give 3 pages and 1 touch screen
            // would give 1 page. Outside multi-board mode the note always gets one page.
            var numberOfPages = (((App)App.Current).ApplicationMode == App.AppMode.Tokoroten) ? (Math.Min(Constants.MaxNoOfBoardsInTokoroten, noOfTouchScreens)) : 1;
            // A backup note is reopened as it stands, and the new note data built above is not
            // used. A controller cleared after a failed open is rebuilt for either path.
            if (_notecontroller == null)
                _notecontroller = SHPenController.GetInstance().CreateNoteController();
            if (TokorotenBackUpNote == null)
            {
                _notecontroller.CreateNote(noteData, pageData, numberOfPages);
            }
            else
                _notecontroller.OpenNote(TokorotenBackUpNote);
        }

        /// <summary>
        /// Virtual hook for the page size outside multi-board mode. This version takes the size
        /// from TokorotenUtilityClass.GetTokorotenWorkingArea.
        /// </summary>
        public virtual PageData GetPageData(BackgroundSettingWhite background)
        {
            return new PageData(1, TokorotenUtilityClass.GetTokorotenWorkingArea(), background, DateTime.UtcNow.Ticks);
        }



        /// <summary>
        /// Creates the board for one screen index. It positions the window through
        /// TokorotenUtilityClass.GetLocation, sizes it to the working area, hooks its events to
        /// this controller and records it in both tokorotenViews and the app's board list. The
        /// Save/Exit control is then registered as modal, so showing it blocks the other boards.
        /// </summary>
        private MainWindow CreateTokorotenWindow(string CommandLineFilePath, OpenTypes openType, FileTypes fileType, int screenNo)
        {
            App.TraceLog.TraceFunc("TokorotenMultiPageController.CreateTokorotenWindow", new object[] { " CommandLineFilePath  = ", CommandLineFilePath, " openType = ", openType, " fileType = ", fileType, " screenNo = ", screenNo });
            var point = TokorotenUtilityClass.GetLocation(screenNo, ref allScreens);
            var workingArea = TokorotenUtilityClass.GetTokorotenWorkingArea();

            // Every board gets the same note controller, which keeps all pages in one note across
            // the boards.
            var window = new MainWindow(false, CommandLineFilePath, fileType, openType, point, _notecontroller, screenNo);
            // The event is hooked before the window is shown, so its Loaded and Activated events
            // reach mainWindow_TokorotenEvent.
            window.OnTokorotenEventsChanged += mainWindow_TokorotenEvent;
            window.Height = workingArea.Height;
            window.Width = workingArea.Width;
            window.RootGrid.Background = new SolidColorBrush(Colors.LightGray);
            window.HideNotemanagerControls();
            // Finger input mode is switched on only when the settings say not to use an active
            // pen.
            window.drawingCanvas.SetIsFingerOrOther(((App)Application.Current).postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen );

            // Dictionary.Add throws if this screen is already a key, which the new dictionary
            // built in each Start prevents.
            tokorotenViews.Add(allScreens[screenNo], window);
            ((App)Application.Current).whiteBoardList.Add(screenNo, window);

            // SaveExitControl may be null here, and Register_As_Application_Modal ignores a null
            // control.
            Register_As_Application_Modal(window.SaveExitControl);

            return window;

        }

        /// <summary>
        /// Shows the boards in reverse board order, from the last down to the first, and calls
        /// ActivateCurrentScreen only after all of them are visible.
        /// </summary>
        private void ShowWindows()
        {
            App.TraceLog.TraceFunc("TokorotenMultiPageController.ShowWindows", new object[] { " Total windows =", tokorotenViews.Count });
            // The usage entry records the board count, for example "Launch Multi-board with 2
            // monitors".
            if (App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode)
                App.UsageLog.TrackGeneric("Launch Multi-board with " + tokorotenViews.Values.Count + " monitors");
            // The helper window is created before any board is shown. The Closed handler closes it
            // later on reboot, or when the boards are not being rebuilt.
            TokorotenDummyWindow.CreateInstance();
            for (var window = tokorotenViews.Count; window > 0; window--)
            {
                tokorotenViews.Values.ElementAt(window - 1).ShowView();

                App.TraceLog.TraceFunc("TokorotenMultiPageController.ShowWindows", new object[] { " Displaying = ", tokorotenViews.Values.ElementAt(window - 1).GetHashCode() });
            }
            TokorotenUtilityClass.ActivateCurrentScreen();

        }

        /// <summary>
        /// Central handler for events from every board. The sender must be a MainWindow, otherwise
        /// nothing happens. Most cases act on the sending board and then bring the other boards in
        /// line or call UpdateSheetNavControlState.
        /// </summary>
        private void mainWindow_TokorotenEvent(object sender, TokorotenPropertyEventArgs e)
        {

            App.TraceLog.TraceFunc("TokorotenMultiPageController.TokorotenEvent", new object[] { " Sender = ", sender == null ? "Unknown" : (object)sender.GetHashCode(), " Event Selected =", e.SelectedEventType, " Event Generated =", e.EventGenerated });

            var window = sender as MainWindow;
            if (window == null)
                return;

            switch (e.SelectedEventType)
            {
                // Activation refreshes everything that depends on which board is active: note
                // manager, sheet lists, square menu, objects removed elsewhere, eraser size,
                // settings dialog, focus and stylus. It then resets the navigation buttons on
                // every board.
                case TokorotenEventType.Activated:

                    /// Getting PenSoft error if notemanager was pinned after loading settings.
                    window.ShowHideNotemanager();
                    window.ShowSingleRowSheetList();
                    window.ShowFullScreenSheetList();
                    window.HideFullScreenSheetListInOtherWindows();
                    window.SheetNavControlBtnState();
                    window.ShowSquareMenuInActivatedWindow();
                    /// Objects not removed after deleting pages. Also added duplicate removal and selected pageid
                    window.RemovedObjectsFromOtherWindows();
                    /// line thickness changes are not persistance across boards
                    window.RemoveShapeRectangleForOtherWindows();
                    window.UpdateEraserSize(window.multitouchCanvas.GetCurrentScaleFactorX());
                    window.CloseSettingsDialog();
                    window.RetainFocusForSelectedSheets();
                    window.EngaugeStylus();
                    UpdateSheetNavControlState();
                    // Page index details are not refreshed while a message is shown, or while this
                    // board shows its dummy page canvas.
                    if (!Globals.isMessageDisplayed && window.DummyPageCanvas.Visibility != Visibility.Visible)
                        window.UpdatePageIndexDetails();
                    window.ShowPanWindowInActiveWindow();
                    window.ShowOrHideSheetexpansionElements();
                    break;

                // Deactivation refreshes the page index only for a board that has a real opened
                // page, not the dummy canvas.
                case TokorotenEventType.Deactivated:
                    window.HideSquareMenuInDeactivatedWindow();
                    window.HideZoomInSelection();
                    // Issue with Deactivating of live status when saving in Tokoroten mode. For Dummy page - we will not update the page information
                    if (window.DummyPageCanvas.Visibility != Visibility.Visible && window.objectCanvas.IsOpenedPage)
                        window.UpdatePageIndexDetails();
                    break;

                case TokorotenEventType.AddSheet:
                    // The sheet navigation control's add button sends None; the sheet list sends
                    // SheetListEvent.
                    if (e.EventGenerated == TokorotenUserControlType.None)
                    {
                        // Adding is capped at MaxNumberOfSheets pages in the shared note. At the
                        // cap no sheet is added, but menus, eraser size and buttons are still
                        // refreshed below.
                        if (_notecontroller.GetPageCount() < Constants.MaxNumberOfSheets)
                            window.HandleMultiSheetOpenInTokorotenMode(true);
                    }
                    else
                    {
                        // A board showing the dummy canvas adds the new sheet there. A board with
                        // a real page uses AddSheet, subject to the page cap.
                        if (window.DummyPageCanvas.Visibility == Visibility.Visible)
                            window.AddSheetinDummyPage();
                        else if (_notecontroller.GetPageCount() < Constants.MaxNumberOfSheets)
                            window.AddSheet();
                    }
                    window.ZoomOutAllSquareMenu();
                    window.ZoomOutSubMenu();
                    window.UpdateEraserSize(window.multitouchCanvas.GetCurrentScaleFactorX());
                    UpdateSheetNavControlState();
                    break;

                // Ignored while any page is animating, so a second tap cannot start another
                // navigation before the current one finishes.
                case TokorotenEventType.NavigateToNextSheet:
                    if (window.IsAnyPageAnimating())
                        return;
                    window.ZoomOutAllSquareMenu();
                    window.ZoomOutSubMenu();
                    var loadedPages = _notecontroller.GetSortedPages(SortTypes.Ascending);
                    // Nothing moves when this board already shows the last page. With more than
                    // one page, every board steps forward, starting from the last board and ending
                    // with the first.
                    if (window.currentPageId != loadedPages.Last())
                    {
                        if (loadedPages.Count != 1)
                        {
                            for (var win = tokorotenViews.Values.Count; win > 0; win--)
                                tokorotenViews.Values.ToList()[win - 1].NavigateToNext();
                        }
                        else if (loadedPages.Count == 1)
                        {
                            // With a single page, the target board is the sender unless an inner
                            // board (index 1 to count-2) shows a dummy canvas, and the last such
                            // index found wins. That board opens page 0 and every other board
                            // steps forward. Example: 4 boards, sender 0, dummies at 1 and 2, so
                            // the index becomes 1 and then 2, and board 2 opens the page.
                            var indexofCurrentlyHandlingWindow = tokorotenViews.Values.ToList().FindIndex(win => win.Equals(window));
                            for (var i = 1; i < (tokorotenViews.Values.Count) - 1; i++)
                            {
                                if (i != indexofCurrentlyHandlingWindow && tokorotenViews.Values.ToList()[i].DummyPageCanvas.Visibility == Visibility.Visible)
                                    indexofCurrentlyHandlingWindow = i; // opening in first dummy window.
                            }
                            for (var i = 0; i < (tokorotenViews.Values.Count); i++)
                            {
                                var win = tokorotenViews.Values.ToList()[i];
                                if (i == indexofCurrentlyHandlingWindow)
                                    win.OpenPage(loadedPages[0]);
                                else
                                    win.NavigateToNext();
                            }
                        }
                    }
                    window.SheetNavControlBtnState();
                    window.HideNavigationControls();
                    window.UpdateEraserSize(window.multitouchCanvas.GetCurrentScaleFactorX());
                    UpdateSheetNavControlState();
                    // When the note manager is not pinned, it is hidden after navigation, with its
                    // animation flag cleared first.
                    if (!App.IsPinned)
                    {
                        window.PSNoteManager.IsAnimating = false;
                        window.PSNoteManager.HideNoteManager();
                    }
                    window.multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    break;

                // Mirror of next-sheet. Nothing moves when this board shows the first page. With
                // several pages, every board steps back, starting from the first board.
                case TokorotenEventType.NavigateToPreviousSheet:
                    if (window.IsAnyPageAnimating())
                        return;
                    window.ZoomOutAllSquareMenu();
                    window.ZoomOutSubMenu();
                    loadedPages = _notecontroller.GetSortedPages(SortTypes.Ascending);
                    if ((window.currentPageId != loadedPages.First()) && loadedPages != null)
                    {
                        if (loadedPages.Count != 1)
                        {
                            if (window.currentPageId != loadedPages[0])
                            {
                                for (var win = 0; win < tokorotenViews.Values.Count; win++)
                                    tokorotenViews.Values.ToList()[win].NavigateToPrevious();
                            }
                        }
                        else if (loadedPages.Count == 1)
                        {
                            var indexofCurrentlyHandlingWindow = tokorotenViews.Values.ToList().FindIndex(win => win.Equals(window));
                            // For a single page the scan runs from the last board down to index 1,
                            // so the lowest-index dummy board other than the sender wins. Example:
                            // 4 boards, sender 3, dummies at 1 and 2, so the index becomes 2 and
                            // then 1, and board 1 opens page 0.
                            for (var i = tokorotenViews.Values.Count - 1; i > 0; i--)
                            {
                                if (i != indexofCurrentlyHandlingWindow && tokorotenViews.Values.ToList()[i].DummyPageCanvas.Visibility == Visibility.Visible)
                                    indexofCurrentlyHandlingWindow = i; // opening in first dummy window.
                            }
                            for (var i = 0; i < (tokorotenViews.Values.Count); i++)
                            {
                                var win = tokorotenViews.Values.ToList()[i];
                                if (i == indexofCurrentlyHandlingWindow)
                                    win.OpenPage(loadedPages[0]);
                                else
                                    win.NavigateToPrevious();
                            }
                        }
                    }
                    if (window.currentPageId != null)
                        window.DisablePreviousButton();
                    window.SheetNavControlBtnState();
                    window.HideNavigationControls();
                    window.UpdateEraserSize(window.multitouchCanvas.GetCurrentScaleFactorX());
                    UpdateSheetNavControlState();
                    if (!App.IsPinned)
                    {
                        window.PSNoteManager.IsAnimating = false;
                        window.PSNoteManager.HideNoteManager();
                    }
                    window.multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    break;

                // The sender is minimized, and every board except the first in board order is
                // hidden, the sender included when it is not first. A full-screen sheet list on
                // the sender is first switched to hidden mode.
                case TokorotenEventType.Minimize:
                    window.WindowState = WindowState.Minimized;
                    if (window.PSNoteManager.PageThumbnailsControl.IsSheetListFullScreen)
                        window.PSNoteManager.HiddenMode();
                    foreach (var otherWindow in tokorotenViews.Values)
                    {
                        if (tokorotenViews.Values.ToList()[0] != otherWindow)
                        {
                            otherWindow.Visibility = Visibility.Hidden;
                        }
                    }
                    break;

                // A state change on any board brings back every minimized board without activating
                // it. It then copies the sender's window state to all the other boards, so they
                // end in the same state.
                case TokorotenEventType.StateChanged:
                    foreach (var otherWindow in tokorotenViews.Values)
                    {
                        if (otherWindow.WindowState == WindowState.Minimized)
                        {
                            otherWindow.ShowMultiBoard();
                            otherWindow.ShowActivated = false;
                        }
                        if (!otherWindow.Equals(window))
                            otherWindow.WindowState = window.WindowState;
                    }
                    break;

                // Only the first board found with both a visible dummy canvas and a visible
                // Save/Exit control has its dummy canvas hidden. The loop then stops.
                case TokorotenEventType.Closing:
                    foreach (var win in tokorotenViews.Values)
                    {
                        if (win.DummyPageCanvas.Visibility == Visibility.Visible && win.SaveExitControl.Visibility == Visibility.Visible)
                        {
                            win.DummyPageCanvas.Visibility = Visibility.Hidden;
                            break;
                        }
                    }
                    break;

                // Removes the closed board, then closes the rest from a copy of the dictionary,
                // because each Close raises Closed again and removes its own entry from
                // tokorotenViews while the loop runs.
                case TokorotenEventType.Closed:
                    var windowToRemove = tokorotenViews.Where(p => p.Value == window).FirstOrDefault();
                    tokorotenViews.Remove(windowToRemove.Key);
                    // avoiding same procedure of call deactivated and closed event. Hence for each is needed.
                    var tempWindows = new Dictionary<TokorotenScreen, MainWindow>(tokorotenViews);
                    // During a reboot only the helper window is closed. The other boards are not
                    // closed here, and no cleanup or restart follows.
                    if (window.IsRebooting)
                    {
                        TokorotenDummyWindow.CloseDummyHandlerWindow();
                        break;
                    }

                    foreach (var mainWindow in tempWindows.Values)
                    {
                        mainWindow.Close();
                    }


                    // Once no boards remain, cleanup runs. If any note still exists, the pages are
                    // closed and the board's square menu is unregistered, cleared and disposed.
                    // Then multi-board is either restarted through Start or the helper window is
                    // closed.
                    if (tokorotenViews.Count == 0)
                    {
                        if (SHPenController.GetInstance().GetSortedNotes(NoteSortTypes.None).Count() > 0)
                        {
                            window.CloseallPages(true);
                            if (window.localSquareMenu != null && window.localSquareMenu.squareMenuControl != null)
                            {
                                window.UnRegisterSquarMenuAndSubMenus(window.localSquareMenu);
                                window.UnloadAllSubMenus(window.localSquareMenu);
                                window.localSquareMenu.subMenuControlList.Clear();
                                window.localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Clear();
                                window.localSquareMenu.squareMenuControl.Dispose();
                                window.localSquareMenu.Dispose();
                            }

                        }

                        // The closing board's createTokorotenWindows flag requests a restart.
                        // Start is called again with the board's pending file as an import, or
                        // with no file, which gives a blank note.
                        if (window.createTokorotenWindows)
                        {
                            LibSHSplashWindow.LibSHSplashWindow.ShowSplashWindow();
                            if (window.fileToOpen != string.Empty)
                                Start(window.fileToOpen, OpenTypes.Import, window.fileTypeToOpen);
                            else
                                Start(string.Empty, OpenTypes.None, FileTypes.Unknown);// open tokoroten
                        }
                        else
                            TokorotenDummyWindow.CloseDummyHandlerWindow();
                        CustomSettings customSettings = ((App)Application.Current).CustomSettingsData;
                        // Open-note cleanup is skipped only when the settings ask to confirm
                        // discards and neither data removal nor a restart is requested. Since &&
                        // binds tighter than ||, the test reads !Confirm || (Confirm && Remove) ||
                        // restart.
                        if (!customSettings.ConfirmToSaveDiscarded || (customSettings.ConfirmToSaveDiscarded && customSettings.IsDataToBeRemoved || window.createTokorotenWindows))
                            window.DoCleanupTaskforOpenNote();
                    }
                    window.createNewWindow = false;
                    break;

                // A newly loaded board sizes itself, hides its navigation controls and refreshes
                // its dummy indicator and its pan preview of the current page.
                case TokorotenEventType.Loaded:
                    window.DisablePreviousButton();

                    window.SetTokorotenWindowSize();
                    window.HideNavigationControls();
                    window.UpdateDummyIndicatorForTokoroten();
                    window.panWindowCtrl.UpdateSheetExpansionWindowPanImage(window.objectCanvas.GetPagePreview());
                    break;

                // Opening settings registers the settings dialog as modal, which blocks the other
                // boards while it shows. It also disables the overlay, sheet-size, last-state and
                // board-count settings.
                case TokorotenEventType.LoadSettings:
                    window.CheckForIsSheetListOpen();
                    window.ShowSettingsDialog();
                    Register_As_Application_Modal(window.penSoftSettings);
                    window.HideAllSubmenuControls();
                    window.DisableOverlayFeature();
                    window.DisableSheetSizeChangeFeature();
                    window.DisableWhiteBoardLastState();
                    window.DisableMaxNumberOfWhiteBoardsFeature();
                    break;

                case TokorotenEventType.SettingsChanged:
                    window.UpdateSettings();
                    break;

                // After a duplicate or paste, the board reruns multi-sheet placement while the
                // note has at most MaxNumberOfSheets pages. It then refreshes thumbnails and
                // navigation buttons.
                case TokorotenEventType.DuplicatePage:
                case TokorotenEventType.PastePage:
                    var pagesinNote = _notecontroller.GetPageCount();
                    if (pagesinNote <= Constants.MaxNumberOfSheets)
                        window.HandleMultiSheetOpenInTokorotenMode(true);
                    window.UpdateSheetThumbnailCollection();
                    UpdateSheetNavControlState();
                    break;

                case TokorotenEventType.ClassicMenuNavigation:
                    window.ClassicMenuNavigation();
                    break;

                case TokorotenEventType.FloatingMenuSwitching:
                    window.SwitchFloatingMenu();
                    break;

                // Cancelling a save clears every board's restart flag, so a later close does not
                // call Start. It also hides the dummy canvas on other boards whose current page is
                // valid.
                case TokorotenEventType.SaveCancelled:
                    foreach (var win in tokorotenViews.Values)
                    {
                        win.createTokorotenWindows = false;
                        if (win != window && win.IsCurrentPageValid(win.currentPageId))
                            win.DummyPageCanvas.Visibility = Visibility.Hidden;
                    }
                    break;

                // Copies the sender's opened file path and save type to every other board, so all
                // boards save to the same target.
                case TokorotenEventType.SaveFileInformation:
                    foreach (var win in tokorotenViews.Values)
                    {
                        if (!window.Equals(win))
                            win.SetOpenedFileInformation(window.openedfilePath, window.saveFileType);
                    }
                    break;

                // Engage and disengage are applied to all boards, sender included, through the two
                // helpers further below.
                case TokorotenEventType.EngaugeStylus:
                    EngaugeStylusForOtherBoards();
                    break;

                case TokorotenEventType.DisEngaugeStylus:
                    DisEngaugeStylusForOtherBoards();
                    break;
            }

        }

        /// <summary>
        /// Sets navigation-control visibility on every board from three facts: whether the board is
        /// active, whether it shows the dummy page canvas, and its index relative to the first
        /// board with a valid page. Active dummy boards get previous, next and add buttons by
        /// position and note size. Any inactive board whose control is visible ends with add,
        /// previous and next collapsed.
        /// </summary>
        public static void UpdateSheetNavControlState()
        {

            tokorotenViews.Values.ToList().ForEach(tokorotenWin =>
                {
                    // FindIndex returns -1 when no board has a valid page. No board index is then
                    // below it, so the before-first-page branches are skipped.
                    var indexofFirstVisiblePage = tokorotenViews.Values.ToList().FindIndex(win => win.IsCurrentPageValid(win.currentPageId));
                    if (tokorotenWin.IsActive && tokorotenWin.DummyPageCanvas.Visibility == Visibility.Visible)
                    {
                        tokorotenWin.sheetNavigationControl.Visibility = Visibility.Visible;
                        tokorotenWin.ClassicMenuNavigationButton.Visibility = Visibility.Collapsed;
                        var currentlyHandlingWindow = tokorotenViews.Values.ToList().FindIndex(win => win.Equals(tokorotenWin));
                        // A dummy board to the left of the first real page offers only Next.
                        // Example: boards 0 to 2, first valid page on board 2, active dummy board
                        // 1, giving previous off, add hidden and next shown.
                        if (currentlyHandlingWindow < indexofFirstVisiblePage)
                        {
                            tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(false);
                            tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
                            tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Visible;
                        }
                        else if (currentlyHandlingWindow == 0)
                            tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(false);
                        else if (_notecontroller.GetPageCount() == Constants.MaxNumberOfSheets)
                        {
                            // With the note full at MaxNumberOfSheets pages, an active dummy board
                            // can go back, while its next button is shown but disabled and add is
                            // hidden.
                            tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(true);
                            tokorotenWin.sheetNavigationControl.SetNextSheetTokorotenButtonState(false);
                            tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Visible;
                            tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
                            // hide add sheet
                        }
                        else if (_notecontroller.GetPageCount() == Constants.MaxNumberOfSheets - 1)
                        {
                            // if dummy windows were cretated before lastly filled window.
                            if (currentlyHandlingWindow == indexofFirstVisiblePage + 1)
                            {
                                // One page below the limit, a dummy board right after the first
                                // real page offers Previous and Add but not Next.
                                tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(true);
                                tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Visible;
                                tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
                            }

                            // if lastly filled window is with normal dummy window
                            else if (tokorotenViews.Count == currentlyHandlingWindow + 1)
                            {
                                // On the last board the choice depends on its left neighbour. A
                                // dummy neighbour gives a disabled Next, and a real page gives
                                // Add.
                                if (tokorotenViews.Values.ElementAt(currentlyHandlingWindow - 1).DummyPageCanvas.Visibility == Visibility.Visible)
                                {
                                    tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(true);
                                    tokorotenWin.sheetNavigationControl.SetNextSheetTokorotenButtonState(false);
                                    tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Visible;
                                    tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(true);
                                    tokorotenWin.sheetNavigationControl.SetNextSheetTokorotenButtonState(false);
                                    tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
                                    tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Visible;
                                }
                            }
                        }
                        else
                        {
                            // In every other case below the limit, an active dummy board offers
                            // Previous and Add.
                            tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(true);
                            tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Visible;
                            tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (!tokorotenWin.IsActive && tokorotenWin.DummyPageCanvas.Visibility == Visibility.Visible)
                    {
                        // Inactive dummy boards never show the classic-menu button. A first board
                        // left of the first real page gets previous off, add hidden and next
                        // shown.
                        tokorotenWin.ClassicMenuNavigationButton.Visibility = Visibility.Collapsed;
                        var currentlyHandlingWindow = tokorotenViews.Values.ToList().FindIndex(win => win.Equals(tokorotenWin));
                        if (currentlyHandlingWindow < indexofFirstVisiblePage)
                        {
                            tokorotenWin.sheetNavigationControl.SetPreviousSheetButtonState(false);

                            if (currentlyHandlingWindow == 0)
                            {
                                tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
                                tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Visible;
                            }
                        }
                    }

                    // Only a Collapsed dummy canvas counts here, so a canvas set to Hidden
                    // elsewhere skips this block. The active board shows the classic navigation
                    // button only in classic menu style, and hides the sheet control while the
                    // note manager is pinned.
                    if (tokorotenWin.IsActive && (Visibility.Collapsed == tokorotenWin.DummyPageCanvas.Visibility))
                    {
                        if ((MenuStyle.ClassicMenu == App.DefaultSettings.PensoftAppSettings.MenuStyle))
                        {
                            tokorotenWin.ClassicMenuNavigationButton.Visibility = Visibility.Visible;
                        }
                        if (App.IsPinned)
                        {
                            tokorotenWin.sheetNavigationControl.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            tokorotenWin.sheetNavigationControl.Visibility = Visibility.Visible;
                        }
                        tokorotenWin.multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    }

                    if (!tokorotenWin.IsActive && tokorotenWin.DummyPageCanvas.Visibility == Visibility.Visible)
                    {
                        tokorotenWin.sheetNavigationControl.LblPageIndex.Visibility = Visibility.Collapsed;
                        tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
                    }
                    else if (!tokorotenWin.IsActive && tokorotenWin.DummyPageCanvas.Visibility != Visibility.Visible)
                    {
                        // Inactive boards with a real page always show the control and its page
                        // label, and the block just below then collapses their buttons.
                        tokorotenWin.sheetNavigationControl.Visibility = Visibility.Visible;
                        tokorotenWin.sheetNavigationControl.LblPageIndex.Visibility = Visibility.Visible;
                        tokorotenWin.multitouchCanvas.UpdateMainWindowSheetExpansionBtn();
                    }
                    if (!tokorotenWin.IsActive &&
                        tokorotenWin.sheetNavigationControl.Visibility == Visibility.Visible)
                    {
                        if (tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility == Visibility.Visible)
                        {
                            tokorotenWin.sheetNavigationControl.AddSheet_Button.Visibility = Visibility.Collapsed;
                        }
                        if (tokorotenWin.sheetNavigationControl.PreviousSheet_Button.Visibility == Visibility.Visible)
                        {
                            tokorotenWin.sheetNavigationControl.PreviousSheet_Button.Visibility = Visibility.Collapsed;
                        }
                        if (tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility == Visibility.Visible)
                        {
                            tokorotenWin.sheetNavigationControl.NextSheet_Button.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Engages the stylus on every board whose dynamic renderer exists and is disabled. Boards
        /// without a renderer are skipped.
        /// </summary>
        internal void EngaugeStylusForOtherBoards()
        {
            foreach (var winEvent in tokorotenViews.Values)
            {
                if (winEvent.inputdynamicRenderer != null && !winEvent.inputdynamicRenderer.Enabled)
                {
                    winEvent.EngaugeStylus();
                }
            }
        }

        /// <summary>
        /// Disengages the stylus on every board whose dynamic renderer exists and is enabled.
        /// </summary>
        internal void DisEngaugeStylusForOtherBoards()
        {
            foreach (var otherWindow in tokorotenViews.Values)
            {
                if (otherWindow.inputdynamicRenderer != null && otherWindow.inputdynamicRenderer.Enabled)
                {
                    otherWindow.DisEngaugeStylus();
                }
            }
        }

        /// <summary>
        /// Virtual hook that returns the point (0,0).
        /// </summary>
        public virtual Point GetLocation(int screenNo, ref List<TokorotenScreen> allScreens)
        {
            return new Point();
        }

        /// <summary>
        /// Virtual hook that returns a 0x0 size.
        /// </summary>
        public virtual Size GetTokorotenWorkingArea()
        {
            return new Size();
        }

        /// <summary>
        /// Registers a control only once. Later visibility changes switch blocking on and off, and
        /// Unloaded drops the registration. EnterModelControl runs at once, so a control that is
        /// already visible blocks immediately.
        /// </summary>
        internal void Register_As_Application_Modal(FrameworkElement userControl)
        {
            if (userControl != null && !registeredUserControls.Contains(userControl))
            {
                registeredUserControls.Add(userControl);
                userControl.IsVisibleChanged += userControl_IsVisibleChanged;
                userControl.Unloaded += userControl_Unloaded;
                EnterModelControl(userControl);
            }
        }

        /// <summary>
        /// Drops the registration and both handlers, so registering the same control after it loads
        /// again subscribes it afresh.
        /// </summary>
        internal void userControl_Unloaded(object sender, RoutedEventArgs e)
        {
            var userControl = (FrameworkElement)sender;
            if (userControl != null)
            {
                registeredUserControls.Remove(userControl);
                userControl.IsVisibleChanged -= userControl_IsVisibleChanged;
                userControl.Unloaded -= userControl_Unloaded;
            }
        }

        /// <summary>
        /// A method which blocks UI for all other boards whenever a user control is visible on any one of the boards. User control will remain visible and blocking UI for other boards until the control is hidden.
        /// </summary>
        /// <param name="userControl"></param>
        public virtual void EnterModelControl(FrameworkElement userControl)
        {
            // Does nothing unless the control is inside a window and is visible right now.
            var currentWindow = (MainWindow)Window.GetWindow(userControl);
            if (currentWindow != null && userControl.Visibility == Visibility.Visible)
            {
                // If any other board is already disabled, blocking is taken as already in place
                // and the method returns without changing anything.
                var someOtherPopupModalIsDisplayed = false;
                for (int i = 0; i < tokorotenViews.Values.Count; i++)
                {
                    var otherWindow = tokorotenViews.Values.ElementAt(i);
                    if (otherWindow != currentWindow && otherWindow != null && !otherWindow.IsEnabled) // if user control is enabled in one more board, then blocking should not be performed for any other boards.
                    {
                        someOtherPopupModalIsDisplayed = true;
                        break;
                    }
                }
                if (someOtherPopupModalIsDisplayed == true)
                    return;
                // Other boards are disabled as whole windows, while the owning board stays enabled
                // and loses only its drawing canvas, note manager and sheet navigation. Each
                // board, owner included, is unsubscribed from Touch.FrameReported.
                for (int i = 0; i < tokorotenViews.Values.Count; i++)
                {
                    var otherWindow = tokorotenViews.Values.ElementAt(i);
                    if (otherWindow != null)
                    {
                        if (otherWindow != currentWindow) // Blocking UI for all other boards
                        {
                            otherWindow.IsEnabled = false; // Blocking UI for all other boards apart from the board in which the user control is currently displayed.
                        }
                        else
                        {
                            otherWindow.drawingCanvas.IsEnabled = false; // Disabling drawing canvas in the notebook in which control is displayed.
                        }
                    }

                    Touch.FrameReported -= otherWindow.Touch_FrameReported;
                }
                currentWindow.PSNoteManager.IsEnabled = false; // Disabling Notemanager.
                currentWindow.sheetNavigationControl.IsEnabled = false; // Disabling Sheetmanager
            }
        }

        /// <summary>
        /// A method which unblocks UI for all other boards whenever a user control is hidden on any one of the boards.
        /// </summary>
        /// <param name="userControl"></param>
        public virtual void ExitFromModelControl(FrameworkElement userControl)
        {
            // Runs only when the control is not visible. Every disabled board is enabled again,
            // boards still enabled (such as the owner) get their drawing canvas back, and each
            // board is subscribed to Touch.FrameReported again.
            var currentWindow = (MainWindow)Window.GetWindow(userControl);
            if (currentWindow != null && userControl.Visibility != Visibility.Visible)
            {
                for (int i = 0; i < tokorotenViews.Values.Count; i++)
                {
                    var otherWindow = tokorotenViews.Values.ElementAt(i);
                    if (otherWindow != null)
                    {
                        if (!otherWindow.IsEnabled) // UI was blocked for this board
                        {
                            otherWindow.IsEnabled = true;
                        }
                        else
                        {
                            otherWindow.drawingCanvas.IsEnabled = true;
                        }

                        Touch.FrameReported += otherWindow.Touch_FrameReported;
                    }
                }
                // The owning board then restores its drawing operations and its sheet-navigation
                // button states.
                currentWindow.DisableDrawingCanvasOperation(false);
                currentWindow.SheetNavControlBtnState();
            }
        }

        /// <summary>
        /// Acts only on a real change. Becoming visible blocks the other boards, and becoming
        /// hidden unblocks them.
        /// </summary>
        internal void userControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var userControl = (FrameworkElement)sender;
            if (userControl != null && e.OldValue != e.NewValue)
            {
                if ((bool)e.NewValue)
                    EnterModelControl(userControl);
                else
                    ExitFromModelControl(userControl);
            }
        }

    }
}
