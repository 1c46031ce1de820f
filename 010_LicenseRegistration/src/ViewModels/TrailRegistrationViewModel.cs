/*
 * Registration view model that starts in the Trail state; its close command shuts the window,
 * clears the location index and entitlement id, and records Disagree.
 */
using LicenseRegistration.Framework;

namespace LicenseRegistration.ViewModels
{
    public class TrailRegistrationViewModel : BaseRegistrationViewModel
    {
        public TrailRegistrationViewModel()
        {
            SelectedRegistrationProcessType = RegistrationProcess.Trail;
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
