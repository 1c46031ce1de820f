/*
 * Provides a sign-in panel with two modes: an LDAP grid for domain, port, user name and password,
 * and a Google contact grid. ShowALdapGrid and ShowGmailGrid switch between them. Each field
 * handler resets the control with SetDefaultSettingsToControl, which also recomputes OK through
 * ValidateAuthentication. It then calls ShowErrorMessage for bad input, which sets a localized
 * tooltip and a red border of width 2 and disables OK. The typed password is copied into the
 * AuthenticationModel held in the password box's Tag, and a stored password is restored on load.
 * Clicking or tapping the password box opens the on-screen keyboard.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Linq.Expressions;

namespace Libraries.ViewComponents
{
    /// <summary>
    /// Interaction logic for AuthenticationViewComponenet.xaml
    /// </summary>
    public partial class AuthenticationViewComponenet : UserControl
    {
        /// <summary>
        /// Localized error messages are looked up here by key, using the Properties.Resources base
        /// name in the assembly that is loaded by its name.
        /// </summary>
        private System.Resources.ResourceManager resourceMgr = new System.Resources.ResourceManager("Libraries.ViewComponents.Properties.Resources", System.Reflection.Assembly.Load("Libraries.ViewComponents"));
        public AuthenticationViewComponenet()
        {
            InitializeComponent();
            this.FontFamily = new FontFamily(Libraries.ViewComponents.Properties.Resources.ResourceManager.GetString("MainFont"));
        }

        private void AuthenticationThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Left += e.HorizontalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().X;
            window.Top += e.VerticalChange * Libraries.UI.Framework.Utilities.GetCurrentScalingFactorForDPI().Y;
        }
        private void pwdBx_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetDefaultSettingsToControl(pwdBx);
            // The sign-in data of the view model (bound to Tag) takes the typed password.
            if (pwdBx.Tag is Libraries.Models.AuthenticationModel authenticationModel)
                authenticationModel.Password = pwdBx.Password;

            // Clearing the password still writes the empty string to the model before the field is
            // flagged.
            if (string.IsNullOrEmpty(pwdBx.Password))
            {
                ShowErrorMessage(pwdBx, resourceMgr.GetString("PasswordRequired"));
            }


        }

        private void UserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDefaultSettingsToControl(txtUserName);
            // Only one message shows at a time: "UserNamerequired" for empty text, or
            // "InvalidUserName" when non-empty text fails IsValidUserID.
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                ShowErrorMessage(txtUserName, resourceMgr.GetString("UserNamerequired"));
            }
            else
            {
                if (!Libraries.UI.Framework.Utilities.IsValidUserID(txtUserName.Text))
                {
                    ShowErrorMessage(txtUserName, resourceMgr.GetString("InvalidUserName"));
                }
            }
        }



        private void Port_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDefaultSettingsToControl(txtPort);
            // Whitespace or text that IsValidPortNumber rejects gets the same message as empty
            // text.
            if (string.IsNullOrEmpty(txtPort.Text) || string.IsNullOrWhiteSpace(txtPort.Text) || !Libraries.UI.Framework.Utilities.IsValidPortNumber(txtPort.Text))
            {
                ShowErrorMessage(txtPort, resourceMgr.GetString("Integervaluerequired"));
            }
        }

        /// <summary>
        /// Each chunk of typed text must parse as an int. "5" passes, while "a" or "-" is
        /// cancelled. The tooltip set here stays until the next reset clears it.
        /// </summary>
        private void txtPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int intValue;
            if (!int.TryParse(e.Text, out intValue))
            {
                e.Handled = true;
                txtPort.ToolTip = resourceMgr.GetString("Integervaluerequired");
            }
        }

        private void Domain_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetDefaultSettingsToControl(txtDomain);
            if (string.IsNullOrEmpty(txtDomain.Text))
            {
                ShowErrorMessage(txtDomain, resourceMgr.GetString("DomainRequired"));
            }
        }
        /// <summary>
        /// The parameter is a Control so that one routine serves both the text boxes and the
        /// PasswordBox.
        /// </summary>
        private void SetDefaultSettingsToControl(Control txtName)
        {
            ToolTipService.SetToolTip(txtName, null);
            txtName.BorderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFABADB3");
            txtName.BorderThickness = new Thickness(1);
            ValidateAuthentication();
        }
        private void ShowErrorMessage(Control txtName, string msg)
        {
            OKbtn.IsEnabled = false;
            txtName.ToolTip = msg;
            txtName.BorderBrush = Brushes.Red;
            txtName.BorderThickness = new Thickness(2);
        }
        private void ValidateAuthentication()
        {
            // All four LDAP fields must be non-empty, and the user name and port must also be in a
            // valid format. While the Google grid is shown, OK is always enabled.
            OKbtn.IsEnabled = !string.IsNullOrEmpty(txtDomain.Text) && !string.IsNullOrEmpty(txtPort.Text) && !string.IsNullOrEmpty(txtUserName.Text) && !string.IsNullOrEmpty(pwdBx.Password)
                && !string.IsNullOrWhiteSpace(txtPort.Text) && Libraries.UI.Framework.Utilities.IsValidPortNumber(txtPort.Text)
                && Libraries.UI.Framework.Utilities.IsValidUserID(txtUserName.Text);
            // Example: with the Google grid visible and the LDAP fields empty, the first line
            // gives false, and this line then sets OK to true.
            OKbtn.IsEnabled = this.gridGoogleContactAuthentication.Visibility == Visibility.Collapsed ? OKbtn.IsEnabled : true;
        }

        /// <summary>
        /// The Password property of a PasswordBox is not a dependency property, so a saved password
        /// is copied in by hand here. Setting it raises PasswordChanged, which writes the same
        /// value back to the model.
        /// </summary>
        private void AuthenticationViewComponenet_Loaded(object sender, RoutedEventArgs e)
        {
            if (pwdBx.Tag is Libraries.Models.AuthenticationModel authenticationModel && !string.IsNullOrEmpty(authenticationModel.Password))
                pwdBx.Password = authenticationModel.Password;
            ValidateAuthentication();
        }

        private void Nospace_previewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the LDAP mode hides btnSignOut. ShowGmailGrid leaves that button unchanged. Neither
        /// method recomputes OK; that happens on the next edit or load.
        /// </summary>
        public void ShowALdapGrid()
        {
            this.gridGoogleContactAuthentication.Visibility = Visibility.Collapsed;
            this.grdMain.Visibility = Visibility.Visible;
            this.btnSignOut.Visibility = Visibility.Collapsed;
        }

        public void ShowGmailGrid()
        {
            this.gridGoogleContactAuthentication.Visibility = Visibility.Visible;
            this.grdMain.Visibility = Visibility.Collapsed;
        }

        private void pwdBx_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // check if the stylus invoked the MouseDown event
            // if yes, we ignore this event and hope it will be followed by a PreviewStylus event
            if (e.StylusDevice != null)
                return;

            // load OSK
            Libraries.UI.Framework.Utilities.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// A stylus touch opens the on-screen keyboard directly, matching the skip in the mouse
        /// handler above.
        /// </summary>
        private void pwdBx_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            Libraries.UI.Framework.Utilities.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// This passes the event to the base handling first, then closes the on-screen keyboard.
        /// </summary>
        public void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // call base events
            base.OnLostKeyboardFocus(e);

            // dismiss On-Screen-Keyboard
            Libraries.UI.Framework.Utilities.SoftKeyboardOff();
        }
    }
}
