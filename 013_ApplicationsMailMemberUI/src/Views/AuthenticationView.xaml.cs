using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the LDAP or Google sign-in (AuthenticationViewComponenet).
    /// </summary>
    public partial class AuthenticationView : Window
    {
        /// <summary>
        /// Declared width of the hosted content, used to place the window on a wide board.
        /// </summary>
        public double ViewActualWidth
        {
            get { return this.authenticationComponent.Width; }
        }

        public double ViewActualHeight
        {
            get { return this.authenticationComponent.Height; }
        }

        public AuthenticationView()
        {
            this.InitializeComponent();
        }

        public void ShowGmailGrid()
        {
            this.authenticationComponent.ShowGmailGrid();
        }

        public void ShowALdapGrid()
        {
            this.authenticationComponent.ShowALdapGrid();
        }
    }
}
