/*
 * WPF user control whose layout and bindings live in XAML; construction just loads that markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AddressBookDataDisplayView.xaml
    /// </summary>
    public partial class AddressBookDataDisplayView : UserControl
    {
        public AddressBookDataDisplayView()
        {
            // Builds the control's elements from XAML; named elements cannot be used before this
            // call.
            this.InitializeComponent();
        }
    }
}
