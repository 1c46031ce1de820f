/*
 * Window that builds its XAML and reports the size set on its inner licenseAgreementView element.
 */
namespace LicenseRegistration.Views {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using Framework;

    public partial class LicenseAgreementView : Window {
        /// <summary>
        /// Returns Width rather than ActualWidth, so it is NaN unless a width is set on the
        /// element; the height property works the same way.
        /// </summary>
        public double ViewActualWidth {
            get {
                return this.licenseAgreementView.Width;
            }
        }
        public double ViewActualHeight {
            get {
                return this.licenseAgreementView.Height;
            }
        }

        public LicenseAgreementView() : base() {
            this.InitializeComponent();
        }
    }
}
