/*
 * Window that builds its XAML and reports the Width and Height set on its inner
 * trialRegistrationView element, which WPF leaves NaN when unset.
 */
namespace LicenseRegistration.Views {
    using System.Windows;

    public partial class TrailRegistrationView : Window {
        public double ViewActualWidth {
            get {
                return this.trialRegistrationView.Width;
            }
        }
        public double ViewActualHeight {
            get {
                return this.trialRegistrationView.Height;
            }
        }

        public TrailRegistrationView() : base() {
            this.InitializeComponent();
        }
    }
}
