using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AddressBookMainView.xaml
    /// </summary>
    public partial class AddressBookMainView : Window
    {
        public AddressBookMainView()
        {
            // Builds the window from XAML; the layout is currently an empty grid.
            this.InitializeComponent();
        }
    }
}
