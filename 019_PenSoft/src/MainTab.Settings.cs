using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Sharp.RenbeTix.SHPenData.Types;

namespace PenSoft
{
    /// <summary>
    /// The settings the tab edits and how its pages are filled from them.
    /// </summary>
    public partial class MainTab : UserControl
    {
        /// <summary>
        /// The working copy the tab edits. It is static because the pages that open from the tab
        /// (cloud settings, the per-pen settings, the default-tool submenus) and the boards read and
        /// write it too, and the last board to close saves it as the defaults; it reaches
        /// App.DefaultSettings and the settings file through SaveSettings. It starts as a copy of
        /// App.DefaultSettings taken when MainTab is first used, which App.OnStartup does after it
        /// has read the settings file (SetBigPadVariableValues).
        /// </summary>
        public static SettingsManager currentSettings = new SettingsManager(App.DefaultSettings);

        /// <summary>
        /// The language last chosen on the Language tab; written to the settings with the restart.
        /// </summary>
        public static string languageSelected;

        /// <summary>
        /// The post-apply values as they were when the tab was shown; Cancel puts them back.
        /// </summary>
        private PostApplySettings tempPostApplySettings;

        /// <summary>
        /// The external application slots, numbered as the keys of App.externalApplicationList.
        /// </summary>
        private enum SaveToExternalApp
        {
            External1 = 1,
            External2,
            External3,
            External4,
            External5
        }

        /// <summary>
        /// The monitor index SharpMail and the progress window get for each board slot of the wide
        /// board, left to right.
        /// </summary>
        private static List<int> lstmonitorIndex
        {
            get { return Enumerable.Range(0, Math.Max(1, TokorotenUtilityClass.GetWideBoardMonitorsCount())).ToList(); }
        }

        /// <summary>
        /// Publishes the settings as the application's defaults and writes them to the settings
        /// file.
        /// </summary>
        public static void SaveSettings(SettingsManager settings)
        {
            App.DefaultSettings = new SettingsManager(settings);
            Globals.SerializeSettings(App.DefaultSettings);
        }

        /// <summary>
        /// Sets which input devices are on for the pen mode: with a pen, the connected big pad
        /// (BigPad2 before BigPad1) or else the pen digitizer; without one, the mouse, and two-finger
        /// touch when drawing with several fingers is on.
        /// </summary>
        public static void SetBigPadVariableValues(UseActivePen activePenMode, bool multiTouch)
        {
            ApplicationSettings settings = App.DefaultSettings.PensoftAppSettings;
            bool usePen = activePenMode != UseActivePen.DonotUseActivePen;
            settings.IsBigPad2PenOn = usePen && App.IsBigPad2Connected;
            settings.IsBigPad1PenOn = usePen && App.IsBigPad1Connected && !App.IsBigPad2Connected;
            settings.IsDigitizerOn = usePen && !App.IsBigPad1Connected && !App.IsBigPad2Connected && App.IsPenDigitizerConnected;
            settings.IsMouseOn = !usePen;
            settings.IsDualTouchOn = !usePen && multiTouch;
        }

        /// <summary>
        /// The point below the pressed button, in canInner's coordinates, where its submenu opens.
        /// </summary>
        internal Point GetLocationToDispalySubmenu(object sender)
        {
            FrameworkElement button = (FrameworkElement)sender;
            return button.TranslatePoint(new Point(0d, button.ActualHeight), canInner);
        }

        /// <summary>
        /// Each time the tab is shown its pages show currentSettings again (Cancel has put the
        /// defaults back into it, OK has saved it as the defaults); hiding and showing also switch
        /// the boards' menus off and on (MainTab_IsVisibleChanged).
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                InitializeDefaultValues();
                LoadSettings();
                LoadWideBoardSettings();
            }
            MainTab_IsVisibleChanged(sender, e);
        }

        /// <summary>
        /// Shows currentSettings (and the pending post-apply choices) on every page.
        /// </summary>
        private void LoadSettings()
        {
            App app = (App)Application.Current;
            ApplicationSettings settings = currentSettings.PensoftAppSettings;

            CheckByTag(app.postApplySettings.MenuStyle.ToString(), rdSquareMenu, rdClassicMenu, rdFloatingMenu);
            CheckByTag(settings.MenuSize4K.ToString(), rdMenuLarge, rdMenuMedium, rdMenuSmall);
            CheckByTag(settings.IconSize, rdIconLarge, rdIconSmall);
            CheckOnOff(settings.CUD, cudEnable, cudDisable);

            CheckByTag(app.postApplySettings.TouchPenMode == UseActivePen.DonotUseActivePen ? UseActivePen.DonotUseActivePen : UseActivePen.UseTouchPen, rdUseTouchPen, rdDonotUseactivePen);
            CheckOnOff(settings.SelectWithFinger, rdSelectWithFingerEnable, rdSelectWithFingerDisable);
            CheckOnOff(settings.DualTouch, rdDualEnable, rdDualDisable);
            CheckOnOff(settings.MultiTouch, rdMultiEnable, rdMultiDisable);
            CheckOnOff(settings.AutoPenEraserMode, rdAutoPenEraserON, rdAutoPenEraserOFF);
            CheckOnOff(settings.SheetExpansionGestureButtonStatus, rdMulEnable, rdMulDisable);

            btnPen1Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(settings.Pen1));
            btnPen2Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(settings.Pen2));
            btnPen3Image.Source = Globals.GetPenIconImage(new PenSubmenuControlAttributes(settings.Pen3));
            btnEraserImage.Source = Globals.GetEraserIconImage(settings.EraserSize);
            btnSelectImage.Source = Globals.GetSelectionIconImage(settings.SelectType);

            CheckByTag(settings.WhiteBoardSize, rdFullScreen, rdLastState);
            CheckByTag(settings.MaxWhiteBoards == 1 ? 1 : 4, rdMaxNoofBoards1, rdMaxNoofBoards4);
            CheckByTag(settings.DisplayBoardType, rdShowSelectDialog, rdDisplayWhenLastClosed);
            CheckOnOff(settings.MoveOverlayBoardToFront, rdOverlayBoardON, rdOverlayBoardOFF);
            CheckOnOff(settings.AlwaysBackground, rdWhiteBoardON, rdWhiteBoardOFF);
            CheckOnOff(settings.ShowMinimizedWindowOnDesktop, rdMinimizeWindowON, rdMinimizeWindowOFF);
            CheckOnOff(settings.ShowOnScreenKeyboard, rdShowOnScreenKeyBoardON, rdShowOnScreenKeyBoardOFF);

            CheckOnOff(settings.MouseCursor, rdShowMouseCursorON, rdShowMouseCursorOFF);
            CheckOnOff(settings.ShowGridLines, rdShowGridLinesON, rdShowGridLinesOFF);
            gridSpacing = settings.GridLineSpacing;
            txtGridSpacing.Text = settings.GridLineSpacing.ToString();
            CheckByTag(settings.SheetExpansionPercentage, rdfitdisplay, rdOneHPDisplay, rdPreviousDisplay);
            CheckByTag(settings.SheetSettings.MagnifierSize, rdMagniferLarge, rdMagniferMedium, rdMagniferSmall);
            CheckByTag(settings.SheetSettings.MagnifierRatio, rdMagnifierRatio200, rdMagnifierRatio300, rdMagnifierRatio400, rdMagnifierRatio500);
            CheckOnOff(settings.DisplayRecentFolder, displayRecentEnable, displayRecentDisable);

            CheckByTag(settings.SheetSettings.SheetDimension, rdScreenSize, rdScreenSizeHD, rdScreenSizeFullHD);
            CheckOnOff(settings.SheetSettings.CaptureDesktopScreen, rdCaptureDesktopScreenON, rdCaptureDesktopScreenOFF);
            CheckByTag(settings.SheetSettings.FileType, rdFiletypePNG, rdFiletypeJPEG, rdFiletypeBMP);

            CheckOnOff(!settings.UnlimitImageSize, rdScaledownhugeimageON, rdScaledownhugeimageOFF);
            CheckByTag(settings.SheetSettings.ImportImages, rdImportImageBackground, rdImportImageWithNoMargin, rdImportImageWithMargin);
            screencapturedelay = settings.ScreenCaptureDelay;
            txtScreencaptureDelay.Text = settings.ScreenCaptureDelay.ToString();
            captureInterval = settings.CaptureInterval;
            CheckByTag(settings.CaptureInterval, rdCaptureInterval1, rdCaptureInterval2, rdCaptureInterval3, rdCaptureInterval4);

            CheckOnOff(settings.UseDataCabinetOnline, rdUseDCOON, rdUseDCOOFF);
            btnDCOSettings.IsEnabled = settings.UseDataCabinetOnline;
            CheckOnOff(settings.CheckUpdater == DownloaderState.On, rdUseCheckUpdaterON, rdUseCheckUpdaterOFF);
            // The lock icons beside the licensed features open the licence dialog; they show only
            // while the licence is not valid.
            Visibility lockVisibility = app.licenseContoller.GetIsLicenseValid() ? Visibility.Collapsed : Visibility.Visible;
            tglBtnWhiteboard.Visibility = lockVisibility;
            imgCloudSetting.Visibility = lockVisibility;

            SelectLanguage(settings.Language);
            CheckByTag(settings.NoteManagerText ? "Show" : "Hide", radioBtnShowText, radioBtnHideText);

            txtTrailTitle.Text = app.licenseContoller.LicenseTitle;
            txtTrailPeriod.Text = app.licenseContoller.LicenseTrialPeriod;
        }

        /// <summary>
        /// The wide board and the tokoroten boards have one window size and no overlay board, so
        /// those options stay off there, also after Restore has loaded the defaults.
        /// </summary>
        private void LoadWideBoardSettings()
        {
            MainWindow window = Window.GetWindow(this) as MainWindow;
            if (window == null || App.AppMode.Normal == ((App)Application.Current).ApplicationMode)
            {
                return;
            }
            window.DisableOverlayFeature();
            window.DisableSheetSizeChangeFeature();
            window.DisableWhiteBoardLastState();
            window.DisableMaxNumberOfWhiteBoardsFeature();
        }

        /// <summary>
        /// Checks the language button whose Tag is the culture name, ignoring case; none is
        /// checked for a culture the tab does not offer.
        /// </summary>
        private void SelectLanguage(string language)
        {
            CheckByTag(language, rdGerman, rdEnglish, rdSpanish, rdFrench, rdItalian, rdDutch, rdRussian, rdChineseSimplified, rdChineseTraditional, rdJapanese, rdPolish);
        }

        /// <summary>
        /// A language can be chosen only when its resources are installed: English is built in,
        /// any other needs its satellite folder (culture or language name) beside the program.
        /// The Language tab is off when nothing but the current language can be chosen.
        /// </summary>
        private void EnableDisableLanguageTab()
        {
            string programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            RadioButton[] languageButtons = { rdGerman, rdEnglish, rdSpanish, rdFrench, rdItalian, rdDutch, rdRussian, rdChineseSimplified, rdChineseTraditional, rdJapanese, rdPolish };
            foreach (RadioButton languageButton in languageButtons)
            {
                string culture = languageButton.Tag.ToString();
                languageButton.IsEnabled = culture == "en-US"
                    || Directory.Exists(Path.Combine(programFolder, culture))
                    || Directory.Exists(Path.Combine(programFolder, culture.Substring(0, 2)));
            }
            tabLanguage.IsEnabled = languageButtons.Count(b => b.IsEnabled) > 1;
        }

        /// <summary>
        /// Checks the button whose Tag equals the value (compared as text, ignoring case) and
        /// clears the others.
        /// </summary>
        private static void CheckByTag(object value, params RadioButton[] buttons)
        {
            foreach (RadioButton button in buttons)
            {
                button.IsChecked = value != null && string.Equals(button.Tag.ToString(), value.ToString(), StringComparison.OrdinalIgnoreCase);
            }
        }

        private static void CheckOnOff(bool value, RadioButton onButton, RadioButton offButton)
        {
            onButton.IsChecked = value;
            offButton.IsChecked = !value;
        }
    }
}
