/*
 * Code-behind for the entitlement ID box: a tap or click opens the on-screen keyboard, each edit
 * is copied into the view model before its EntitlementIdChanged command runs, and the box takes
 * focus on load.
 */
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

        private void txtEntitlementID_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // WPF also raises promoted mouse events for stylus input, so returning here stops the
            // keyboard from opening a second time after the stylus handler.
            if (e.StylusDevice != null) {
                return;
            }
            Utilities.LoadOnscreenKeyBoard();
        }

        /// <summary>
        /// The typed ID goes to the view model, which then re-checks whether OK may be pressed.
        /// </summary>
        private void txtEntitlementID_TextChanged(object sender, TextChangedEventArgs e) {
            var viewModel = DataContext as ViewModels.BaseRegistrationViewModel;
            if (viewModel != null) {
                // The ID is stored first so the command sees the new text.
                viewModel.EntitlementId = txtEntitlementID.Text;
                viewModel.EntitlementIdChanged.Execute(null);
            }
        }

        private void usrCtrlRegistration_Loaded(object sender, RoutedEventArgs e) {
            // Focus() only succeeds on a focusable element that is in the visual tree, hence this
            // flag and running in Loaded.
            this.txtEntitlementID.Focusable = true;
            this.txtEntitlementID.Focus();
        }
    }
}
