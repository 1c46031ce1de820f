using System.Windows;

namespace LicenseRegistration.Model_Services.Interfaces
{
    /// <summary>
    /// A licence state's dialog flow: the step to start from and the call that shows it.
    /// </summary>
    public interface ILauncherModelService
    {
        Framework.RegistrationProcess RegistrationProcessType { get; set; }

        void LaunchView(Window parent = null, double windowLeftValue = 0);
    }
}
