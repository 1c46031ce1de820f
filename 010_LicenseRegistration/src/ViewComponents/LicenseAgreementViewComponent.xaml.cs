namespace LicenseRegistration.ViewComponents {
    using System.Windows.Controls;
    using Framework;

    public partial class LicenseAgreementViewComponent : UserControl {
        /// <summary>
        /// txtenduserLicense and the thumb stay null until this call returns.
        /// </summary>
        public LicenseAgreementViewComponent() : base() {
            InitializeComponent();
        }

        /// <summary>
        /// The licence text is read into the box once the view model is in place.
        /// </summary>
        private void usrCtrlEndUserAgreement_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            var viewModel = DataContext as ViewModels.BaseRegistrationViewModel;
            if (viewModel != null) {
                viewModel.LoadLicenseInfo.Execute(txtenduserLicense);
            }
        }
    }
}
