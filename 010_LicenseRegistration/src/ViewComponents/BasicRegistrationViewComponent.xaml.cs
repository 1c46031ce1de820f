/*
 * Code-behind for a XAML user control; the constructor only builds the markup-defined content.
 */
namespace LicenseRegistration.ViewComponents {
    using System.Windows.Controls;
    using System.Windows;
    using Framework;

    public partial class BasicRegistrationViewComponent : UserControl {
        public BasicRegistrationViewComponent() : base() {
            this.InitializeComponent();
        }
    }
}
