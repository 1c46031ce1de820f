/*
 * Edits mail server settings loaded from the mail settings service and writes them back when OK is
 * pressed. Commands from the view copy the password box, the sign-in checkbox and the chosen
 * protocol into MailSettingsData. Choosing OAUTH2 fills the active server fields from the Gmail
 * values, while any other choice fills them from the SMTP values, and OAuth2VisibilityState is
 * toggled to match. OK deletes the stored mail-server credential when sign-in is unchecked, saves
 * the settings and closes the window through CancelCommand.
 */
using Libraries.Models;
using Libraries.ModelServices.Impl;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Libraries.UI.Framework;
using static Libraries.UI.Framework.Utilities;
/// <summary>
/// Library-- Libraries.UI.ViewModels
/// Class--MailSettingsViewModel
/// Scope--Mail Settings view model
/// </summary>
namespace Libraries.UI.ViewModels
{
    /// <summary>
    /// class MailSettingsViewModel inherits class  BaseEntity
    /// </summary>
    public class MailSettingsViewModel : BaseEntity
    {
        #region Properties

        /// <summary>
        /// for OAuth2 Visibility
        /// </summary>
        private Visibility oauth2VisibilityState;

        /// <summary>
        /// command to Ok button
        /// </summary>
        public ICommand OkCommand { get; set; }

        /// <summary>
        /// command to cancel button
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// command to store active directory Password
        /// </summary>
        public ICommand UpdatePasswordData { get; set; }

        /// <summary>
        /// command to set default password on UI
        /// </summary>
        public ICommand PasswordLoadedCommand { get; set; }

        /// <summary>
        /// View model to store user Mail Settings data
        /// </summary>
        public MailSettings MailSettingsData { get; set; }

        /// <summary>
        /// Gets or sets SigninStatusCommand
        /// </summary>
        public ICommand SigninStatusCommand { get; set; }

        /// <summary>
        /// Its argument is the protocol name as a string; null is ignored.
        /// </summary>
        public ICommand AuthCommand { get; set; }

        /// <summary>
        /// Fro OAuth2 property
        /// </summary>
        public Visibility OAuth2VisibilityState
        {
            // The setter notifies so the view shows or hides the protected fields when the
            // protocol changes.
            get { return oauth2VisibilityState; }
            set { oauth2VisibilityState = value; Notify("OAuth2VisibilityState"); }
        }

        #endregion

        /// <summary>
        /// Used only by OK, to delete the stored credential when sign-in is off.
        /// </summary>
        MailKitService mailKitService = new MailKitService();

        #region Constructor
        /// <summary>
        /// Constructor to initialize MailSettingsViewModel
        /// </summary>
        public MailSettingsViewModel(BaseLauncherModelService mailSettingsService)
        {
            // Assumes the launcher service wraps a MailSettingsService.
            var mailSettings = (mailSettingsService.Service as MailSettingsService).GetMailSettings();

            // When nothing is stored, the view starts from default settings; either way,
            // MailSettingsData is the object OK saves.
            if (null == mailSettings)
                this.MailSettingsData = new MailSettings();
            else
                this.MailSettingsData = new MailSettings(mailSettings);

            // Google hides these fields; every other protocol shows them.
            this.OAuth2VisibilityState = this.MailSettingsData.MailProtocol==eMAILSERVER.GOOGLE ? Visibility.Collapsed : Visibility.Visible;
            
            #region Command definitions

            #region Ok Command definition
            // Credentials go before saving, and the window closes only after the save.
            // CancelCommand is assigned later in the constructor but already exists by the time OK
            // runs.
            this.OkCommand = new DelegateCommand((parameter) =>
            {
                if (!this.MailSettingsData.SigninStatus)
                {
                    mailKitService.DeleteCredentialMailServer();
                }
                (mailSettingsService.Service as MailSettingsService).SetMailSettings(this.MailSettingsData);

                this.CancelCommand.Execute(parameter);
            });
            #endregion

            #region Command definition to Cancel
            this.CancelCommand = new DelegateCommand((parameter) =>
            {
                // Expects the view's UserControl so its hosting window can be found and closed.
                Window.GetWindow((parameter as UserControl)).Close();
            });
            #endregion

            #region Command Definition to trigger on Password Change
            // Runs on each password change, so MailSettingsData always holds what is currently
            // typed.
            this.UpdatePasswordData = new DelegateCommand((parameter) =>
            {
                // created instance of password control to get the password
                var passParameter = parameter as PasswordBox;
                // store the password in mail settings data property
                this.MailSettingsData.Password = passParameter.Password;
            });
            #endregion

            #region Command Definition to set the previously stored password on password control
            // Fills the box when it loads, because a PasswordBox password cannot be data-bound in
            // WPF.
            this.PasswordLoadedCommand = new DelegateCommand((parameter) =>
            {
                //store the stored password in local variable
                var pwd = this.MailSettingsData.Password;

                //set the stored password in password object, which is residing on UI
                (parameter as PasswordBox).Password = pwd;
            });
            #endregion

            this.SigninStatusCommand = new DelegateCommand((parameter) =>
            {
                var signininStatus = parameter as CheckBox;
                // Records the checkbox state that OK later uses to decide whether to delete the
                // stored credential.
                this.MailSettingsData.SigninStatus = (bool)signininStatus.IsChecked;
            });

            this.AuthCommand = new DelegateCommand((protocon) =>
            {
                if (protocon == null)
                {
                    return;
                }

                // Case-insensitive: "oauth2" and "OAuth2" both select Gmail.
                if (String.Compare((protocon as string).ToUpper(), "OAUTH2", true) == 0)
                {
                    this.OAuth2VisibilityState = Visibility.Collapsed;

                    // The active server, port, timeout and secure-connection fields take their
                    // Gmail-specific values, and authentication is switched on.
                    this.MailSettingsData.MailProtocol = eMAILSERVER.GOOGLE;
                    this.MailSettingsData.ServerName = this.MailSettingsData.GmailServerName;
                    this.MailSettingsData.PortNumber = this.MailSettingsData.GmailPortNumber;
                    this.MailSettingsData.MailServerTimeOut = this.MailSettingsData.GmailTimeOut;
                    this.MailSettingsData.MailServerSecureConnection = this.MailSettingsData.GmailsecureConnection;
                    this.MailSettingsData.Authentication = true;
                }
                else
                {
                    // Any other value, not only "SMTP", selects the SMTP values and turns
                    // authentication off.
                    this.OAuth2VisibilityState = Visibility.Visible;

                    this.MailSettingsData.MailProtocol = eMAILSERVER.SMTP;
                    this.MailSettingsData.ServerName = this.MailSettingsData.SmtpServerName;
                    this.MailSettingsData.MailServerTimeOut = this.MailSettingsData.TimeOut;
                    this.MailSettingsData.PortNumber = this.MailSettingsData.SmtpPortNumber;
                    this.MailSettingsData.MailServerSecureConnection = this.MailSettingsData.SecureConnection;
                    this.MailSettingsData.Authentication = false;
                }
            });     
            #endregion
        }
        #endregion
    }
    
}
