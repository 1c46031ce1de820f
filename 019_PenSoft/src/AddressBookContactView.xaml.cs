/*
 * Reusable WPF user control defined wholly in XAML; this class only loads that markup when
 * constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for AddressBookContactView.xaml
    /// </summary>
    public partial class AddressBookContactView : UserControl
    {
        public AddressBookContactView()
        {
            // Builds the control's visual tree from XAML; named elements are null until this call.
            this.InitializeComponent();
        }
    }
}
