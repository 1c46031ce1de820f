/*
 * Holds the state shared by derived launchers (parsed arguments, view model and model service) and
 * opens the authentication, LDAP and add-member dialogs. Each dialog stores the current
 * Utilities.ActiveWindow in its Tag and becomes the active window while its ShowDialog blocks. It
 * puts the stored window back on return, so each nested dialog is owned by the window that was
 * active before it.
 */
using Applications.MailMemberUI.Interface;
using Libraries.ModelServices.Impl;
using Libraries.UI.Framework;
using Libraries.UI.Views;
using System.Reflection;
using System.Resources;
using System.Windows;

namespace Applications.MailMemberUI.Implementation
{
    public class BaseViewLauncher : IViewLauncher
    {
        protected Window mainwindowView;

        protected BaseEntity launcherViewModel;

        public BaseLauncherModelService Service { get; set; }

        protected CommandlineArgHandler commandlineArgHandler;

        /// <summary>
        ///  resource manager instance for View Messages resource file
        /// </summary>
        protected ResourceManager resourceMgr = new ResourceManager("Libraries.ViewComponents.Properties.Resources", Assembly.Load("Libraries.ViewComponents"));

        public BaseViewLauncher(CommandlineArgHandler commandlineargHandler)
        {
            this.commandlineArgHandler = commandlineargHandler;
        }

        /// <summary>
        /// Does nothing here; subclasses override it to map view names to dialogs.
        /// </summary>
        public virtual void LaunchView(string viewName = null)
        {
        }

        protected virtual void LaunchMainView()
        {
        }

        protected void LaunchAuthenticationView(bool isGmailwindow = false)
        {
            // Only the Gmail mode needs the internet. Without a connection, a warning is shown, no
            // dialog opens and ActiveWindow is left untouched.
            if (isGmailwindow == true && Utilities.IsInternetConnectionAvailable() == false)
            {
                #region Display message when there is no internet connection.
                CustomMessageBox.Show(resourceMgr.GetString("NoInternetConnection"), resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, Libraries.UI.Framework.MessageBoxImage.Warning);
                return;
                #endregion
            }
            // The type comparison is exact, so only a MailMemberSelectViewModel instance takes the
            // first branch, and every other view model is cast to AddressBookViewModel.
            if (typeof(Libraries.UI.ViewModels.MailMemberSelectViewModel) == this.launcherViewModel.GetType())
            {
                (this.launcherViewModel as Libraries.UI.ViewModels.MailMemberSelectViewModel).GetUserNameCommand.Execute(null);
            }
            else
            {
                (this.launcherViewModel as Libraries.UI.ViewModels.AddressBookViewModel).GetUserNameCommand.Execute(null);
            }
            AuthenticationView authenticationView = new AuthenticationView() { Tag = Utilities.ActiveWindow, DataContext = this.launcherViewModel };
            if (isGmailwindow)
            {
                authenticationView.ShowGmailGrid();
            }
            else
            {
                authenticationView.ShowALdapGrid();
            }
            // Owner is set before ActiveWindow moves to this dialog, so the dialog belongs to the
            // previous window, and CenterOwner centres it over that window.
            authenticationView.Owner = Utilities.ActiveWindow;
            Utilities.ActiveWindow = authenticationView;
            authenticationView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            authenticationView.ShowDialog();

            Utilities.ActiveWindow = authenticationView.Tag as Window;
        }

        protected void LaunchLDAPView()
        {
            // Owner is read from ActiveWindow inside the initializer, before the next line
            // replaces ActiveWindow.
            LDAPView authenticationView = new LDAPView() { Tag = Utilities.ActiveWindow, DataContext = this.launcherViewModel,Owner = Utilities.ActiveWindow };

            Utilities.ActiveWindow = authenticationView;
            authenticationView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            authenticationView.ShowDialog();

            Utilities.ActiveWindow = authenticationView.Tag as Window;
        }

        protected void LaunchAddMailMemberView()
        {
            AddMember addmembers = new AddMember() { Tag = Utilities.ActiveWindow, DataContext = this.launcherViewModel,Owner = Utilities.ActiveWindow };

            Utilities.ActiveWindow = addmembers;
            addmembers.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            addmembers.ShowDialog();

            Utilities.ActiveWindow = addmembers.Tag as Window;
        }
    }
}
