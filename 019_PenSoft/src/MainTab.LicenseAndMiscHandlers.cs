/*
 * Handles the settings tab's input for the licence views, capture interval, sheet background
 * submenu, updater checking, recent-folder display and the policy link. The radio-button handlers
 * read the sender's Tag and write the result into MainTab.currentSettings.PensoftAppSettings, so
 * the Tag strings set on the controls ("Off", "Enable", "Disable", whole numbers) decide what gets
 * stored. Most actions have a stylus handler and a mouse handler, and those mouse handlers ignore
 * events that carry a StylusDevice, so a pen tap, which WPF also raises as mouse events, acts only
 * once. Licence actions go through the App's licenseContoller and call RestartLicenseModule when
 * it returns true.
 */
using LicenseRegistration.Framework;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using PenSoft.Properties;

namespace PenSoft
{
    /// <summary>
    /// MainTab.xaml の相互作用ロジック
    /// </summary>
    public partial class MainTab : UserControl
    {
        /// <summary>
        /// Any Tag other than the exact, case-sensitive "Off" counts as On. Both radio buttons are
        /// set explicitly here rather than left to grouping.
        /// </summary>
        private void CheckUpdaterChanged(object sender)
        {
            (sender as System.Windows.Controls.RadioButton).IsChecked = true;
            if (((System.Windows.FrameworkElement)sender).Tag.ToString().Equals("Off"))
            {
                this.rdUseCheckUpdaterON.IsChecked = false;
                this.rdUseCheckUpdaterOFF.IsChecked = true;
                // None (no updater installed) is sticky: switching off only moves On to Off, so a
                // missing updater is never marked as installed.
                MainTab.currentSettings.PensoftAppSettings.CheckUpdater = (MainTab.currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None) ? DownloaderState.Off : MainTab.currentSettings.PensoftAppSettings.CheckUpdater;
                return;
            }
            this.rdUseCheckUpdaterON.IsChecked = true;
            this.rdUseCheckUpdaterOFF.IsChecked = false;
            // As with Off, a None state is kept, so choosing On cannot make the app think
            // an updater exists.
            MainTab.currentSettings.PensoftAppSettings.CheckUpdater = (MainTab.currentSettings.PensoftAppSettings.CheckUpdater != DownloaderState.None) ? DownloaderState.On : MainTab.currentSettings.PensoftAppSettings.CheckUpdater;
        }

        /// <summary>
        /// The Russian layout check lowercases the setting first, so "ru-RU" in any casing matches.
        /// Other languages keep the margin and font size set on the control.
        /// </summary>
        private void rdShowSelectDialog_Loaded_1(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton radioButton = sender as System.Windows.Controls.RadioButton;
            if (radioButton == null)
            {
                return;
            }
            if (MainTab.currentSettings.PensoftAppSettings.Language.ToLower().Equals("ru-ru"))
            {
                radioButton.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
                radioButton.FontSize = 11.0;
            }
        }

        /// <summary>
        /// The stylus path opens the paid licence view and passes this control's left margin as the
        /// horizontal offset.
        /// </summary>
        private void Licensepaidinfo_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            this.LaunchPaidLicenseView(this.Margin.Left);
            e.Handled = true;
        }

        /// <summary>
        /// A mouse event promoted from a pen is only marked handled, because the stylus handler has
        /// already opened the view.
        /// </summary>
        private void Licensepaidinfo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            this.LaunchPaidLicenseView(this.Margin.Left);
            e.Handled = true;
        }

        /// <summary>
        /// The control is disabled while the licence dialog runs and enabled again once
        /// UpdateLicense returns. The window is cast with "as", so it is null when the host window
        /// is not a MainWindow.
        /// </summary>
        private void LaunchPaidLicenseView(double leftValue = 0.0)
        {
            base.IsEnabled = false;
            Window window = System.Windows.Window.GetWindow(this) as MainWindow;
            double leftValue2 = leftValue;
            // The offset is used only in WideBoard mode. For example, a left margin of 120 passes
            // 120 in WideBoard and 0 in any other mode.
            if (App.AppMode.WideBoard != ((App)System.Windows.Application.Current).ApplicationMode)
            {
                leftValue2 = 0;
            }
            // A licence type other than the four listed opens no view, and the control is simply
            // re-enabled.
            switch (((App)System.Windows.Application.Current).licenseContoller.GetLicenseType())
            {
            case LicenseRegistration.LicenseContoller.EnumLicenseType.Basic:
                {
                    // A basic licence opens the key-entry view, while trial (also expired) and paid
                    // licences open the licence-type view; a true result means the licence changed
                    // and the licence module must restart.
                    if (((App)System.Windows.Application.Current).licenseContoller.UpdateLicense(RegistrationProcess.EntryLicenseKey, window, leftValue2, App.AppMode.WideBoard == ((App)System.Windows.Application.Current).ApplicationMode))
                    {
                        MainTab.RestartLicenseModule(System.Windows.Window.GetWindow(this) as MainWindow);
                    }
                    break;
                }
            case LicenseRegistration.LicenseContoller.EnumLicenseType.Trial:
            case LicenseRegistration.LicenseContoller.EnumLicenseType.TrialExpired:
            case LicenseRegistration.LicenseContoller.EnumLicenseType.Paid:
                {
                    if (((App)System.Windows.Application.Current).licenseContoller.UpdateLicense(RegistrationProcess.ViewLicenseType, window, leftValue2, App.AppMode.WideBoard == ((App)System.Windows.Application.Current).ApplicationMode))
                    {
                        MainTab.RestartLicenseModule(System.Windows.Window.GetWindow(this) as MainWindow);
                    }
                    break;
                }
            }
            base.IsEnabled = true;
        }

        private void Licenseinfo_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            this.LaunchLicenseView();
            e.Handled = true;
        }

        /// <summary>
        /// As with the paid view, the mouse path does nothing for pen-promoted events.
        /// </summary>
        private void Licenseinfo_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                e.Handled = true;
                return;
            }
            this.LaunchLicenseView();
            e.Handled = true;
        }

        /// <summary>
        /// Opens the LicenseInfo folder through the shell. The folder is found under the process
        /// working directory, which need not be the executable's folder. When the folder does not
        /// exist, nothing happens and no message is shown.
        /// </summary>
        private void LaunchLicenseView()
        {
            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo();
            processStartInfo.FileName = Path.Combine(Environment.CurrentDirectory, "LicenseInfo");
            if (Directory.Exists(processStartInfo.FileName))
            {
                processStartInfo.UseShellExecute = true;
                System.Diagnostics.Process.Start(processStartInfo);
            }
        }

        /// <summary>
        /// Capture interval reacts on the down event of every input type. All three handlers share
        /// SetCaptureInterval, and checking the button again there is harmless.
        /// </summary>
        private void rdCaptureInterval1_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SetCaptureInterval(sender);
        }

        private void rdCaptureInterval1_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            this.SetCaptureInterval(sender);
        }

        private void rdCaptureInterval1_PreviewTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            this.SetCaptureInterval(sender);
        }

        private void SetCaptureInterval(object sender)
        {
            (sender as System.Windows.Controls.RadioButton).IsChecked = true;
            // The Tag must be a whole-number string, because Convert.ToInt32 throws on other text.
            // The value is kept both in the field and in the settings object.
            this.captureInterval = Convert.ToInt32(((System.Windows.FrameworkElement)sender).Tag.ToString());
            currentSettings.PensoftAppSettings.CaptureInterval = this.captureInterval;
        }

        /// <summary>
        /// Removing the handler before adding it keeps one subscription even after repeated taps.
        /// While the submenu is open, the tab and the Restore, Cancel and OK buttons stay disabled,
        /// so the settings cannot be committed or reset underneath it.
        /// </summary>
        private void btnSheetBackgroundSettings_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            SheetBackground.OnSheetPropertyChanged -= SheetBackground_OnOnSheetPropertyChanged;
            SheetBackground.OnSheetPropertyChanged += SheetBackground_OnOnSheetPropertyChanged;
            SheetBackground.LoadSubmenu(new Point(10, 10), 85, 85);
            tabSettings.IsEnabled = false;
            btnRestore.IsEnabled = false;
            btnCancel.IsEnabled = false;
            btnOK.IsEnabled = false;
            e.Handled = true;
        }

        /// <summary>
        /// Only the closing notification matters here. It restores the buttons, drops this
        /// subscription and unregisters the submenu's stylus-down close handlers, which leaves the
        /// state ready for the next open.
        /// </summary>
        void SheetBackground_OnOnSheetPropertyChanged(object sender, SheetPropertyEventArgs e)
        {
            if (e.IsClosing)
            {
                tabSettings.IsEnabled = true;
                btnRestore.IsEnabled = true;
                btnCancel.IsEnabled = true;
                btnOK.IsEnabled = true;
                SheetBackground.OnSheetPropertyChanged -= SheetBackground_OnOnSheetPropertyChanged;
                SheetBackground.UnRegisterStylusDownEventsForClose();
            }
        }

        /// <summary>
        /// Unlike the licence handlers, a pen-promoted mouse event returns without being marked
        /// handled. The stylus handler has already opened the submenu.
        /// </summary>
        private void btnSheetBackgroundSettings_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            SheetBackground.OnSheetPropertyChanged -= SheetBackground_OnOnSheetPropertyChanged;
            SheetBackground.OnSheetPropertyChanged += SheetBackground_OnOnSheetPropertyChanged;
            SheetBackground.LoadSubmenu(new Point(10, 10), 85, 85);
            tabSettings.IsEnabled = false;
            btnRestore.IsEnabled = false;
            btnCancel.IsEnabled = false;
            btnOK.IsEnabled = false;
            e.Handled = true;
        }

        private void btnLicenseSetting_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.StylusDevice != null)
            {
                return;
            }
            this.LicenseDialogLaunch();
            e.Handled = true;
        }

        private void btnLicenseSetting_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            this.LicenseDialogLaunch();
            e.Handled = true;
        }

        /// <summary>
        /// This overload takes no RegistrationProcess. Unlike LaunchPaidLicenseView, it passes the
        /// left margin whatever the mode and does not disable the control.
        /// </summary>
        private void LicenseDialogLaunch()
        {
            if (((App)System.Windows.Application.Current).licenseContoller.UpdateLicense(System.Windows.Window.GetWindow(this), this.Margin.Left, App.AppMode.WideBoard == ((App)System.Windows.Application.Current).ApplicationMode))
            {
                MainTab.RestartLicenseModule(System.Windows.Window.GetWindow(this) as MainWindow);
            }
        }

        private void Policy_hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The policy address is read from the resources and opened with Process.Start. Any
                // exception, including one from a missing resource, is shown to the user instead
                // of being passed up.
                System.Diagnostics.Process.Start(PenSoft.Properties.Resources.ResourceManager.GetString("PolicyUrl").ToString());
            }
            catch (Exception ex)
            {
                Globals.ShowPensoftMessage(ex.Message, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand, ((App)System.Windows.Application.Current).ActiveWindow, -1);
            }
            e.Handled = true;
        }

        private void DisplayRecentChanged(object sender, MouseButtonEventArgs e)
        {
            this.DisplayRecentChanged(sender);
        }

        private void DisplayRecentChanged(object sender, StylusDownEventArgs e)
        {
            this.DisplayRecentChanged(sender);
        }

        private void DisplayRecentChanged(object sender, TouchEventArgs e)
        {
            this.DisplayRecentChanged(sender);
        }

        /// <summary>
        /// Tags are compared case-insensitively. A Tag that is neither "Enable" nor "Disable" still
        /// checks the button but leaves DisplayRecentFolder unchanged.
        /// </summary>
        private void DisplayRecentChanged(object sender)
        {
            (sender as System.Windows.Controls.RadioButton).IsChecked = true;
            if (string.Compare(((System.Windows.FrameworkElement)sender).Tag.ToString(), "Enable", true) == 0)
            {
                MainTab.currentSettings.PensoftAppSettings.DisplayRecentFolder = true;
                return;
            }
            if (string.Compare(((System.Windows.FrameworkElement)sender).Tag.ToString(), "Disable", true) == 0)
            {
                MainTab.currentSettings.PensoftAppSettings.DisplayRecentFolder = false;
            }
        }

    }
}
