namespace LicenseRegistration.ViewComponents {
    using System.Windows.Controls;
    using Interfaces;
    using Framework;

    public partial class LicenseAgreementViewComponent : UserControl {
        /// <summary>
        /// txtenduserLicense and the thumb stay null until this call returns.
        /// </summary>
        public LicenseAgreementViewComponent() : base() {
            InitializeComponent();
        }
    }
}
