/*
 * Opens the address book as the main modal window and routes the view names its model service
 * requests to the shared dialogs of BaseViewLauncher. The service receives LaunchView as a
 * callback and a MailMemberService built from the -apath path. The same AddressBookViewModel is
 * the DataContext of every window opened here.
 */
using System.Windows;
using System.Windows.Interop;

namespace Applications.MailMemberUI.Implementation
{
    using Libraries.ModelServices.Impl;
    using Libraries.UI.Framework;
    using Libraries.UI.ViewModels;
    using Libraries.UI.Views;

    /// <summary>
    /// Address View Launcher
    /// </summary>
    public class AddressViewLauncher : BaseViewLauncher
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddressViewLauncher"/> class.
        /// </summary>
        /// <param name="cmdlineArgHandler">CommandLine Argument handler</param>
        public AddressViewLauncher(CommandlineArgHandler cmdlineArgHandler)
            : base(cmdlineArgHandler)
        {
            this.Service = new AddressViewLauncherModelService(this.LaunchView, new MailMemberService(cmdlineArgHandler.addressBookPath));
            this.launcherViewModel = new AddressBookViewModel(this.Service);
        }

        /// <summary>
        /// Launches view passed a parameter 
        /// </summary>
        /// <param name="viewName">Name of the view to be launched</param>
        public override void LaunchView(string viewName = null)
        {
            // Names are matched case-insensitively. "ldapview" and "gmailview" open the same LDAP
            // dialog, "gmialauthenticationview" opens the authentication dialog in Gmail mode, and
            // an unknown name opens nothing.
            switch (viewName.ToLower())
            {
                case "addmailmember":
                    this.LaunchAddMailMemberView();
                    break;

                case "authenticationview":
                    this.LaunchAuthenticationView();
                    break;
                case "ldapview":
                case "gmailview":
                    this.LaunchLDAPView();
                    break;
                case "gmialauthenticationview":
                    {
                        this.LaunchAuthenticationView(true);
                        break;
                    }
                case "addressbookview":
                    {
                        this.LaunchAddressBookView();
                        break;
                    }

            }
        }

        private void LaunchAddressBookView()
        {
            AddressBookView addressBookView = new AddressBookView() { DataContext = this.launcherViewModel };
            addressBookView.Left = this.commandlineArgHandler.mainTabLeftValue;
            if (-1 != commandlineArgHandler.monitorIndex)
            {
                addressBookView.Left = this.commandlineArgHandler.mainTabLeftValue;
                addressBookView.WindowStartupLocation = WindowStartupLocation.Manual;
                // Centres the window vertically on the wide board: a height of 1080, a view height
                // of 600 and a scale of 1 give Top = (1080 - 600) / 2 = 240. Left keeps the value
                // passed with -left, which is 0 when absent.
                addressBookView.Top = (Globals.WIDEBOARDHEIGHT - addressBookView.ViewActualHeight * Globals.GetCurrentScalingFactor().Y) / 2;
            }

            Application.Current.MainWindow = addressBookView;
            new WindowInteropHelper(addressBookView).Owner = commandlineArgHandler.parentWindow;

            // Recording the address book as ActiveWindow lets dialogs opened later through
            // LaunchView use it as their owner, and ShowDialog then blocks until it closes.
            Utilities.ActiveWindow = addressBookView;
            this.mainwindowView = addressBookView;

            Application.Current.MainWindow.ShowDialog();
        }
    }
}
