namespace LicenseRegistration.ViewComponents {
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Input;
    using Framework;

    public partial class RegistrationViewComponent : UserControl {
        public RegistrationViewComponent() : base() {
            this.InitializeComponent();
        }

        private void txtEntitlementID_PreviewStylusDown(object sender, StylusDownEventArgs e) {
            Utilities.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// Pen taps also raise promoted mouse events; skipping those makes a tap open the keyboard
        /// only once.
        /// </summary>
        private void txtEntitlementID_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            if (e.StylusDevice != null) {
                return;
            }
            Utilities.LoadOnscreenKeyBoard();
        }

        private void usrCtrlRegistration_Loaded(object sender, RoutedEventArgs e) {
            // Focus fails on a non-focusable element, so this is set first.
            this.txtEntitlementID.Focusable = true;
            this.txtEntitlementID.Focus();
        }
    }
}
