/*
 * Holds the state and commands for a license registration dialog: the user's location index and
 * entitlement id, an OK-enable flag derived from them, and a process type recording how the dialog
 * ended. Commands take either an element or the [parameter, event args] list from
 * CommandButtonBehavior, and resolve the owning Window from the first item. Agreeing sends the
 * window handle, location index and entitlement id to LicenseModelService, then runs closeViewCmd,
 * which the derived view models assign. OK closes the window through closeViewOnOKCommand.
 * loadLicenseInfo fills a RichTextBox from a culture-specific RTF file.
 */
using LicenseRegistration.Framework;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LicenseRegistration.ViewModels
{
    public class BaseRegistrationViewModel : BaseEntity
    {
        protected ICommand licenseAgreeCmd;
        protected ICommand closeViewCmd;
        protected ICommand closeViewOnOKCommand;
        private ICommand licenseOKCmd;
        private ICommand locationIndexChanged;
        private ICommand loadLicenseInfo;
        /// <summary>
        /// Written at the end of each command and read through SelectedRegistrationProcessType.
        /// </summary>
        protected RegistrationProcess registrationProcessType;
        private string licenseTrailPeriod = "Trail period 60 days";
        private int locationIndex = 0;
        private string entitlementId = string.Empty;
        private ICommand entitlementIdChanged;
        private ICommand licenseCodeChanged;

        public ICommand LicenseAgree { get { return licenseAgreeCmd; } set { licenseAgreeCmd = value; } }
        public ICommand CloseView { get { return closeViewCmd; } set { closeViewCmd = value; } }
        public ICommand LicenseOK { get { return licenseOKCmd; } set { licenseOKCmd = value; } }
        public ICommand LocationIndexChanged { get { return locationIndexChanged; } set { locationIndexChanged = value; } }
        public ICommand LoadLicenseInfo { get { return loadLicenseInfo; } set { loadLicenseInfo = value; } }

        public RegistrationProcess SelectedRegistrationProcessType
        {
            get { return registrationProcessType; }
            set { registrationProcessType = value; }
        }

        public string LicenseTrailPeriod
        {
            get { return licenseTrailPeriod; }
            set { licenseTrailPeriod = value; }
        }

        public string EntitlementId
        {
            get { return entitlementId; }
            set
            {
                entitlementId = value;
                Notify(nameof(EntitlementId));
            }
        }

        public int LocationIndex
        {
            get { return locationIndex; }
            set
            {
                locationIndex = value;
                Notify(nameof(LocationIndex));
            }
        }

        public ICommand EntitlementIdChanged { get { return entitlementIdChanged; } set { entitlementIdChanged = value; } }
        public ICommand LicenseCodeChanged { get { return licenseCodeChanged; } set { licenseCodeChanged = value; } }
        public bool LicenseOKEnableStatus { get; set; }

        private void changedLicenseOKEnableStatus()
        {
            // Index 0 needs exactly 36 characters; any other index needs at least 20. A
            // 25-character id enables OK only when LocationIndex is not 0.
            if (LocationIndex == 0)
                LicenseOKEnableStatus = EntitlementId.Length == 36;
            else
                LicenseOKEnableStatus = EntitlementId.Length >= 20;

            // The auto-property raises no notification itself, so bindings refresh only through
            // this call.
            Notify(nameof(LicenseOKEnableStatus));
        }

        public BaseRegistrationViewModel()
        {
            // OK closes the window and records Agree; it does not call the license service.
            licenseOKCmd = new DelegateCommand(parameter =>
            {
                closeViewOnOKCommand.Execute(parameter);
                registrationProcessType = RegistrationProcess.Agree;
            });
            licenseAgreeCmd = new DelegateCommand(parameter =>
                 {
                     var
                            closeView = parameter;
                     // Unwraps the behavior's list to reach the element; a bare element is used as
                     // it is.
                     if (parameter.GetType() == typeof(List<object>))
                     {
                         closeView = ((List<object>)parameter)[0];
                     }
                     // Registration runs before any close, while the window and its handle still
                     // exist.
                     ProcessLicenseAgreement(Window.GetWindow(closeView as FrameworkElement));

                     closeViewCmd.Execute(parameter);
                     // Set after closeViewCmd so it overrides the Disagree that the derived close
                     // commands write.
                     registrationProcessType = RegistrationProcess.AgreementConfirmed;
                 });
            locationIndexChanged = new DelegateCommand(parameter =>
            {
                // Convert.ToInt32 accepts a boxed number or a numeric string from the view.
                LocationIndex = Convert.ToInt32(parameter);
                changedLicenseOKEnableStatus();
            });
            closeViewOnOKCommand = new DelegateCommand(parameter =>
            {
                var
                      closeView = parameter;
                object args = null;
                if (parameter.GetType() == typeof(List<object>))
                {
                    closeView = ((List<object>)parameter)[0];
                    args = ((List<object>)parameter)[1];
                }
                Window.GetWindow(closeView as FrameworkElement).Close();
                // Only args whose runtime type is exactly StylusEventArgs or MouseEventArgs are
                // marked handled.
                if (args != null)
                {
                    if (args.GetType() == typeof(StylusEventArgs))
                        ((StylusEventArgs)args).Handled = true;
                    else if (args.GetType() == typeof(MouseEventArgs))
                        ((MouseEventArgs)args).Handled = true;
                }
            });
            loadLicenseInfo = new DelegateCommand(parameter =>
            {
                var
                      txtenduserLicense = parameter as RichTextBox;
                ReadLicenseInfo(txtenduserLicense);
            });
            entitlementIdChanged = new DelegateCommand(parameter =>
            {
                changedLicenseOKEnableStatus();
            });
        }

        private void ProcessLicenseAgreement(Window agreementWindow)
        {
            // WindowInteropHelper supplies the window's native handle for the service call.
            LicenseModelService.GetInstance(false).ProcessLicenseRegistration((new System.Windows.Interop.WindowInteropHelper(agreementWindow)).Handle, LocationIndex, EntitlementId);
        }

        private void ReadLicenseInfo(RichTextBox txtenduserLicense)
        {
            // Resolves eula\<culture>\license.rtf against the current directory. A culture string
            // of "de" gives eula\de\license.rtf.
            var
                    fileName = string.Format("{0}\\{1}\\{2}", "eula", Utilities.LicenseRTFCultureString, "license.rtf");
            var
                    fullname = System.IO.Path.Combine(Environment.CurrentDirectory, fileName);
            // If the file is absent, the text box keeps its current content.
            if (System.IO.File.Exists(fullname))
            {
                using (var fs = System.IO.File.Open(fullname, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // Selecting everything first makes Load replace the whole document.
                    txtenduserLicense.SelectAll();
                    txtenduserLicense.Selection.Load(fs, System.Windows.DataFormats.Rtf);
                }
            }
        }
    }
}
