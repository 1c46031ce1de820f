using System.Windows;
using Libraries.UI.ViewModels;
namespace Libraries.UI.Views
{
    /// <summary>
    /// Window of the mail program that hosts the LDAP or Gmail contact search (BaseAddressViewModel).
    /// </summary>
    public partial class LDAPView : Window
    {
        public LDAPView()
        {
            this.InitializeComponent();
            // The view model takes the grid (its row 2 shows progress) and starts the first fetch.
            this.Loaded += (s, e) => (this.DataContext as BaseAddressViewModel)?.LoadedCommand.Execute(this.grdContent);
        }
    }
}
