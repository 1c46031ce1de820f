/*
 * WPF window whose content and behaviour come entirely from its XAML markup; the constructor only
 * loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AddressBookContactMainView.xaml
    /// </summary>
    public partial class AddressBookContactMainView : Window
    {
        public AddressBookContactMainView()
        {
            // Loads the XAML and creates its named elements, so it must run before anything uses
            // them.
            this.InitializeComponent();
        }
    }
}
