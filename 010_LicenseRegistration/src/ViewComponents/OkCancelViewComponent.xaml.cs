/*
 * Code-behind for a user control whose content and bindings live entirely in XAML; the constructor
 * only calls InitializeComponent.
 */
namespace LicenseRegistration.ViewComponents {
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows;
    using Microsoft.Win32;
    using System.Security.Cryptography;
    using Framework;
    using System.Resources;
    using Properties;

    public partial class OkCancelViewComponent : UserControl {
        public OkCancelViewComponent() : base() {
            this.InitializeComponent();
        }
    }
}
