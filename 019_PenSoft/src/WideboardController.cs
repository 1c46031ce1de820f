/*
 * A TokorotenMultipageController for wide-board mode. The constructor gets a note controller from
 * the SHPenController singleton and switches the App to WideBoard mode. Start shows a splash sized
 * to the monitor count, resets the shared tokorotenViews dictionary, loads a backup note and
 * creates or opens a note. It then builds one WideboardWindow covering the computed working area
 * and shows it. EnterModelControl and ExitFromModelControl bracket the quit/save dialog: entering
 * positions the dialog and detaches touch and canvas input, and exiting reattaches them.
 */
using System;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Input;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using ConfigureTouchPanels;
using Sharp.RenbeTix.SHPenData.Types;
using LibSHSplashWindowAlias = LibSHSplashWindow.LibSHSplashWindow;

namespace PenSoft
{
    public class WideboardController : TokorotenMultipageController
    {
        public WideboardController()
        {
            _notecontroller = SHPenController.GetInstance().CreateNoteController();
            ((App)System.Windows.Application.Current).ApplicationMode = App.AppMode.WideBoard;
        }

        public override bool Start(string CommandLineFilePath, OpenTypes openType, FileTypes fileType)
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            var monitorCount = TokorotenUtilityClass.GetWideBoardMonitorsCount();
            // The splash width is the monitor count times WIDEBOARDWIDTH, divided by the scaling
            // factor. This reverses the factor that GetWideBoardMonitorsCount multiplied in.
            LibSHSplashWindowAlias.ShowSplashWindow(monitorCount, (int)((App.WIDEBOARDWIDTH * monitorCount) / scalingFactor.X), (int)(App.WIDEBOARDHEIGHT / scalingFactor.Y));
            try
            {
                TokorotenMultipageController.tokorotenViews = new Dictionary<TokorotenScreen, MainWindow>();
                TokorotenBackUpNote = GetBackupNoteForTokoroten();
                // An empty path, a PDF or an image type starts a fresh note. Any other file type
                // is opened as a note here.
                if (string.IsNullOrEmpty(CommandLineFilePath) || fileType == FileTypes.Pdf || (fileType == FileTypes.Bmp || fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Tiff))
                {
                    CreateNote();
                }
                else
                {
                    OpenNote(CommandLineFilePath, fileType, openType);
                }

                MainWindow wideboardWindow = null;

                // Only PDF and image types pass the path into the window. For other types the note
                // was already opened above, so the window gets an empty string.
                if (fileType != FileTypes.Pdf && !(fileType == FileTypes.Bmp || fileType == FileTypes.Jpeg || fileType == FileTypes.Png || fileType == FileTypes.Tiff))
                {
                    wideboardWindow = CreateWideBoardWindow(string.Empty, openType, fileType);
                }
                else
                {
                    wideboardWindow = CreateWideBoardWindow(CommandLineFilePath, openType, fileType);
                }
                // fileName and the opened-file information always get the original command-line
                // path, whichever branch built the window.
                wideboardWindow.fileName = CommandLineFilePath;

                wideboardWindow.SetOpenedFileInformation(CommandLineFilePath, fileType);
                // This clears only the local parameter. The caller's string is unaffected.
                CommandLineFilePath = string.Empty;
                wideboardWindow.Show();
            }
            finally
            {
                // The splash is hidden even if any step throws. The exception still propagates, so
                // true is returned only after the window has been shown.
                LibSHSplashWindowAlias.HideSplashWindow();
            }
            return true;
        }

        public MainWindow CreateWideBoardWindow(string CommandLineFilePath, OpenTypes openType, FileTypes fileType, int screenNo = 0)
        {
            // The location comes from the inherited allScreens list at screenNo. The size is the
            // multi-monitor area from the override below, not a single screen.
            Point location = GetLocation(screenNo, ref allScreens);
            var sizeTokorotenDesk = GetTokorotenWorkingArea();
            App.UsageLog.TrackGeneric("Launch Wide-board with " + TokorotenUtilityClass.GetWideBoardMonitorsCount() + " monitors");
            var window = new WideboardWindow(false, CommandLineFilePath, fileType, openType, location, _notecontroller, sizeTokorotenDesk);
            window.Width = sizeTokorotenDesk.Width;
            window.Height = sizeTokorotenDesk.Height;
            window.HideNotemanagerControls();
            // Only the first window registers under key 0. A later window leaves the existing
            // entry in place.
            if (!((App)System.Windows.Application.Current).whiteBoardList.ContainsKey(0))
            {
                ((App)System.Windows.Application.Current).whiteBoardList.Add(0, window);
            }

            Register_As_Application_Modal(window.SaveExitControl);
            return window;
        }

        public override PageData GetPageData(BackgroundSettingWhite background)
        {
            // Always builds page 1, sized to the wide-board area and stamped with the current UTC
            // ticks.
            return new PageData(1, GetTokorotenWorkingArea(), background, System.DateTime.UtcNow.Ticks);
        }

        public override Point GetLocation(int screenNo, ref List<TokorotenScreen> allScreens)
        {
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            return new Point(allScreens[screenNo].Screen.Bounds.X * scalingFactor.X,
                             allScreens[screenNo].Screen.Bounds.Y * scalingFactor.Y);
        }

        /// <summary>
        /// Same sizing as TokorotenUtilityClass.GetWideBoardWorkingArea.
        /// </summary>
        public override System.Windows.Size GetTokorotenWorkingArea()
        {
            // For 3 screens with a 1920-wide primary at factor 1.0, the result is 5760 wide. In
            // the fallback branch the height is the same value that the 2- and 3-screen branches
            // compute.
            var scalingFactor = Globals.GetCurrentScalingFactorForDPI();
            List<TokorotenScreen> lstAllScreen = TokorotenUtilityClass.GetSortedScreenLayout();
            var screen = Screen.PrimaryScreen;
            if (screen != null)
            {
                var width = screen.Bounds.Width * scalingFactor.X;
                var height = screen.Bounds.Height * scalingFactor.Y;
                var wideBoardSize = new System.Windows.Size(width, height);
                if (lstAllScreen.Count == 2)
                {
                    return new System.Windows.Size(wideBoardSize.Width * 2, Screen.PrimaryScreen.Bounds.Height * scalingFactor.Y);
                }
                else if (lstAllScreen.Count == 3)
                {
                    return new System.Windows.Size(wideBoardSize.Width * 3, Screen.PrimaryScreen.Bounds.Height * scalingFactor.Y);
                }
                else
                {
                    return new System.Windows.Size(wideBoardSize.Width, wideBoardSize.Height);
                }
            }
            return new System.Windows.Size();
        }
        public override void EnterModelControl(FrameworkElement userControl)
        {
            var window = (MainWindow)System.Windows.Window.GetWindow(userControl);
            if (window != null)
            {
                // This acts only while the dialog is visible. The cast to QuitSaveDialog throws
                // for any other kind of control.
                if (userControl.Visibility == Visibility.Visible)
                {
                    ((QuitSaveDialog)userControl).MainBorder.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    // The note manager's left margin is converted by the scaling factor, then half
                    // the gap between one scaled WIDEBOARDWIDTH and the dialog width is added,
                    // which centres the dialog in that band. For example, a band of 1000, a dialog
                    // of 600, a margin of 2000 and a factor of 1 give 2000 + 200 = 2200. Math.Abs
                    // keeps the offset non-negative when the dialog is wider than the band.
                    var left = window.PSNoteManager.Margin.Left / Globals.GetCurrentScalingFactor().X
                        + Math.Abs(App.WIDEBOARDWIDTH / Globals.GetCurrentScalingFactor().X - window.SaveExitControl.MainBorder.Width) / 2;
                    ((QuitSaveDialog)userControl).MainBorder.Margin = new Thickness(left, 0, 0, 0);
                    window.DisableDrawingCanvasOperation(true);
                    // Detaching the touch handler must be paired with the re-attach in
                    // ExitFromModelControl. Each extra Exit call subscribes the handler one more
                    // time.
                    Touch.FrameReported -= window.Touch_FrameReported;
                }
            }
        }

        public override void ExitFromModelControl(FrameworkElement userControl)
        {
            var window = (MainWindow)System.Windows.Window.GetWindow(userControl);
            if (window != null)
            {
                // Input is restored only once the dialog is no longer visible. The sheet
                // navigation buttons are then refreshed for the current state.
                if (userControl.Visibility != Visibility.Visible)
                {
                    Touch.FrameReported += window.Touch_FrameReported;
                    window.DisableDrawingCanvasOperation(false);
                    window.SheetNavControlBtnState();
                }
            }
        }
    }
}
