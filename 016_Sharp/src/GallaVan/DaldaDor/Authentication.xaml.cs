using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Security;
using System.Windows.Forms;
using Sharp.CustomDialog;
using Sharp.CustomDialog.GallaVanUtility;
using GallaVan.DaldaDor.OnlineStorageAuthentication;
using GallaVan.Properties;

namespace GallaVan.DaldaDor
{
    /// <summary>
    /// Interaction logic for Authentication.xaml
    /// </summary>
    public partial class Authentication : System.Windows.Window
    {
        #region Private Member Variables
        /// <summary>
        /// Site Name
        /// </summary>
        private string siteUrl = null;
        /// <summary>
        /// User Name
        /// </summary>
        private string userName = null;
        /// <summary>
        /// User Password
        /// </summary>
        private string pwd = null;
        /// <summary>
        /// Remember user password
        /// </summary>
        private bool rememberPassword = false; 
        #endregion

        #region Public properties
        /// <summary>
        /// Response value of close event
        /// </summary>
        public System.Windows.Forms.DialogResult CloseResult { set; get; } = System.Windows.Forms.DialogResult.Cancel;
        /// <summary>
        /// This property is to get and set SiteUrl name 
        /// </summary>
        public string SiteUrl
        {
            set
            {
                siteUrl = value;
            }
            get
            {
                return siteUrl;
            }
        }

        /// <summary>
        /// This property is to get and set username
        /// </summary>
        public string UserName
        {
            set
            {
                userName = value;
            }
            get
            {
                return userName;
            }
        }

        /// <summary>
        /// This property is to get and set password
        /// </summary>
        public string PasswordString
        {
            set
            {
                pwd = value;
            }
            get
            {
                return pwd;
            }
        }

        /// <summary>
        /// This property is to get and set isRememberPassword
        /// </summary>
        public bool RememberPassword
        {
            set
            {
                rememberPassword = value;
            }
            get
            {
                return rememberPassword;
            }
        }
       #endregion

        #region Constructor
        /// <summary>
        /// Copies the stored login details into this window's properties and sizes the window.
        /// loginInfo must not be null.
        /// </summary>
        public Authentication(ILoginInfo loginInfo)
        {
            InitializeComponent();
            //Moving child window to from overlay board is enabled
            if (Utility.MoveOverlayBoardToFront == true)
            {
                this.Topmost = true;
                // While the overlay board is brought to the front, both this dialog and the owner
                // of the active window are kept topmost.
                Utility.ActiveWindow.Owner.Topmost = true;
            }
            // Scales the XAML design size (420 x 300) by the current scaling factor, so a factor
            // of 1.5 gives 630 x 450. This must run after InitializeComponent, which sets the
            // design size.
            this.Width = this.Width * Globals.GetCurrentScalingFactor().X;
            this.Height = this.Height * Globals.GetCurrentScalingFactor().Y;
            SiteUrl = loginInfo.GetSiteUrl();
            UserName = loginInfo.GetUserName();
            PasswordString = loginInfo.GetPasswordString();
            // If this value is a string, it must read "True" or "False" in any case. Other text
            // throws FormatException.
            this.rememberPassword = Convert.ToBoolean(loginInfo.GetRememberPasswordValue());
            // Both grids share row 1, so only one may be visible. Here the signed-in information
            // shows and the credential fields stay collapsed.
            gridGoogleDriveAuthentication.Visibility = Visibility.Visible;
            gridSharePointAuthentication.Visibility = Visibility.Collapsed;
            // Sign out is collapsed in XAML and is shown only for a valid login.
            if (loginInfo.IsValid())
            {
                btnSignout.Visibility = Visibility.Visible;
                labelInformation.Text = Properties.Resources.CurrentlyLogged + " : " + loginInfo.GetUserName();
            }

            // Positioning waits for Loaded so that it uses the scaled Width and Height set above.
            this.Loaded += Authentication_Loaded;
        }

        /// <summary>
        /// To position the authentication window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Authentication_Loaded(object sender, RoutedEventArgs e)
        {
            // A board size of zero means the board is not measured yet. The window then keeps its
            // default placement.
            if ((0 != Globals.WIDEBOARDWIDTH) && (0 != Globals.WIDEBOARDHEIGHT))
            {
                // Centres the window on the board. For example, LeftMargin 100, board 1920 x 1080
                // and window 630 x 450 give Left 745 and Top 315.
                this.Left = (Globals.LeftMargin + ((Globals.WIDEBOARDWIDTH - this.Width) / 2d));                
                this.Top = (Globals.WIDEBOARDHEIGHT - this.Height) / 2d;
            }
        } 
        #endregion

        #region Events
        /// <summary>
        /// When the user clicks OK button, the Authentication window is closed. The entered data is stored
        /// in the public properties of this window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OKbtn_Click(object sender, RoutedEventArgs e)
        {
            //If there is InternetConnection, close the authentication window.
            //Otherwise, display error dialog
            if (Utility.IsInternetConnectionAvailable())
            {
                SiteUrl = this.textBoxSiteUrl.Text;     //Gets the site url               
                UserName = this.textBoxUserName.Text;
                PasswordString = this.passwordBoxControl.Password;
                // The caller reads CloseResult after the window closes, so it must be set before
                // Close.
                CloseResult = System.Windows.Forms.DialogResult.OK;
                // The cast throws if IsChecked is null. The XAML check box is not three-state.
                RememberPassword = (bool)(this.chkRememberPassWord.IsChecked);
                this.Close();
            }
            else
            {
                // Without a connection the window closes with CloseResult still Cancel, so nothing
                // entered is returned.
                Utility.ShowMessageBox(Properties.Resources.NoInternetConnection, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow, -1);
                this.Close();
            }
        }

        /// <summary>
        /// close the authentication window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtnStyle_Click(object sender, RoutedEventArgs e)
        {
            // Closes without copying the fields, and CloseResult keeps its Cancel default.
            this.Close();
        }

        /// <summary>
        /// Cancel the authentication 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel still returns the entered values, with no connection check.
            SiteUrl = this.textBoxSiteUrl.Text;     //Gets the site url               
            UserName = this.textBoxUserName.Text;
            PasswordString = this.passwordBoxControl.Password;
            CloseResult = System.Windows.Forms.DialogResult.Cancel;
            RememberPassword = (bool)(this.chkRememberPassWord.IsChecked);
            this.Close();
        }

        /// <summary>
        /// When the User wants to SignOut, the Authentication window is closed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSignOut_Click(object sender, RoutedEventArgs e)
        {
            if (Utility.IsInternetConnectionAvailable())
            {
                SiteUrl = this.textBoxSiteUrl.Text;     //Gets the site url          
                UserName = this.textBoxUserName.Text;
                PasswordString = this.passwordBoxControl.Password;
                // Abort signals sign out to the caller. The remember choice is not copied here.
                CloseResult = System.Windows.Forms.DialogResult.Abort;
                this.Close();
            }
            else
            {
                Utility.ShowMessageBox(Properties.Resources.NoInternetConnection, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow, -1);
                this.Close();
            }
        }

        /// <summary>
        /// Check the chkRememberPassWord CheckBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkRememberPassWord_Checked(object sender, RoutedEventArgs e)
        {
            // Setting the value it already holds raises no new Checked event, so this does not
            // recurse.
            this.chkRememberPassWord.IsChecked = true;
        }

        /// <summary>
        /// Uncheck the chkRememberPassWord CheckBox.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkRememberPassWord_Unchecked(object sender, RoutedEventArgs e)
        {
            this.chkRememberPassWord.IsChecked = false;
            // Clearing the remember choice always leaves the password box editable.
            this.passwordBoxControl.IsEnabled = true;
        }

        /// <summary>
        /// Convert plain text into SecureString.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private SecureString ConvertToSecureString(string input)
        {
            SecureString secureString = new SecureString();
            foreach (char c in input.ToCharArray())
            {
                secureString.AppendChar(c);
            }
            return secureString;
        }
        /// <summary>
        /// Enables the window dragging by draging the grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // WindowStyle is None, so this title grid is the only drag handle. Handled stops the
            // press from reaching the outer grid. DragMove throws unless the left button is down.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
            e.Handled = true;
        }
        #endregion



    }
}
