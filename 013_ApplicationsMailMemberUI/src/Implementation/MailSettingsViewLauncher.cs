/*
 * Opens the mail settings window as a modal main window owned by the -parent handle. It implements
 * IViewLauncher directly rather than through BaseViewLauncher. Its private LaunchView is handed to
 * the model service as a callback, ignores the view name and always shows the settings view.
 */
using Applications.MailMemberUI.Interface;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;
using Libraries.UI.ViewModels;
using Libraries.UI.Views;
using System.Windows;
using System.Windows.Interop;

namespace Applications.MailMemberUI.Implementation
{
    /// <summary>
    /// MailSettingsViewLauncher Class
    /// </summary>
    public class MailSettingsViewLauncher : IViewLauncher
    {
        public BaseLauncherModelService Service { get; set; }

        private BaseEntity mailSettingsViewModel;

        private CommandlineArgHandler commandlineArgHandler;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MailSettingsViewLauncher"/> class.
        /// </summary>
        /// <param name="commandlineargHandler">CommandLine Argument handler</param>
        public MailSettingsViewLauncher(CommandlineArgHandler commandlineargHandler)
        {
            this.commandlineArgHandler = commandlineargHandler;
            this.Service = new MailSettingsLauncherModelService(this.LaunchView, new MailSettingsService(commandlineArgHandler.settingsPath));
            this.mailSettingsViewModel = new MailSettingsViewModel(this.Service);
        }

        private void LaunchView(string viewName = null)
        {
            this.LaunchMailSettingsView();
        }

        private void LaunchMailSettingsView()
        {
            MailSettingsView mailSettingsView = new MailSettingsView() { DataContext = this.mailSettingsViewModel };
            if (-1 != commandlineArgHandler.monitorIndex)
            {
                mailSettingsView.WindowStartupLocation = WindowStartupLocation.Manual;
                // Places the window in the slot for monitorIndex on the wide board and centres it
                // there. With WIDEBOARDWIDTH 1920, index 1, view width 800 and scale 1, Left =
                // 1920 + (1920 - 800) / 2 = 2480.
                mailSettingsView.Left = (Globals.WIDEBOARDWIDTH * commandlineArgHandler.monitorIndex) + (Globals.WIDEBOARDWIDTH - mailSettingsView.ViewActualWidth * Globals.GetCurrentScalingFactor().X) / 2;
                mailSettingsView.Top = (Globals.WIDEBOARDHEIGHT - mailSettingsView.ViewActualHeight * Globals.GetCurrentScalingFactor().Y ) / 2;
            }            

            Application.Current.MainWindow = mailSettingsView;
            // The handle from -parent becomes the owner, and it is IntPtr.Zero when none was
            // passed.
            new WindowInteropHelper(mailSettingsView).Owner = commandlineArgHandler.parentWindow;

            Application.Current.MainWindow.ShowDialog();
        }
    }
}
