using System.Windows;

namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the LDAP or Google sign-in (AuthenticationViewComponenet).
    /// </summary>
    public partial class AuthenticationView : Window
    {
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
