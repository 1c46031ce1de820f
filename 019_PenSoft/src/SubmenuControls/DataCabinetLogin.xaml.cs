/*
 * Edits the company name, user name and password stored in
 * MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings. While the control is visible it
 * disables the host MainTab's settings tab, Restore and OK buttons, and refills the fields from
 * the stored settings unless Globals.IsMichigan2STB() is true. OK runs ValidateDCOSettings, which
 * checks for empty fields and saves them, and hides the control only on success; Cancel hides it
 * without saving. The password is kept encrypted in the settings and is decrypted with
 * Globals.DecryptPassword whenever it is put into the password box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// Interaction logic for DataCabinetLogin.xaml
    /// </summary>
    public partial class DataCabinetLogin : UserControl
    {
        public DataCabinetLogin()
        {
            InitializeComponent();

            // The password box is also filled at construction, so it holds the stored password
            // even when the visibility handler does not refill the fields.
            txtPassword.Password = Globals.DecryptPassword(MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.Password);
        }

        /// <summary>
        /// This is the same upward walk as in CloudSettings. It stops at the first MainTab
        /// ancestor, or returns the root when there is none.
        /// </summary>
        private DependencyObject GetTopParent(DependencyObject current)
        {
            while (System.Windows.Media.VisualTreeHelper.GetParent(current) != null)
            {
                current = System.Windows.Media.VisualTreeHelper.GetParent(current);

                if (current is MainTab)
                    break;
            }

            return current;
        }

        private void ButtonOK_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!ValidateDCOSettings())
            {
                return;
            }

            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fields are checked in the order company, user name, password. The first empty one gets
        /// an error message and focus, and false is returned before anything is written, so
        /// settings change only when all three have text.
        /// </summary>
        private bool ValidateDCOSettings()
        {
            if (string.IsNullOrEmpty(txtCmpName.Text))
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.EmptyCompid, MessageBoxButton.OK, MessageBoxImage.Error,
                                ((App)Application.Current).ActiveWindow, -1);
                txtCmpName.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(txtUserName.Text))
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.EmptyLoginName, MessageBoxButton.OK, MessageBoxImage.Error,
                    ((App)Application.Current).ActiveWindow, -1);
                txtUserName.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(txtPassword.Password))
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.EmptyPassword, MessageBoxButton.OK, MessageBoxImage.Error,
                    ((App)Application.Current).ActiveWindow, -1);
                txtPassword.Focus();
                return false;
            }

            // Under IsMichigan2STB, the three values are taken back from a DCOAccount built from
            // the entered text instead of straight from the boxes. In both branches the password
            // is encrypted with Globals.EncryptPassword before it is stored.
            if (Globals.IsMichigan2STB())
            {
                LibDCOSetting.LibDCOSetting.DCOAccount DCOAccount = new LibDCOSetting.LibDCOSetting.DCOAccount(txtCmpName.Text, txtUserName.Text, txtPassword.Password);
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.CompanyName = DCOAccount.GetCompanyID();
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.UserName = DCOAccount.GetUserName();
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.Password = Globals.EncryptPassword(DCOAccount.GetPassword());
            }
            else
            {
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.CompanyName = txtCmpName.Text;
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.UserName = txtUserName.Text;
                MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.Password = Globals.EncryptPassword(txtPassword.Password);
            }

            return true;
        }

        private void ButtonOK_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (!ValidateDCOSettings())
            {
                return;
            }

            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonOK_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if (!ValidateDCOSettings())
            {
                return;
            }

            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Unlike in CloudSettings, MainTab's Cancel button stays enabled while this control is
        /// shown.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainTab tab = GetTopParent(this) as MainTab;
            
            if (this.Visibility == Visibility.Visible)
            {
                tab.tabSettings.IsEnabled = false;
                tab.btnRestore.IsEnabled = false;
                tab.btnOK.IsEnabled = false;

                // In the IsMichigan2STB case, the boxes keep whatever they last held rather than
                // being reloaded.
                if (!Globals.IsMichigan2STB())
                {
                    txtCmpName.Text = MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.CompanyName;
                    txtUserName.Text = MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.UserName;
                    txtPassword.Password = Globals.DecryptPassword(MainTab.currentSettings.PensoftAppSettings.DataCabinetSettings.Password);
                }
            }
            else
            {
                tab.tabSettings.IsEnabled = true;
                tab.btnRestore.IsEnabled = true;
                tab.btnOK.IsEnabled = true;
            }
        }

        /// <summary>
        /// Hiding without validation leaves the stored settings as they were. Unless IsMichigan2STB
        /// holds, the next showing overwrites the edits with the stored values.
        /// </summary>
        private void ButtonCancel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonCancel_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }

        private void ButtonCancel_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
        }
    }
}
