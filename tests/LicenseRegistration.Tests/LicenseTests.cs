/*
 * Checks LicenseModelService and BasicRegistrationViewModel on a machine without a registered
 * license. Both service tests obtain the service through GetInstance(true) and expect Basic, even
 * after a trial activation that the test machine does not complete. The view model test checks how
 * the OK button depends on the ID length and the chosen location.
 */
using System.Runtime.Serialization;
using LicenseRegistration;
using LicenseRegistration.Framework;
using LicenseRegistration.ViewModels;
using Xunit;

namespace LicenseRegistration.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void UnregisteredMachineIsBasic()
        {
            var service = LicenseModelService.GetInstance(true);
            Assert.Equal(LicenseContoller.EnumLicenseType.Basic, service.LicenseType);
        }

        [Fact]
        public void RefusedTrialActivationStaysBasic()
        {
            var service = LicenseModelService.GetInstance(true);
            service.ActivateTrailVersion();
            Assert.Equal(LicenseContoller.EnumLicenseType.Basic, service.LicenseType);
        }

        [Fact]
        public void OkNeeds36CharactersAtLocation0And20Elsewhere()
        {
            var viewModel = new BasicRegistrationViewModel();
            // A 20-character ID is too short at location 0, which needs 36, but enough once
            // location 1 is chosen; the location command is given a string here and an int later,
            // so it accepts both forms.
            viewModel.EntitlementId = new string('a', 20);
            viewModel.EntitlementIdChanged.Execute(null);
            Assert.False(viewModel.LicenseOKEnableStatus);

            viewModel.LocationIndexChanged.Execute("1");
            Assert.True(viewModel.LicenseOKEnableStatus);

            viewModel.LocationIndexChanged.Execute(0);
            viewModel.EntitlementId = new string('a', 36);
            viewModel.EntitlementIdChanged.Execute(null);
            Assert.True(viewModel.LicenseOKEnableStatus);
        }
    }
}
