/*
 * Opens, adjusts and closes the application's dialogs and message boxes on behalf of view-model
 * code. GetInstance lazily creates one shared instance, which keeps references to the last LDAP,
 * address book and contact windows it opened, so later calls reach those windows. Instances made
 * with the public constructor keep their own references, separate from the shared one. The LDAP
 * helpers and CloseAddressBookContactMainView do nothing when their window was never opened.
 */
using System;
using System.Windows;

namespace PenSoft
{
    public class UILauncher
    {
        public UILauncher() { }

        static UILauncher instanceManager;

        public static UILauncher GetInstance()
        {
            if (instanceManager == null)
            {
                instanceManager = new UILauncher();
            }
            return instanceManager;
        }

        private LDAPMainView ldapMainview = null;
        /// <summary>
        /// ShowDialog blocks until the window closes. Commands fired from inside the window
        /// therefore reach this ldapMainview while this call is still waiting.
        /// </summary>
        public void LaunchLDAPMainView(Object ldapSettingsViewModel)
        {
            ldapMainview = new LDAPMainView();
            ldapMainview.DataContext = ldapSettingsViewModel;
            ldapMainview.Owner = Application.Current.MainWindow;
            ldapMainview.ShowDialog();
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(message, "LDAP", MessageBoxButton.OK);
        }

        public void ConvertLDAPMainViewSettings()
        {
            if (ldapMainview != null)
            {
                ldapMainview.LDAPView.ConvertSettings();

                // MainWindowの表示範囲を収める
                Rect area = SystemParameters.WorkArea;

                // Centers the LDAP view's size within the work area. A 1920 by 1040 area and an
                // 800 by 600 view give Left 560 and Top 220.
                ldapMainview.Left = (area.Width - ldapMainview.LDAPView.Width) / 2;
                ldapMainview.Top = (area.Height - ldapMainview.LDAPView.Height) / 2;
            }
        }

        public void DisplaySearchBox()
        {
            if (ldapMainview != null)
            {
                ldapMainview.LDAPView.DisplaySearchBox();
            }
        }

        public void HideSearchBox()
        {
            if (ldapMainview != null)
            {
                ldapMainview.LDAPView.HideSearchBox();
            }
        }

        public void LaunchLDAPProgressBar()
        {
            if (ldapMainview != null)
            {
                ldapMainview.LDAPView.LaunchProgressBar();
            }
        }

        public void CloseLDAPProgressBar()
        {
            if (ldapMainview != null)
            {
                ldapMainview.LDAPView.CloseProgressBar();
            }
        }

        public void CloseLDAPMainView()
        {
            if (ldapMainview != null)
            {
                ldapMainview.Close();
            }
        }

        private AddressBookMainView addressBookMainView = null;

        public void LaunchAddressBookMainView(Window parentWindow)
        {
            addressBookMainView = new AddressBookMainView();
            addressBookMainView.DataContext = new AddressBookViewModel();
            addressBookMainView.Owner = parentWindow;
            addressBookMainView.ShowDialog();
        }


        /// <summary>
        /// Needs LaunchAddressBookMainView to have run on this instance, since there is no null
        /// check. The reference is cleared afterwards.
        /// </summary>
        public void CloseMainView()
        {
            addressBookMainView.Close();
            addressBookMainView = null;
        }

        public void DragMoveWindow()
        {
            // Window.DragMove throws unless the left mouse button is down, so it must be called
            // from a mouse-down handler.
            addressBookMainView.DragMove();
        }

        private AddressBookContactMainView addbookContactMainview = null;

        public void LauchAddressBookContactMainView(object dataObject)
        {
            addbookContactMainview = new AddressBookContactMainView();
            addbookContactMainview.DataContext = dataObject;
            addbookContactMainview.Owner = Application.Current.MainWindow;
            addbookContactMainview.ShowDialog();
        }

        public void CloseAddressBookContactMainView()
        {
            if (addbookContactMainview != null)
            {
                addbookContactMainview.Close();
            }
        }

        public MessageBoxResult ShowConfirmationMessage(string message)
        {
            MessageBoxResult result;
            // Returns Yes or No from the dialog.
            result = MessageBox.Show(message, "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result;
        }


    }
}
