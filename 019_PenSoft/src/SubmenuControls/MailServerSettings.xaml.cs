/*
 * Settings panel for the mail server, account and password stored in MainTab.currentSettings.
 * Showing it loads the stored values, OK saves them with the password encrypted and hides the
 * panel, and Cancel hides it without saving.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PenSoft.SubmenuControls
{
    /// <summary>
    /// Interaction logic for MailServerSettings.xaml
    /// </summary>
    public partial class MailServerSettings : UserControl
    {
        public MailServerSettings()
        {
            InitializeComponent();
            // IsVisibleChanged also fires on hiding, so the handler checks Visibility and reloads
            // only when the panel is shown; edits left from a cancelled visit are replaced.
            this.IsVisibleChanged += MailServerSettings_IsVisibleChanged;
        }
        private void MailServerSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Visibility == Visibility.Visible)
            {
                txtServer.Text = MainTab.currentSettings.PensoftAppSettings.MailSettings.MailServer;
                txtAccount.Text = MainTab.currentSettings.PensoftAppSettings.MailSettings.Account;
                // The password is kept protected; one saved in plain text earlier does not decrypt
                // and is shown as it was saved.
                string savedPassword = MainTab.currentSettings.PensoftAppSettings.MailSettings.Password;
                string password = Globals.DecryptPassword(savedPassword);
                txtPassword.Password = password.Length > 0 ? password : savedPassword;
            }
        }
        /// <summary>
        /// Mouse, stylus and touch each have their own Cancel and OK handler, and the handlers for
        /// each button do the same work.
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

        private void ButtonOK_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SetMailServerValues();
        }

        private void ButtonOK_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            SetMailServerValues();
        }

        private void ButtonOK_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            SetMailServerValues();
        }

        private void SetMailServerValues()
        {
            MainTab.currentSettings.PensoftAppSettings.MailSettings.MailServer = txtServer.Text;
            MainTab.currentSettings.PensoftAppSettings.MailSettings.Account = txtAccount.Text;
            // Only the password is encrypted before it is stored; the server and account are
            // stored as typed. The panel closes after saving.
            MainTab.currentSettings.PensoftAppSettings.MailSettings.Password = Globals.EncryptPassword(txtPassword.Password);
            this.Visibility = Visibility.Collapsed;
        }
    }

}
