/*
 * Registration view model that adds a trial command and defines closing without agreement. Trial
 * activates the trial through LicenseModelService, closes the window and records Trail. Close
 * shuts the window, clears the location index and entitlement id through their notifying setters,
 * and records Disagree.
 */
using LicenseRegistration.Framework;
using System.Windows.Input;

namespace LicenseRegistration.ViewModels
{
    public class BasicRegistrationViewModel : BaseRegistrationViewModel
    {
        private ICommand licensetrailCmd;

        public ICommand LicenseTrail { get { return licensetrailCmd; } set { licensetrailCmd = value; } }

        public BasicRegistrationViewModel()
        {
            SelectedRegistrationProcessType = RegistrationProcess.BasicConfirmation;
            licensetrailCmd = new DelegateCommand(parameter =>
            {
                LicenseModelService.GetInstance(false).ActivateTrailVersion();
                closeViewOnOKCommand.Execute(parameter);
                registrationProcessType = RegistrationProcess.Trail;
            });
            closeViewCmd = new DelegateCommand(parameter =>
            {
                closeViewOnOKCommand.Execute(parameter);
                LocationIndex = 0;
                EntitlementId = string.Empty;
                registrationProcessType = RegistrationProcess.Disagree;
            });
        }
    }
}
