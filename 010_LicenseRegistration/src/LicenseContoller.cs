/*
 * Shows the current license state to the host application and drives the license-update dialogs.
 * The controller reads the license type from the shared LicenseModelService instance and picks one
 * of four launcher services to run the dialog flow. UpdateLicense runs that flow, compares the
 * license type before and after, and swaps the launcher when the type changed, so the next call
 * follows the flow for the new state. GetInstance caches one controller, and passing
 * createNewInstance rebuilds both it and the model service, which re-reads the license status.
 */
using System.Windows;

namespace LicenseRegistration {
    public class LicenseContoller : ILicenseController {
        /// <summary>
        /// Passes through to a static setting in Framework.Utilities, so every controller instance
        /// shares the same value.
        /// </summary>
        public string LicenseRTFCultureString { get { return Framework.Utilities.LicenseRTFCultureString; } set { Framework.Utilities.LicenseRTFCultureString  = value; } }

        public enum EnumLicenseType {
            Basic,
            Trial,
            TrialExpired,
            Paid
        }

        private EnumLicenseType defaultLicenseType;

        private LicenseModelService licenseModelService;

        private Model_Services.Interfaces.ILauncherModelService basemodelService;

        public string LicenseTitle {
            get {
                string licenseTitle = string.Empty;
                // Basic falls through the switch and yields an empty string.
                switch ( licenseModelService.LicenseType ) {
                case EnumLicenseType.Trial:
                case EnumLicenseType.TrialExpired:
                    licenseTitle = Properties.Resources.TrailLicenseTitle;
                    break;

                case EnumLicenseType.Paid:
                    licenseTitle = Properties.Resources.PaidLicenseTitle;
                    break;
                }

                return licenseTitle;
            }
        }

        public string LicenseTrialPeriod {
            get {
                string licenseTrailPeriod = string.Empty;
                switch ( licenseModelService.LicenseType ) {
                case EnumLicenseType.Trial:
                    // Fills the resource format with the remaining day count held by the shared
                    // model service; for example, a native status of 12 gives trialRemainingDays
                    // 12.
                    licenseTrailPeriod = string.Format( Properties.Resources.ResourceManager.GetString( "TrailPeriodValue" ), LicenseModelService.GetInstance().trialRemainingDays );

                    break;

                case EnumLicenseType.TrialExpired:
                    licenseTrailPeriod = Properties.Resources.ResourceManager.GetString( "TrailPeriodExpiredValue" );
                    break;
                }

                return licenseTrailPeriod;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public LicenseContoller( bool createNewInstance = false, double scale = 0.0f, bool useSoftKeyBoard = false ) {
            // The soft-keyboard setting is applied only when a fresh instance is requested;
            // otherwise the earlier static value stays.
            if( createNewInstance ) {
                Framework.Utilities.UseSoftKeyBoard = useSoftKeyBoard;
            }

            licenseModelService = LicenseModelService.GetInstance( createNewInstance );
            InitializeModelService();
            // MenuSize is a static that each DpiChangeProtector reads when it loads; the
            // constructor's default of 0.0 matches no scale case and leaves views unscaled.
            Views.DpiChangeProtector.MenuSize = scale;
        }

        /// <summary>
        /// Get License Type
        /// </summary>
        public EnumLicenseType GetLicenseType() {
            return licenseModelService.LicenseType;
        }

        public bool UpdateLicense( Window parent = null, double windowLeftValue = 0, bool isWideBoard = false ) {
            Framework.Utilities.IsWideBoard = isWideBoard;
            // Snapshot taken before the dialogs so the result reports whether they changed the
            // license; for example, Basic before and Paid after returns true, while a Paid start,
            // whose BaseModelService shows nothing, returns false.
            defaultLicenseType = licenseModelService.LicenseType;
            // Blocks until the dialog chain of the current launcher finishes, because each view is
            // shown with ShowDialog.
            basemodelService.LaunchView( parent,windowLeftValue );
            IsLicenseUpdated();
            return !defaultLicenseType.Equals( licenseModelService.LicenseType );
        }

        public bool UpdateLicense( Framework.RegistrationProcess registrationProcess, Window parent = null, double windowLeftValue = 0, bool isWideBoard = false ) {
            // Sets the starting step on the current launcher before running it; for a
            // TrialModelService this is how a step such as Trail or Agree is chosen, since its own
            // initial step shows no window.
            basemodelService.RegistrationProcessType = registrationProcess;
            return UpdateLicense( parent, windowLeftValue, isWideBoard);
        }

        /// <summary>
        /// Get Whether the updated line sense state is valid
        /// </summary>
        public bool GetIsLicenseValid() {
            // Only Trial and Paid count as valid.
            return EnumLicenseType.Basic  != licenseModelService.LicenseType &&
                   EnumLicenseType.TrialExpired != licenseModelService.LicenseType;
        }

        private void IsLicenseUpdated() { 
            if ( !defaultLicenseType.Equals( licenseModelService.LicenseType ) ) {
                // Rebuilds the launcher for the new type, discarding its dialog state so the next
                // UpdateLicense starts from that type's first step.
                InitializeModelService();
            }
        }

        /// <summary>
        /// Initialize service
        /// </summary>
        private void InitializeModelService() {
            // Paid and any unlisted value share BaseModelService, whose LaunchView only records
            // the parent and shows no window.
            switch ( licenseModelService.LicenseType ) {
            case EnumLicenseType.Basic:
                basemodelService = new BasicModelService();
                break;

            case EnumLicenseType.TrialExpired:
                basemodelService = new TrialExpiredModelService();
                break;

            case EnumLicenseType.Trial:
                basemodelService = new TrialModelService();
                break;

            case EnumLicenseType.Paid:
            default:
                basemodelService = new BaseModelService();
                break;
            }
        }

        private static LicenseContoller licenseContoller = null;
        public static LicenseContoller GetInstance(bool createNewInstance = false, double scale = 0.0f, bool useSoftKeyBoard = false) {
            // Creates the controller on first use; a true createNewInstance then replaces the
            // cached one with a fresh controller, which in turn requests a fresh
            // LicenseModelService.
            if (licenseContoller == null) {
                licenseContoller = new LicenseContoller(createNewInstance, scale, useSoftKeyBoard);
            }

            if (licenseContoller != null && createNewInstance) {
                licenseContoller = new LicenseContoller(createNewInstance, scale, useSoftKeyBoard);
            }

            return licenseContoller;
        }
    }
}
