using System.Windows;

namespace LicenseRegistration {
    /// <summary>
    /// The public face of LicenseContoller, as the view models and the main program hold it.
    /// </summary>
    public interface ILicenseController {
        string LicenseRTFCultureString { get; set; }

        string LicenseTitle { get; }

        string LicenseTrialPeriod { get; }

        LicenseContoller.EnumLicenseType GetLicenseType();

        bool UpdateLicense( Window parent = null, double windowLeftValue = 0, bool isWideBoard = false );

        bool UpdateLicense( Framework.RegistrationProcess registrationProcess, Window parent = null, double windowLeftValue = 0, bool isWideBoard = false );

        bool GetIsLicenseValid();
    }
}
