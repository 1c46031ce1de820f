/*
 * Code-behind for the settings panel: it restores defaults, cancels pending edits, opens
 * sub-dialogs, turns radio-button taps into settings fields, gates the per-pen settings option and
 * checks the screen-capture delay box. Most actions have a mouse handler and a stylus handler.
 * Mouse handlers that see a non-null StylusDevice return early, leaving the stylus handler to run
 * the action once. Handlers share the static currentSettings object, the App-level
 * postApplySettings and the static MainTab.languageSelected, so the order in which these are
 * replaced matters, most of all in restore and cancel.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LicLogic = LicenseRegistration.LicenseContoller.EnumLicenseType;
using Path = System.IO.Path;

namespace PenSoft
{
    public partial class MainTab : UserControl
    {
        /// <summary>
        /// Asks the user to confirm, then rebuilds currentSettings from defaults field by field and
        /// marks every board window as restored. PANWindowStatus is reset and the window
        /// invalidated even when the user answers No.
        /// </summary>
        private void RestoreSettingsToDefault()
        {
            CloseAllPopUps();

            // The as-cast yields null when the hosting window is not a MainWindow; later uses of
            // window are guarded for that case.
            MainWindow window = Window.GetWindow(this) as MainWindow;

            if (System.Windows.MessageBoxResult.Yes == Globals.ShowPensoftMessage(Properties.Resources.RestoreSettings, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question, window))
            {
                // Must run first: with its default argument it replaces currentSettings with a new
                // SettingsManager, so every assignment below lands on that fresh object rather
                // than on the edited one.
                SaveExternalApp();

                // Cloud settings are rebuilt through the copy constructor from the App default
                // instance.
                currentSettings.PensoftAppSettings.CloudSettings = new CloudSettings(App.DefaultSettings.PensoftAppSettings.CloudSettings);

                // Compares the last applied values in postApplySettings with the new
                // currentSettings before postApplySettings is replaced below; after that, the
                // comparison would only see a fresh PostApplySettings. The 4K menu size only
                // counts when the screen is 4K.
                if (((App)System.Windows.Application.Current).postApplySettings.TouchPenMode != currentSettings.PensoftAppSettings.ActivePenMode || (Globals.CheckIs4KResolution() && ((App)System.Windows.Application.Current).postApplySettings.Menusize4K != currentSettings.PensoftAppSettings.MenuSize4K))
                {
                    // This flag is set here and cleared by the cancel handlers.
                    IsActiveModeChanged = true;
                }

                // MenuStyle is derived from the new settings object's own getMenuStyle rather than
                // copied from defaults.
                currentSettings.PensoftAppSettings.MenuStyle = currentSettings.PensoftAppSettings.getMenuStyle();
                // Pen mode comes from App.DefaultSettings after the comparison above, so the
                // comparison saw the fresh object's values, not these.
                currentSettings.PensoftAppSettings.ActivePenMode = App.DefaultSettings.PensoftAppSettings.ActivePenMode;

                // Auto pen/eraser mode is forced off only when none of the three devices is
                // connected; with any of them present, the fresh object's value is kept.
                if (!App.IsAreaEraserTouchPanelConnected && !App.IsBigPad1Connected && !App.IsBigPad2Connected)
                {
                    currentSettings.PensoftAppSettings.AutoPenEraserMode = false;
                }

                ((App)System.Windows.Application.Current).postApplySettings = new PostApplySettings();

                // An empty selection falls back to the culture reported by ExternalCultureSetting,
                // so the chained assignment below never writes an empty language when that call
                // returns one.
                if (string.IsNullOrEmpty(MainTab.languageSelected))
                    MainTab.languageSelected = ExternalCultureSetting.GetCultureInfo();

                // The chained assignment copies one language value into currentSettings, the
                // static field and the newly created postApplySettings. The rightmost operand is
                // the static field itself, so the language chosen before the restore survives it.
                currentSettings.PensoftAppSettings.Language = MainTab.languageSelected = ((App)System.Windows.Application.Current).postApplySettings.LanguageSelected = MainTab.languageSelected;

                // SelectLanguage gets the value just stored in currentSettings.
                SelectLanguage(currentSettings.PensoftAppSettings.Language);

                // CUD is reset, then the window re-applies its CUD-dependent properties from the
                // rebuilt settings; this is skipped when no MainWindow hosts the panel.
                currentSettings.PensoftAppSettings.CUD = App.DefaultSettings.PensoftAppSettings.CUD;
                if (window != null)
                    window.ResetPropertiesBasedOnCUDSettings(currentSettings);

                // File sort order is copied from the default settings.
                currentSettings.PensoftAppSettings.FileSortTypeOrder = App.DefaultSettings.PensoftAppSettings.FileSortTypeOrder;

                //Need to save the Note File location to Localnoteroom before restore, otherwise restore will not setting the correct filestorage directory
                currentSettings.PensoftAppSettings.StorageType = Sharp.CustomDialog.DialogResult.StorageType.LocalStorage;

                // Square menu position is only reset in WideBoard application mode; in other modes
                // the fresh object's value stands.
                if (App.AppMode.WideBoard == ((App)System.Windows.Application.Current).ApplicationMode)
                    currentSettings.PensoftAppSettings.SquareMenuPosition = App.DefaultSettings.PensoftAppSettings.SquareMenuPosition;

                //Add Check Updater Settings
                if (Globals.UpdaterAvailableCheck())
                    currentSettings.PensoftAppSettings.CheckUpdater = DownloaderState.On;

                // The background reset and the two Load calls run only after all fields above have
                // been assigned.
                SheetBackground.ResetToDefaultSettings();

                LoadSettings();

                LoadWideBoardSettings();


                // Every white board and every transparent board window is flagged with isRestore.
                foreach (MainWindow mW in ((App)System.Windows.Application.Current).whiteBoardList.Values)
                {
                    mW.isRestore = true;
                }

                foreach (MainWindow mW in ((App)System.Windows.Application.Current).transparentBoardList.Values)
                {
                    mW.isRestore = true;
                }

                // EngaugeStylus is called on the hosting window only when it is a MainWindow.
                if (window != null)
                    window.EngaugeStylus();
            }

            // This line is outside the confirmation block, so it runs whether the user answered
            // Yes or No.
            currentSettings.PensoftAppSettings.PANWindowStatus = App.DefaultSettings.PensoftAppSettings.PANWindowStatus;            

            // Window.GetWindow is called again here instead of using the cast result, so it runs
            // even when the host is not a MainWindow.
            Globals.WindowInvalidate(Window.GetWindow(this));
        }

        /// <summary>
        /// Each of the five external app slots starts as a blank ExternalApplicationSettings. A
        /// slot whose key is present in externalApplicationList takes a copy of the matching App
        /// default entry. Example: if the list only holds External2, then ExternalApp2 gets the
        /// default entry and the other four get blank objects. When isRestore is true,
        /// currentSettings is replaced before the five slots are written, so the new object carries
        /// them.
        /// </summary>
        private void SaveExternalApp(bool isRestore = true)
        {
            ExternalApplicationSettings externalApplication1Setting = new ExternalApplicationSettings();
            ExternalApplicationSettings externalApplication2Setting = new ExternalApplicationSettings();
            ExternalApplicationSettings externalApplication3Setting = new ExternalApplicationSettings();
            ExternalApplicationSettings externalApplication4Setting = new ExternalApplicationSettings();
            ExternalApplicationSettings externalApplication5Setting = new ExternalApplicationSettings();
            // An empty list skips the five lookups; the result is then five blank slots.
            if (((App)System.Windows.Application.Current).externalApplicationList.Count > 0)
            {
                // Keys are the SaveToExternalApp enum values cast to int, so the list must be
                // keyed the same way.
                if (((App)System.Windows.Application.Current).externalApplicationList.ContainsKey((int)SaveToExternalApp.External1))
                {
                    externalApplication1Setting = new ExternalApplicationSettings(App.DefaultSettings.PensoftAppSettings.ExternalApp1);
                }
                if (((App)System.Windows.Application.Current).externalApplicationList.ContainsKey((int)SaveToExternalApp.External2))
                {
                    externalApplication2Setting = new ExternalApplicationSettings(App.DefaultSettings.PensoftAppSettings.ExternalApp2);
                }
                if (((App)System.Windows.Application.Current).externalApplicationList.ContainsKey((int)SaveToExternalApp.External3))
                {
                    externalApplication3Setting = new ExternalApplicationSettings(App.DefaultSettings.PensoftAppSettings.ExternalApp3);
                }
                if (((App)System.Windows.Application.Current).externalApplicationList.ContainsKey((int)SaveToExternalApp.External4))
                {
                    externalApplication4Setting = new ExternalApplicationSettings(App.DefaultSettings.PensoftAppSettings.ExternalApp4);
                }
                if (((App)System.Windows.Application.Current).externalApplicationList.ContainsKey((int)SaveToExternalApp.External5))
                {
                    externalApplication5Setting = new ExternalApplicationSettings(App.DefaultSettings.PensoftAppSettings.ExternalApp5);
                }
            }
            // Only when isRestore is false do the other fields of the existing currentSettings
            // survive this call.
            if (isRestore)
            {
                currentSettings = new SettingsManager();
            }
            currentSettings.PensoftAppSettings.ExternalApp1 = new ExternalApplicationSettings(externalApplication1Setting);
            currentSettings.PensoftAppSettings.ExternalApp2 = new ExternalApplicationSettings(externalApplication2Setting);
            currentSettings.PensoftAppSettings.ExternalApp3 = new ExternalApplicationSettings(externalApplication3Setting);
            currentSettings.PensoftAppSettings.ExternalApp4 = new ExternalApplicationSettings(externalApplication4Setting);
            currentSettings.PensoftAppSettings.ExternalApp5 = new ExternalApplicationSettings(externalApplication5Setting);
        }

        /// <summary>
        /// Click variants sit beside the preview mouse and stylus handlers for the same buttons
        /// further down. Each one runs its action and marks the event handled.
        /// </summary>
        private void btnExternalAppSettings_Click(object sender, RoutedEventArgs e)
        {
            // The same point and sizes are passed by this button's preview mouse and stylus
            // handlers.
            extAppSettings.LoadSubmenu(new System.Windows.Point(10d, 10d), 85d, 85d);
            e.Handled = true;
        }

        private void btnDCOSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowDCOLogin();
            e.Handled = true;
        }

        private void btnMailSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowMailServerSettings();
            e.Handled = true;
        }

        private void btnContactList_Click(object sender, RoutedEventArgs e)
        {
            ShowAddressBook();
            e.Handled = true;
        }

        private void btnShowPrintSettings_Click(object sender, RoutedEventArgs e)
        {
            ShowPrinterSettings();
            e.Handled = true;
        }
        /// <summary>
        /// The box is parsed only when the text is neither null nor whitespace and passes
        /// IsTextAllowed. Any other text, including an empty box after the user deletes every
        /// digit, shows an error and puts "100" back.
        /// </summary>
        private void txtScreencaptureDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(txtScreencaptureDelay.Text) && !string.IsNullOrWhiteSpace(txtScreencaptureDelay.Text) && IsTextAllowed(txtScreencaptureDelay.Text).Equals(true))
            {
                // The parsed value is stored without a range check; the 100 to 1000 range is
                // checked only when focus leaves the box.
                screencapturedelay = int.Parse(txtScreencaptureDelay.Text);
            }
            else
            {
                Globals.ShowPensoftMessage(Properties.Resources.NumericValueOnly, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
                // Setting Text raises TextChanged again, so this handler runs a second time with
                // "100".
                txtScreencaptureDelay.Text = "100";
            }
        }

        /// <summary>
        /// The accepted range is 100 to 1000 inclusive. Example: 50 or 1001 shows the error and
        /// resets the text to "100", while 100 and 1000 pass. The check runs on focus loss, so
        /// partial input such as "5" while typing "500" is not rejected.
        /// </summary>
        private void CheckValidScreenCaptureDelayValue()
        {
            if (screencapturedelay < 100 || screencapturedelay > 1000)
            {
                Globals.ShowPensoftMessage(Properties.Resources.ScreenCaptureDelayValue, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
                // Only the text is reset here; screencapturedelay is updated through the
                // TextChanged handler it triggers.
                txtScreencaptureDelay.Text = "100";
            }
        }

        private void txtScreencaptureDelay_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CheckValidScreenCaptureDelayValue();
        }

        /// <summary>
        /// Disabled buttons are drawn at a quarter opacity. The sender is cast to Button, so this
        /// handler may only be attached to Button controls.
        /// </summary>
        private void buttonSettings_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((Button)sender).IsEnabled)
            {
                ((Button)sender).Opacity = 0.25;
            }
            else
            {
                ((Button)sender).Opacity = 1;
            }
        }

        /// <summary>
        /// A mouse-up with a StylusDevice was promoted from a pen action. Returning without
        /// handling it leaves the work to the stylus handler, so the address book opens once. The
        /// same pattern repeats in the mouse handlers below.
        /// </summary>
        private void btnContactList_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            ShowAddressBook();
            e.Handled = true;
        }

        private void btnContactList_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ShowAddressBook();
            e.Handled = true;
        }

        private void btnDCOSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ShowDCOLogin();
            e.Handled = true;
        }

        private void btnDCOSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            ShowDCOLogin();
            e.Handled = true;
        }

        private void btnMailSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }

            ShowMailServerSettings();
            e.Handled = true;
        }

        private void btnMailSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ShowMailServerSettings();
            e.Handled = true;
        }

        private void btnShowPrintSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ShowPrinterSettings();
            e.Handled = true;
        }

        private void btnShowPrintSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            ShowPrinterSettings();
            e.Handled = true;
        }

        /// <summary>
        /// Unlicensed use (basic, or a trial that has run out) gets the license dialog instead of
        /// the cloud settings.
        /// </summary>
        private void ShowCloudSettingBasedOnLicenseType()
        {
            // The license type is read on every tap, so a license change takes effect without
            // reopening the panel.
            var licenseType = ((App)System.Windows.Application.Current).licenseContoller.GetLicenseType();
            if ((licenseType == LicLogic.TrialExpired) || licenseType == LicLogic.Basic)
            {
                LicenseDialogLaunch();
            }
            else
            {
                // Any other license type reaches the cloud settings.
                ShowCloudSettings();
            }
        }

        private void btnCloudSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            ShowCloudSettingBasedOnLicenseType();
            e.Handled = true;
        }
        private void btnCloudSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            ShowCloudSettingBasedOnLicenseType();
            e.Handled = true;
        }

        private void btnExternalAppSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            extAppSettings.LoadSubmenu(new System.Windows.Point(10d, 10d), 85d, 85d);
            e.Handled = true;
        }

        private void btnExternalAppSettings_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            extAppSettings.LoadSubmenu(new System.Windows.Point(10d, 10d), 85d, 85d);
            e.Handled = true;
        }

        /// <summary>
        /// The preview handlers mark the press handled so the check box does not toggle itself;
        /// EachPenSettingsSwitch does the toggle instead. A pen-promoted mouse press is swallowed
        /// without toggling because the stylus handler toggles it.
        /// </summary>
        private void EachPenSettingsCheck_PreviewMouseDown(object sender, MouseEventArgs e)
        {
            if (sender == EachPenSettingsCheck)
            {
                e.Handled = true;
                if (e.StylusDevice == null)
                {
                    EachPenSettingsSwitch();
                }
            }
        }

        private void EachPenSettingsCheck_PreviewStylusDown(object sender, StylusEventArgs e)
        {
            if (sender == EachPenSettingsCheck)
            {
                e.Handled = true;
                EachPenSettingsSwitch();
            }
        }

        /// <summary>
        /// An indeterminate (null) state is treated like unchecked and becomes true. Changing
        /// IsChecked raises the Checked or Unchecked handler below.
        /// </summary>
        private void EachPenSettingsSwitch()
        {
            if (EachPenSettingsCheck.IsChecked == true)
            {
                EachPenSettingsCheck.IsChecked = false;
            }
            else
            {
                EachPenSettingsCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// Per-pen settings are allowed only when the last applied settings use the square menu and
        /// touch pen mode, BigPad2 is connected and digitizer mode is off. Pending edits that have
        /// not been applied yet do not count.
        /// </summary>
        private void EachPenSettingsCheck_Checked(object sender, RoutedEventArgs e)
        {
            CloseAllPopUps();
            if (((App)System.Windows.Application.Current).postApplySettings.MenuStyle == MenuStyle.SquareMenu
                && ((App)System.Windows.Application.Current).postApplySettings.TouchPenMode == UseActivePen.UseTouchPen
                && ((App.IsBigPad2Connected) && (!((App)System.Windows.Application.Current).isDigitizerMode)))
            {
                SetEachPenSettingsEnabled(true);
            }
            else
            {
                // Unchecking here raises the Unchecked handler, which disables the per-pen
                // controls as well, before the error message is shown.
                EachPenSettingsCheck.IsChecked = false;
                SetEachPenSettingsEnabled(false);
                Globals.ShowPensoftMessage(Properties.Resources.EachPenErrorMsg, System.Windows.MessageBoxButton.OK, MessageBoxImage.Error, ((App)System.Windows.Application.Current).ActiveWindow);
            }
        }


        private void EachPenSettingsCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            SetEachPenSettingsEnabled(false);
        }

        /// <summary>
        /// The per-ID pen button and the four shared pen and eraser buttons are mutually exclusive.
        /// Whichever side is off is drawn at half opacity.
        /// </summary>
        private void SetEachPenSettingsEnabled(bool enable)
        {
            if (enable)
            {
                PenSettingEachIdBtn.IsEnabled = true;
                btnPen1.IsEnabled = false;
                btnPen2.IsEnabled = false;
                btnPen3.IsEnabled = false;
                btnEraser.IsEnabled = false;
                PenSettingEachIdBtn.Opacity = 1;
                btnPen1.Opacity = 0.5;
                btnPen2.Opacity = 0.5;
                btnPen3.Opacity = 0.5;
                btnEraser.Opacity = 0.5;
            }
            else
            {
                PenSettingEachIdBtn.IsEnabled = false;
                btnPen1.IsEnabled = true;
                btnPen2.IsEnabled = true;
                btnPen3.IsEnabled = true;
                btnEraser.IsEnabled = true;
                PenSettingEachIdBtn.Opacity = 0.5;
                btnPen1.Opacity = 1;
                btnPen2.Opacity = 1;
                btnPen3.Opacity = 1;
                btnEraser.Opacity = 1;
            }
        }


        /// <summary>
        /// Opens the InitialPenSettings panel after closing other popups; the stylus variant does
        /// the same but leaves the event unhandled.
        /// </summary>
        private void PenSettingEachIdBtn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            CloseAllPopUps();
            InitialPenSettings.Visibility = Visibility.Visible;

            e.Handled = true;
        }

        private void PenSettingEachIdBtn_StylusUp(object sender, StylusEventArgs e)
        {
            CloseAllPopUps();
            InitialPenSettings.Visibility = Visibility.Visible;
        }

        private void PenSettingEachIdBtn_TouchUp(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// Places the caret after the last character once the box is loaded.
        /// </summary>
        private void txtGridSpacing_Loaded(object sender, RoutedEventArgs e)
        {
            txtGridSpacing.Focusable = true;
            txtGridSpacing.Select(txtGridSpacing.Text.Length, 0);
        }

        private void txtInterval_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void tabItem_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            TabItemSelected(sender);
            e.Handled = true;
        }

        private void tabItem_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            TabItemSelected(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Maps the sender's element Name to a tab. The case labels must match the element names
        /// exactly, including "Langauge" as written, and any unmatched name selects the general
        /// tab. The sender must be a ContentControl, or the cast throws.
        /// </summary>
        private void TabItemSelected(object sender)
        {
            CloseAllPopUps();
            switch (((ContentControl)sender).Name.ToString())
            {
                case "BasicSettings":
                    tabSettings.SelectedItem = tabGeneral;
                    break;
                case "Default":
                    tabSettings.SelectedItem = tabDefault;
                    break;
                case "View":
                    tabSettings.SelectedItem = tabView;
                    break;
                case "Sheet":
                    tabSettings.SelectedItem = tabSheet;
                    break;
                case "Others":
                    tabSettings.SelectedItem = tabOthers;
                    break;
                case "Langauge":
                    tabSettings.SelectedItem = tabLanguage;
                    break;
                case "About":
                    tabSettings.SelectedItem = tabAbout;
                    break;
                case "Operation":
                    tabSettings.SelectedItem = tabOperation;
                    break;
                case "LblWindow":
                    tabSettings.SelectedItem = tabWindow;
                    break;
                case "Object":
                    tabSettings.SelectedItem = tabObject;
                    break;
                default:
                    tabSettings.SelectedItem = tabGeneral;
                    break;
            }
        }

        /// <summary>
        /// Neither restore handler marks its event handled.
        /// </summary>
        private void btnRestore_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            RestoreSettingsToDefault();
        }

        private void btnRestore_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            RestoreSettingsToDefault();
        }

        /// <summary>
        /// A pen-promoted mouse-up is only marked handled, leaving the stylus handler to cancel.
        /// Otherwise pending edits are dropped: the updated settings and currentSettings are
        /// rebuilt from App.DefaultSettings, and postApplySettings is rebuilt from the
        /// tempPostApplySettings snapshot. The panel is then hidden and listeners are told with
        /// IsCancel set.
        /// </summary>
        private void BtnCancel_OnPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
            }
            else
            {
                CloseAllPopUps();
                // Clearing this flag drops any restart need recorded by restore or language
                // changes during this session.
                IsActiveModeChanged = false;
                SetBackgroundSettingsOnCancel();
                // Listeners receive a copy of App.DefaultSettings, not the edited values.
                NewSettings.UpdatedSettings = new SettingsManager(App.DefaultSettings);
                ((App)System.Windows.Application.Current).postApplySettings = GetTempPostApplySettings(tempPostApplySettings);
                currentSettings = new SettingsManager(App.DefaultSettings);
                NewSettings.IsCancel = true;
                Visibility = Visibility.Hidden;
                // The event is raised only after the panel is hidden and all settings objects are
                // rebuilt.
                if (OnSettingsChanged != null)
                {
                    OnSettingsChanged(this, NewSettings);
                }

                // Runs after currentSettings is rebuilt, so it reads the rebuilt values.
                UpdateEachPenSettingsCheck_CancelClick();

                e.Handled = true;
            }
        }

        /// <summary>
        /// The box is re-checked only when the default menu style is square, the rebuilt settings
        /// enable individual pen settings and digitizer mode is off. If it was unchecked, this
        /// raises EachPenSettingsCheck_Checked, which validates against the postApplySettings
        /// restored just before.
        /// </summary>
        private void UpdateEachPenSettingsCheck_CancelClick()
        {
            if ((MenuStyle.SquareMenu == App.DefaultSettings.PensoftAppSettings.getMenuStyle()) && currentSettings.PensoftAppSettings.UseIndividualPenSettings && !((App)System.Windows.Application.Current).isDigitizerMode)
            {
                EachPenSettingsCheck.IsChecked = currentSettings.PensoftAppSettings.UseIndividualPenSettings;
            }
        }

        /// <summary>
        /// The background image is made visible again only when the default settings name an image;
        /// the file work is then left to ClearDuplicateBackgroundImage.
        /// </summary>
        private void SetBackgroundSettingsOnCancel()
        {
            if (!string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
                SheetBackground.imgBackgroundImage.Visibility = Visibility.Visible;
            }

            ClearDuplicateBackgroundImage();
        }

        /// <summary>
        /// Stylus counterpart of the mouse cancel; here postApplySettings is rebuilt through the
        /// PostApplySettings copy constructor from the snapshot, and IsCancel is set before that.
        /// </summary>
        private void BtnCancel_OnPreviewStylusUp(object sender, StylusEventArgs e)
        {
            CloseAllPopUps();
            IsActiveModeChanged = false;
            SetBackgroundSettingsOnCancel();
            NewSettings.UpdatedSettings = new SettingsManager(App.DefaultSettings);
            NewSettings.IsCancel = true;
            ((App)System.Windows.Application.Current).postApplySettings = new PostApplySettings(tempPostApplySettings);
            currentSettings = new SettingsManager(App.DefaultSettings);
            Visibility = Visibility.Hidden;
            if (OnSettingsChanged != null)
            {
                OnSettingsChanged(this, NewSettings);
            }

            UpdateEachPenSettingsCheck_CancelClick();
        }

        /// <summary>
        /// When DuplicateBackgroundImage.png exists in the app data folder, it overwrites
        /// DefaultBackgroundImage.png and is then deleted. After that, when the default settings
        /// name no background image, DefaultBackgroundImage.png is deleted, including a copy just
        /// made.
        /// </summary>
        private void ClearDuplicateBackgroundImage()
        {
            SheetBackground.ClearImagePath();
            string fileName = Path.Combine(Globals.GetAppDataFolder(), "DefaultBackgroundImage.png");
            if (File.Exists(Path.Combine(Globals.GetAppDataFolder(), "DuplicateBackgroundImage.png")))
            {
                File.Copy(Path.Combine(Globals.GetAppDataFolder(), "DuplicateBackgroundImage.png"), fileName, true);
                File.Delete(Path.Combine(Globals.GetAppDataFolder(), "DuplicateBackgroundImage.png"));
            }
            if (string.IsNullOrEmpty(App.DefaultSettings.PensoftAppSettings.SheetSettings.DefaultBackgroundImage))
            {
                File.Delete(Path.Combine(Globals.GetAppDataFolder(), "DefaultBackgroundImage.png"));
            }
        }



        /// <summary>
        /// The three overloads let mouse, stylus and touch events share one language handler, and
        /// each marks its event handled.
        /// </summary>
        private void btnLanguageChanged(object sender, MouseEventArgs e)
        {
            LanguageChanged(sender);
            e.Handled = true;
        }

        private void btnLanguageChanged(object sender, StylusEventArgs e)
        {
            LanguageChanged(sender);
            e.Handled = true;
        }

        private void btnLanguageChanged(object sender, TouchEventArgs e)
        {
            LanguageChanged(sender);
            e.Handled = true;
        }

        /// <summary>
        /// The sender must be a RadioButton with a non-null Tag, or this throws. The Tag string
        /// becomes the language in currentSettings, postApplySettings and the static field. The
        /// flags set before it mark that a touch-pen save and a confirmation are needed before
        /// restart.
        /// </summary>
        private void LanguageChanged(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            IsActiveModeChanged = true;
            currentSettings.PensoftAppSettings.ConfirmBeforeRebootWithChangingTouchPen = true;
            ((App)System.Windows.Application.Current).postApplySettings.IsNeededSaveTouchPenMode = true;
            currentSettings.PensoftAppSettings.Language = ((App)System.Windows.Application.Current).postApplySettings.LanguageSelected = MainTab.languageSelected = ((FrameworkElement)sender).Tag.ToString();
        }

        private void ShowHideNoteManagerText(object sender, MouseButtonEventArgs e)
        {
            NoteManagerTextVisibilityChanged(sender);
        }

        private void ShowHideNoteManagerText(object sender, StylusDownEventArgs e)
        {
            NoteManagerTextVisibilityChanged(sender);
        }

        private void ShowHideNoteManagerText(object sender, TouchEventArgs e)
        {
            NoteManagerTextVisibilityChanged(sender);
        }

        /// <summary>
        /// Static, so it can only reach static state such as currentSettings. The Tag "Show"
        /// (case-sensitive) turns the text on; any other tag turns it off.
        /// </summary>
        private static void NoteManagerTextVisibilityChanged(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            if (((FrameworkElement)sender).Tag.ToString() == "Show")
            {
                currentSettings.PensoftAppSettings.NoteManagerText = true;
            }
            else
            {
                currentSettings.PensoftAppSettings.NoteManagerText = false;
            }
        }

        private void SelectWithFingerChanged(object sender, MouseButtonEventArgs e)
        {
            SelectWithFingerChanged(sender);
        }

        /// <summary>
        /// Both buttons of the pair are set explicitly, so the other one is cleared whichever was
        /// tapped. Tag "Enable" turns finger selection on; any other tag turns it off.
        /// </summary>
        private void SelectWithFingerChanged(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            if (((FrameworkElement)sender).Tag.ToString() == "Enable")
            {
                rdSelectWithFingerEnable.IsChecked = true;
                rdSelectWithFingerDisable.IsChecked = false;
                currentSettings.PensoftAppSettings.SelectWithFinger = true;
            }
            else
            {
                rdSelectWithFingerEnable.IsChecked = false;
                rdSelectWithFingerDisable.IsChecked = true;
                currentSettings.PensoftAppSettings.SelectWithFinger = false;
            }
        }

        private void SelectWithFingerChanged(object sender, StylusDownEventArgs e)
        {
            SelectWithFingerChanged(sender);
        }

        private void SelectWithFingerChanged(object sender, TouchEventArgs e)
        {
        }

        /// <summary>
        /// A pen-promoted mouse press is marked handled and ignored; the stylus-down overload
        /// selects the item instead.
        /// </summary>
        private void ScaledownhugeimageMenuTypeChanged(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            ImageScaleDownItemSelected(sender);
        }

        /// <summary>
        /// Tag "Off" means scale-down off, which sets UnlimitImageSize to true. The warning and the
        /// setting change happen only when the OFF button is currently false. Example: OFF
        /// unchecked, so the result is false, OFF gets checked, the warning shows and the size is
        /// unlimited. A null or true state skips all of that. Any other tag checks ON and limits
        /// the size without a warning.
        /// </summary>
        private void ImageScaleDownItemSelected(object sender)
        {
            if (((FrameworkElement)sender).Tag.ToString() == "Off")
            {
                bool resultIsChecked = rdScaledownhugeimageOFF.IsChecked != false;
                if (resultIsChecked == false)
                {
                    rdScaledownhugeimageOFF.IsChecked = true;

                    // This message is shown without an owner window, unlike the other messages in
                    // this panel.
                    Globals.ShowPensoftMessage(Properties.Resources.UnlimitImageSizeWarning, System.Windows.MessageBoxButton.OK, MessageBoxImage.Warning);
                    currentSettings.PensoftAppSettings.UnlimitImageSize = true;
                }
            }
            else
            {
                rdScaledownhugeimageON.IsChecked = true;
                currentSettings.PensoftAppSettings.UnlimitImageSize = false;
            }
        }

        private void ScaledownhugeimageMenuTypeChanged(object sender, StylusDownEventArgs e)
        {
            ImageScaleDownItemSelected(sender);
        }

        private void SheetExpansionGetureChanged(object sender, MouseButtonEventArgs e)
        {
            SheetExpansionGetureChanged(sender);
        }

        private void SheetExpansionGetureChanged(object sender, StylusDownEventArgs e)
        {
            SheetExpansionGetureChanged(sender);
        }

        private void SheetExpansionGetureChanged(object sender, TouchEventArgs e)
        {
            SheetExpansionGetureChanged(sender);
        }

        /// <summary>
        /// Same pattern as finger selection: Tag "Enable" sets the gesture button status true and
        /// clears the Disable button; any other tag does the opposite.
        /// </summary>
        private void SheetExpansionGetureChanged(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            if (((FrameworkElement)sender).Tag.ToString() == "Enable")
            {
                rdMulEnable.IsChecked = true;
                rdMulDisable.IsChecked = false;
                currentSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus = true;
            }
            else
            {
                rdMulEnable.IsChecked = false;
                rdMulDisable.IsChecked = true;
                currentSettings.PensoftAppSettings.SheetExpansionGestureButtonStatus = false;
            }
        }


        /// <summary>
        /// The CUD flag and radio pair are set first, then the user is asked to restart. On Yes,
        /// the current page thumbnail and window settings are saved before the application
        /// restarts. On No, the pair and the flag are inverted back. Example: tapping Enable sets
        /// CUD true, and answering No sees Enable checked and sets CUD false.
        /// </summary>
        private void CUDChanded(object sender)
        {
            (sender as RadioButton).IsChecked = true;
            if (((FrameworkElement)sender).Tag.ToString() == "Enable")
            {
                cudEnable.IsChecked = true;
                cudDisable.IsChecked = false;
                currentSettings.PensoftAppSettings.CUD = true;
            }
            else
            {
                cudEnable.IsChecked = false;
                cudDisable.IsChecked = true;
                currentSettings.PensoftAppSettings.CUD = false;
            }
            MainWindow window;
            if (Globals.ShowPensoftMessage(Properties.Resources.SettingsNeedRestart + "\n" + Properties.Resources.ConfirmToRestart, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Warning, ((App)System.Windows.Application.Current).ActiveWindow) == System.Windows.MessageBoxResult.Yes)
            {
                SaveTouchPenModeSettingsBeforeRestart();
                // No null check follows this cast, so this path requires the panel to be hosted in
                // a MainWindow.
                window = Window.GetWindow(this) as MainWindow;
                window.noteController.SavePageThumbnail(window.currentPageId);

                // currentSettings is replaced by the window's captured settings before the CUD
                // reset and save, so those two steps see the captured values.
                currentSettings = SaveCurrentWindowSettingsBeforeRestart(window);
                window.ResetPropertiesBasedOnCUDSettings(currentSettings);

                SaveSettings(currentSettings);

                // Restart comes last, after the thumbnail and settings are written.
                RestartApplication(window);
            }
            else
            {
                if (cudEnable.IsChecked == true)
                {
                    cudEnable.IsChecked = false;
                    cudDisable.IsChecked = true;
                    currentSettings.PensoftAppSettings.CUD = false;
                }
                else
                {
                    cudEnable.IsChecked = true;
                    cudDisable.IsChecked = false;
                    currentSettings.PensoftAppSettings.CUD = true;
                }
            }
        }

        /// <summary>
        /// Tapping an already checked button does nothing, so the restart prompt only appears on a
        /// real change.
        /// </summary>
        private void cudDisable_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                return;
            }
            else
            {
                CUDChanded(sender);
            }
        }

        private void cudDisable_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                return;
            }
            else
            {
                CUDChanded(sender);
            }
        }

        private void cudDisable_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                return;
            }
            else
            {
                CUDChanded(sender);
            }
        }

        /// <summary>
        /// The down handlers mark presses handled so the radio button does not change its own
        /// state; the only change comes through CUDChanded on release.
        /// </summary>
        private void cudDisable_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            e.Handled = true;
        }

        private void cudDisable_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void cudDisable_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// All three input overloads forward the sender to the one-argument CheckUpdaterChanged.
        /// </summary>
        private void CheckUpdaterChanged(object sender, MouseButtonEventArgs e)
        {
            CheckUpdaterChanged(sender);
        }

        private void CheckUpdaterChanged(object sender, StylusDownEventArgs e)
        {
            CheckUpdaterChanged(sender);
        }

	    private void CheckUpdaterChanged(object sender, TouchEventArgs e)
	    {
	        CheckUpdaterChanged(sender);
        }
    }
}
