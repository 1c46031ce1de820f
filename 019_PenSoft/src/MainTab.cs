/*
 * Handles the settings tab for its load, validation and saving. On load it copies
 * App.DefaultSettings into the shared currentSettings and shows or hides controls by culture, 4K
 * menu size, application mode and window transparency. SaveAndExitSettings checks the grid
 * spacing, moves control values into currentSettings and marks square-menu buttons so they select
 * their tool on the first click. It then either restarts the application through a rebooter
 * process or saves and raises OnSettingsChanged. The static helpers write currentSettings and
 * App.DefaultSettings, so the restart path calls them in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft 
{
    public partial class MainTab : System.Windows.Controls.UserControl
    {
        // The tools of the Default tab: after their defaults are saved, their square-menu button
        // selects the tool again on the first click instead of opening its submenu.
        private List<SquareMenu.SquareMenuMode> lstSubMenuControlsMode = new List<SquareMenu.SquareMenuMode>
        {
            SquareMenu.SquareMenuMode.PenMode, SquareMenu.SquareMenuMode.EraseMode, SquareMenu.SquareMenuMode.TextMode,
            SquareMenu.SquareMenuMode.ShapeMode, SquareMenu.SquareMenuMode.PointSelect, SquareMenu.SquareMenuMode.RectSelect,
            SquareMenu.SquareMenuMode.LassoSelect, SquareMenu.SquareMenuMode.StickyNoteMode
        };
        /// <summary>
        /// One instance is reused on every save: its UpdatedSettings and IsCancel are overwritten
        /// before OnSettingsChanged is raised.
        /// </summary>
        public SettingsChangedEventArgs NewSettings = new SettingsChangedEventArgs();
        private int gridSpacing;
        private int captureInterval;
        private int screencapturedelay;
        public bool ISCUDResetNotExecuted;
        private SelectionDefaultSettingsSubmenuControl selectionDefaultControl;
        private ShapeDefaultSettingsSubmenuControl shapeDefaultControl;
        private StickyNoteDefaultSettingsSubMenuControl stickyNoteDefaultControl;
        private ObservableCollection<SheetBgColorButton> SheetBackgroundColorItems;
        /// <summary>
        /// When this is true at save time, SaveAndExitSettings takes the restart path and clears it
        /// again.
        /// </summary>
        private bool IsActiveModeChanged;
        private Point currentMarkerPoint;


        public event EventHandler<SettingsChangedEventArgs> OnSettingsChanged;

        /// <summary>
        /// Passes true to ChangeMenuAvailability whenever the tab is collapsed or hidden, so hiding
        /// the tab in SaveAndExitSettings also triggers this handler.
        /// </summary>
        private void MainTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((MainWindow)Window.GetWindow(this)).ChangeMenuAvailability(Visibility == Visibility.Collapsed || Visibility == Visibility.Hidden);
        }

        private void InitializeDefaultValues()
        {
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string aboutText = string.Format(PenSoft.Properties.Resources.ResourceManager.GetString("Abouttextone"), version);
            txtAbout.Text = aboutText;
            using (Stream licenseStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("PenSoft.Resources.LicenseInfo.txt"))
            using (new StreamReader(licenseStream))
            {
            }
            // tempPostApplySettings starts as a copy of the application's post-apply settings, and
            // SaveAndExitSettings refreshes it after each save.
            tempPostApplySettings = new PostApplySettings(((App)Application.Current).postApplySettings);
            EnableDisableLanguageTab();
            SpecificLanguageRegistryCheck();
            UpdaterIsAvailableCheck();
        }

        private void SpecificLanguageRegistryCheck()
        {
            // Reads an HKLM registry value named ExtLang; a missing or empty value leaves the
            // Polish option hidden.
            string extLanguage = Globals.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "ExtLang");
            if (!string.IsNullOrEmpty(extLanguage))
            {
                // The comparison lowercases the value first, so "PL-PL" and "pl-pl" both reveal
                // the Polish radio button.
                if (extLanguage.ToLower() == "pl-pl")
                {
                    rdPolish.Visibility = Visibility.Visible;
                }
            }
        }

        private void UpdaterIsAvailableCheck()
        {
            // Both updater radio buttons are disabled and an info label is shown when no updater
            // is installed (App leaves CheckUpdater at None then).
            rdUseCheckUpdaterOFF.IsEnabled = currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None;
            rdUseCheckUpdaterON.IsEnabled = currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None;
            if (currentSettings.PensoftAppSettings.CheckUpdater == DownloaderState.None)
            {
                lblCheckUpdaterInfo.Visibility = Visibility.Visible;
            }
        }

        private void SaveAndExitSettings()
        {
            // Popups are closed before validation, so they are gone even when validation fails and
            // the method returns early.
            CloseAllPopUps();
            if (!ValidateSettings())
            {
                return;
            }

            // The radio button turns off scaling down huge images, so checking it sets
            // UnlimitImageSize to true; any other state, including null, sets it to false.
            if (rdScaledownhugeimageOFF.IsChecked == true)
            {
                currentSettings.PensoftAppSettings.UnlimitImageSize = true;
            }
            else
            {
                currentSettings.PensoftAppSettings.UnlimitImageSize = false;
            }
            // These values come from fields that the view updates; on a grid spacing failure
            // ValidateSettings resets gridSpacing to 80 before the early return.
            currentSettings.PensoftAppSettings.GridLineSpacing = gridSpacing;
            currentSettings.PensoftAppSettings.CaptureInterval = captureInterval;
            currentSettings.PensoftAppSettings.ScreenCaptureDelay = screencapturedelay;
            currentSettings.PensoftAppSettings.MenuStyle = ((App)Application.Current).postApplySettings.MenuStyle;
            // When recent folders are not displayed, all three dialog histories are cleared and
            // are given one shared empty collection instance.
            if (!currentSettings.PensoftAppSettings.DisplayRecentFolder)
            {
                Collection<string> emptyHistory = new Collection<string>();
                currentSettings.PensoftAppSettings.CustomDialogLocalHistory = emptyHistory;
                currentSettings.PensoftAppSettings.CustomDialogDcoHistory = emptyHistory;
                currentSettings.PensoftAppSettings.CustomDialogUSBHistory = emptyHistory;
            }

            // The updater choice is written only when an updater exists. A None state is
            // never overwritten by the radio buttons.
            if (rdUseCheckUpdaterOFF.IsChecked == true && currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None)
            {
                currentSettings.PensoftAppSettings.CheckUpdater = DownloaderState.Off;
            }
            else if (rdUseCheckUpdaterON.IsChecked == true && currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None)
            {
                currentSettings.PensoftAppSettings.CheckUpdater = DownloaderState.On;
            }

            SaveExternalApp(false);
            tempPostApplySettings = GetTempPostApplySettings(((App)Application.Current).postApplySettings);
            // IsChecked.Value requires the checkbox to hold true or false; a null (indeterminate)
            // state would throw here.
            currentSettings.PensoftAppSettings.UseIndividualPenSettings = EachPenSettingsCheck.IsChecked.Value;

            // With a single square menu only the main window's local menu is updated; otherwise
            // every square menu in App.squareMenuList is walked.
            if (((App)Application.Current).OnlyOneSquareMenu)
            {
                (Window.GetWindow(this) as MainWindow).localSquareMenu.squareMenuControl.SquareMenuButtonAssignmentList.Values.ToList().ForEach(subMenuCtrl =>
                {
                    if (lstSubMenuControlsMode.Contains(subMenuCtrl.SubmenuSquareMenuMode))
                    {
                        subMenuCtrl.ShowSubmenuOnFirstClick = false;
                    }
                });
            }
            else
            {
                ((App)Application.Current).squareMenuList.Values.ToList().ForEach(sqrMenuItem =>
                {
                    sqrMenuItem.squareMenuControl.SquareMenuButtonAssignmentList.Values.ToList().ForEach(subMenuItem =>
                    {
                        if (lstSubMenuControlsMode.Contains(subMenuItem.SubmenuSquareMenuMode))
                        {
                            subMenuItem.ShowSubmenuOnFirstClick = false;
                        }
                    });
                });
            }

            // The tab is hidden before any restart prompt, so the message box appears over the
            // main window rather than over the settings.
            Visibility = Visibility.Collapsed;
            bool isRestarting = false;
            if (IsActiveModeChanged)
            {
                IsActiveModeChanged = false;
                MessageBoxResult result = MessageBoxResult.Yes;
                // Without the confirmation setting, result stays Yes and the restart goes ahead
                // without asking.
                if (currentSettings.PensoftAppSettings.ConfirmBeforeRebootWithChangingTouchPen)
                {
                    result = Globals.ShowPensoftMessage(PenSoft.Properties.Resources.SettingsNeedRestart + "\n" + PenSoft.Properties.Resources.ConfirmToRestart, MessageBoxButton.YesNo, MessageBoxImage.Asterisk, ((App)Application.Current).ActiveWindow, -1d);
                }
                if (result == MessageBoxResult.Yes)
                {
                    try
                    {
                        // On a 4K screen the default floating menu position is scaled by the menu
                        // size, e.g. (100, 50) with Large becomes (200, 100) and with Medium
                        // becomes (150, 75).
                        if (Globals.CheckIs4KResolution())
                        {
                            Point menuPosition = new Point(App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.X, App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition.Y);
                            switch (((App)Application.Current).ActualMenuSize4k)
                            {
                                case MenuSize4K.Large:
                                    menuPosition.X *= 2d;
                                    menuPosition.Y *= 2d;
                                    break;
                                case MenuSize4K.Medium:
                                    menuPosition.X *= 1.5;
                                    menuPosition.Y *= 1.5;
                                    break;
                                case MenuSize4K.Small:
                                default:
                                    menuPosition.X *= 1d;
                                    menuPosition.Y *= 1d;
                                    break;
                            }
                            // The scaled position is written to both the defaults and
                            // currentSettings so that the saved file and the in-memory defaults
                            // agree.
                            App.DefaultSettings.PensoftAppSettings.classicMenuFloatingPosition = menuPosition;
                            currentSettings.PensoftAppSettings.classicMenuFloatingPosition = menuPosition;
                        }
                        // The order matters: touch pen settings are copied into the defaults
                        // first, then the thumbnail is saved, window geometry is captured,
                        // settings are written, and only then is the rebooter launched.
                        SaveTouchPenModeSettingsBeforeRestart();
                        MainWindow mainWindow = Window.GetWindow(this) as MainWindow;
                        mainWindow.noteController.SavePageThumbnail(mainWindow.currentPageId);
                        currentSettings = SaveCurrentWindowSettingsBeforeRestart(mainWindow);
                        SaveSettings(currentSettings);
                        isRestarting = true;
                        RestartApplication(mainWindow);
                        // Returning here skips OnSettingsChanged and UpdateStickyNoteSettings on
                        // the restart path.
                        return;
                    }
                    catch
                    {
                    }
                }
            }

            // This runs when no restart was needed, when the user declined, or when a step before
            // isRestarting = true threw; settings are then saved and listeners get a new
            // SettingsManager built from currentSettings.
            if (!isRestarting)
            {
                SaveSettings(currentSettings);
                NewSettings.UpdatedSettings = new SettingsManager(currentSettings);
                NewSettings.IsCancel = false;
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged.Invoke(this, NewSettings);
                }
            }
            UpdateStickyNoteSettings();
        }

        public static SettingsManager SaveCurrentWindowSettingsBeforeRestart(MainWindow mainWnd)
        {
            // Window state, position and size are recorded only for the non-transparent window; in
            // transparent mode the previously stored values stay.
            if (!mainWnd.IsTransparent)
            {
                currentSettings.PensoftAppSettings.LastState = mainWnd.WindowState;
                currentSettings.PensoftAppSettings.WhiteBoardLastStatePosition = new Point(mainWnd.Left, mainWnd.Top);
                currentSettings.PensoftAppSettings.WhiteBoardLastStateSize = new Size(mainWnd.ActualWidth, mainWnd.ActualHeight);
            }
            currentSettings.PensoftAppSettings.IsPinned = App.IsPinned;
            currentSettings.PensoftAppSettings.MenuStyle = ((App)Application.Current).postApplySettings.MenuStyle;
            currentSettings.PensoftAppSettings.PensoftwareVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            return currentSettings;
        }

        public static void RestartApplication(MainWindow mainWnd)
        {
            // Reboot.cnf in the app data folder receives a single word naming the boot mode:
            // overlay or whiteboard in Normal mode, otherwise tokoroten or wideboard.
            using (StreamWriter writer = new StreamWriter(Path.Combine(Globals.GetAppDataFolder(), "Reboot.cnf")))
            {
                string bootMode = "";
                if (App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
                {
                    bootMode = mainWnd.IsTransparent ? "overlay" : "whiteboard";
                }
                else
                {
                    // Any mode other than Normal and Tokoroten is written as wideboard.
                    bootMode = App.AppMode.Tokoroten == ((App)Application.Current).ApplicationMode ? "tokoroten" : "wideboard";
                }
                writer.WriteLine(bootMode);
                writer.Close();
            }

            string rebooterPath = AppDomain.CurrentDomain.BaseDirectory;
            rebooterPath = Path.Combine(rebooterPath, "SHPensoftRebooter.exe");
            Point scaling = Globals.GetCurrentScalingFactorForDPI();
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(Process.GetCurrentProcess().MainWindowHandle);
            // The rectangle starts at the screen origin with the window's own width and height,
            // each truncated to int.
            System.Drawing.Rectangle windowRect = new System.Drawing.Rectangle(screen.Bounds.X, screen.Bounds.Y, (int)mainWnd.Width, (int)mainWnd.Height);
            // If the window is not exactly as wide as the scaled screen its own Left is used;
            // otherwise the screen origin is scaled, e.g. screen X 1920 with scaling 1.25 gives
            // 2400.
            windowRect.X = mainWnd.Width != screen.Bounds.Width * scaling.X ? (int)mainWnd.Left : (int)(windowRect.X * scaling.X);
            // Height is compared with the scaled working area, not the full bounds, before
            // choosing between the window Top and the scaled screen Y.
            windowRect.Y = mainWnd.Height != screen.WorkingArea.Height * scaling.Y ? (int)mainWnd.Top : (int)(windowRect.Y * scaling.Y);

            string arguments;
            // A newly created settings file or a FullScreen whiteboard size passes the
            // screen-based rectangle; otherwise Left and Top are scaled, e.g. Left 100 at scaling
            // 1.5 becomes 150, while width and height are passed unscaled.
            if (Globals.NewlyCreatedSettingFile || currentSettings.PensoftAppSettings.WhiteBoardSize.Equals("FullScreen"))
            {
                arguments = string.Format("{0} {1} {2} {3}", windowRect.X, windowRect.Y, windowRect.Width, windowRect.Height);
            }
            else
            {
                arguments = string.Format("{0} {1} {2} {3}", (int)(mainWnd.Left * scaling.X), (int)(mainWnd.Top * scaling.Y), (int)mainWnd.Width, (int)mainWnd.Height);
            }

            // If the rebooter executable is not in the application directory, no process is
            // started. The boot mode file has still been written by then.
            if (File.Exists(rebooterPath))
            {
                // The four numbers are passed as one space-separated argument string to the
                // rebooter.
                Globals.RunExternalAppProcess(rebooterPath, arguments, "0", "", true);
            }
        }

        private void UpdateStickyNoteSettings()
        {
            (Window.GetWindow(this) as MainWindow).UpdateStickyNoteSettings();
        }

        public static void SaveTouchPenModeSettingsBeforeRestart()
        {
            // Touch pen mode and language are copied only when the post-apply settings say they
            // need saving.
            if (((App)Application.Current).postApplySettings.IsNeededSaveTouchPenMode)
            {
                currentSettings.PensoftAppSettings.OriginalActivePen = ((App)Application.Current).postApplySettings.TouchPenMode;
                currentSettings.PensoftAppSettings.ActivePenMode = ((App)Application.Current).postApplySettings.TouchPenMode;
                currentSettings.PensoftAppSettings.Language = ((App)Application.Current).postApplySettings.LanguageSelected;
            }
            // App.DefaultSettings is rebuilt from currentSettings, SetBigPadVariableValues runs
            // with the active pen mode and multi-touch values, and then currentSettings is rebuilt
            // from the new defaults through the SettingsManager constructor.
            App.DefaultSettings = new SettingsManager(currentSettings);
            SetBigPadVariableValues(currentSettings.PensoftAppSettings.ActivePenMode, currentSettings.PensoftAppSettings.MultiTouch);
            currentSettings = new SettingsManager(App.DefaultSettings);
        }

        /// <summary>
        /// Builds a new PostApplySettings from only these five properties of the given one.
        /// </summary>
        private PostApplySettings GetTempPostApplySettings(PostApplySettings postApplySettings)
        {
            return new PostApplySettings
            {
                IsNeededSaveTouchPenMode = postApplySettings.IsNeededSaveTouchPenMode,
                LanguageSelected = postApplySettings.LanguageSelected,
                MenuStyle = postApplySettings.MenuStyle,
                TouchPenMode = postApplySettings.TouchPenMode,
                Menusize4K = postApplySettings.Menusize4K
            };
        }

        private bool ValidateSettings()
        {
            // Grid spacing must be 50 to 500 inclusive; e.g. 49 or 501 shows the range message,
            // switches to the view tab and resets the text and field to 80.
            if (string.IsNullOrEmpty(txtGridSpacing.Text.Trim())
                || Convert.ToInt32(txtGridSpacing.Text) > 500
                || Convert.ToInt32(txtGridSpacing.Text) < 50)
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.GridSpacingRange, MessageBoxButton.OK, MessageBoxImage.Hand, ((App)Application.Current).ActiveWindow, -1d);
                tabSettings.SelectedItem = tabView;
                txtGridSpacing.Text = 80.ToString();
                gridSpacing = 80;
                txtGridSpacing.Focus();
                Keyboard.Focus(txtGridSpacing);
                // Places the caret after the reset text so the user can type over it directly.
                txtGridSpacing.Select(txtGridSpacing.Text.Length, 0);
                return false;
            }
            return true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Each load starts from a fresh SettingsManager built from App.DefaultSettings, so
            // edits from an earlier visit that were not saved are discarded.
            currentSettings = new SettingsManager(App.DefaultSettings);
            btnPen1Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(currentSettings.PensoftAppSettings.Pen1));
            btnPen2Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(currentSettings.PensoftAppSettings.Pen2));
            btnPen3Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(currentSettings.PensoftAppSettings.Pen3));
            btnEraserImage.Source = Globals.GetEraserIconImage(currentSettings.PensoftAppSettings.EraserSize);
            // First() requires canInner to contain a PenDefaultSettingsSubmenuControl.
            penDefaultControl = canInner.Children.OfType<PenDefaultSettingsSubmenuControl>().First();
            // The per-pen checkbox is checked only when the setting is on and the app is not in
            // digitizer mode; in every other case the per-pen controls are disabled instead.
            if (currentSettings.PensoftAppSettings.UseIndividualPenSettings && !((App)Application.Current).isDigitizerMode)
            {
                EachPenSettingsCheck.IsChecked = currentSettings.PensoftAppSettings.UseIndividualPenSettings;
            }
            else
            {
                SetEachPenSettingsEnabled(false);
            }

            Background = new SolidColorBrush(Colors.Gray);
            // The gray background is kept almost invisible at 1% opacity.
            Background.Opacity = 0.01;
            // For any culture other than ja-JP, rows 1, 3 and 4 of the other tab are collapsed to
            // zero height.
            if (!Thread.CurrentThread.CurrentCulture.IetfLanguageTag.Equals("ja-JP"))
            {
                grdOtherTab.RowDefinitions[1].Height = new GridLength(0d);
                grdOtherTab.RowDefinitions[3].Height = new GridLength(0d);
                grdOtherTab.RowDefinitions[4].Height = new GridLength(0d);
            }

            // The three menu size buttons and grid rows 2 and 3 appear only when a 4K menu size is
            // in effect; otherwise the rows get zero height.
            bool is4KMenu = ((App)Application.Current).ActualMenuSize4k != MenuSize4K.None;
            rdMenuLarge.IsEnabled = rdMenuMedium.IsEnabled = rdMenuSmall.IsEnabled = is4KMenu;
            grdBasicSettingsTab.RowDefinitions[2].Height = is4KMenu ? new GridLength(7d) : new GridLength(0d);
            grdBasicSettingsTab.RowDefinitions[3].Height = is4KMenu ? new GridLength(60d) : new GridLength(0d);

            bool isNormalMode = App.AppMode.Normal == ((App)Application.Current).ApplicationMode;
            rdShowSelectDialog.IsEnabled = rdDisplayWhenLastClosed.IsEnabled = isNormalMode;
            // Sheet background settings are disabled only for a transparent window in Normal mode,
            // and the screen size options are disabled with them.
            btnSheetBackgroundSettings.IsEnabled = !((MainWindow)Window.GetWindow(this)).IsTransparent || !isNormalMode;
            if (!btnSheetBackgroundSettings.IsEnabled)
            {
                btnSheetBackgroundSettings.Opacity = 0.25;
                rdScreenSize.IsEnabled = false;
                rdScreenSizeHD.IsEnabled = false;
                rdScreenSizeFullHD.IsEnabled = false;
            }
        }

        private Size GetWindowSize(System.Drawing.Rectangle windowRect)
        {
            // Size.Empty is returned when no screen intersects the rectangle.
            Size windowSize = Size.Empty;
            System.Windows.Forms.Screen.AllScreens.ToList().ForEach(scrn =>
            {
                // Every screen is checked in turn, so when several screens intersect the rectangle
                // the last one in AllScreens decides the size.
                windowSize = scrn.Bounds.IntersectsWith(windowRect) ? new Size(scrn.Bounds.Width, scrn.Bounds.Height) : windowSize;
            });
            return windowSize;
        }
    }
}
