/*
 * Starts the mail member tool. OnStartup first fixes the thread culture, so later number parsing
 * and resource lookups use it. It then stores the license type and data folders in the shared
 * Utilities settings. Finally it parses the command line and creates one of three launchers (mail
 * creation, address book or mail settings), whose service shows the window.
 */
using Applications.MailMemberUI.Implementation;
using Applications.MailMemberUI.Interface;
using LicenseRegistration;
using System.Windows;

namespace Applications.MailMemberUI
{
    using Libraries.UI.Framework;
    public partial class App : Application
    {
        private CommandlineArgHandler commandlineArgHandler;
        private IViewLauncher viewLauncher;
        private LicenseContoller licenseContoller;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // Set Thread Culture Info to CurrentCulture
            ExternalCultureSetting.SetCultureInfo();
            // Generate License
            this.licenseContoller = LicenseContoller.GetInstance(false, 0, false);
            // Get the RTF Encoding
            Utilities.LicenseRTFCultureString = ExternalCultureSetting.GetCultureInfo();
            // The license type stored here is only a starting value, because a "-license" argument
            // parsed later in HandleApplicationStartup overwrites Utilities.LicenseType.
            Utilities.LicenseType = this.licenseContoller.GetLicenseType().ToString();
            // Get app data folderPath
            Utilities.AppDataFolderPath = SettingsUtilities.GetAppDataFolder();
            // Get local applicationDataFolderPath
            Utilities.LocalApplicationDataFolderPath = SettingsUtilities.GetLocalApplicationDataFolder(); 
            // Process command line arguments
            HandleApplicationStartup(this, e);

        }

        void HandleApplicationStartup(object sender,StartupEventArgs e)
        {
          this.commandlineArgHandler = new CommandlineArgHandler(e.Args);
            // requestType defaults to ADDRESS and the enum has exactly these three values, so one
            // case always matches and viewLauncher is assigned before LaunchWindow is called.
            switch (this.commandlineArgHandler.requestType)
            {
                case CommandlineArgHandler.REQUEST_TYPE.CREATE:
                    this.viewLauncher = new MailViewLauncher(this.commandlineArgHandler);
                    break;
                case CommandlineArgHandler.REQUEST_TYPE.ADDRESS:
                    this.viewLauncher = new AddressViewLauncher(this.commandlineArgHandler);
                    break;
                case CommandlineArgHandler.REQUEST_TYPE.SETTINGS:
                    this.viewLauncher = new MailSettingsViewLauncher(this.commandlineArgHandler);
                    break;
            }

            this.viewLauncher.Service.LaunchWindow();
        }
    }
}
