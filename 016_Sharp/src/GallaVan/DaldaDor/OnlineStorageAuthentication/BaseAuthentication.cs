/*
 * Keeps the login state for an online-storage connection and moves it between a local credential
 * file and a login window. Initialize must run first: it builds credentialPath under the local
 * application data folder from secretFolder and secretFileName, and loads any saved login from
 * that file. SaveCredentials and SignOut both read credentialPath. LaunchAuthenticationWindow
 * shows the dialog on the UI thread and turns its close result into an AuthenticationResult. OK
 * saves the credentials, and Abort signs out.
 */
using Sharp.CustomDialog.GallaVanUtility;
using System;
using System.Collections.Generic;
using Sharp.CustomDialog;
using System.IO;
using System.Linq;

namespace GallaVan.DaldaDor.OnlineStorageAuthentication
{
    public class BaseAuthentication:IAuthentication
    {
        /// <summary>
        /// NONE marks that no login has been tried; SharePointAccess.Login treats it as the signal
        /// to create a fresh authenticator.
        /// </summary>
        public enum AuthenticationResult
        {
            NONE, SUCCESS, FAILURE, CANCEL, WRONGSITEURL, TIMEOUT
        }

        /// <summary>
        /// Credential file path
        /// </summary>
        protected string credentialPath = null;

        /// <summary>
        /// Login details for sharepoint
        /// </summary>
        public LoginInfo logininfo = null;

        /// <summary>
        /// FileHelper object to read and write data for credential path
        /// </summary>
        protected IFileHelper fileHelper = null;
        protected Authentication authenticationWin = null;

        /// <summary>
        /// Name of the subfolder under local application data that holds the credential file; it
        /// must be set before Initialize.
        /// </summary>
        public string secretFolder = null;
        /// <summary>
        /// File name joined onto the secret folder to form credentialPath; it must be set before
        /// Initialize.
        /// </summary>
        public string secretFileName = null;
        /// <summary>
        /// When set, SharePointAccess lists drives of this site instead of the root site and skips
        /// calling Authenticate.
        /// </summary>
        public virtual Microsoft.Graph.Site SelectedSite { get; set; } = null;

        public BaseAuthentication()
        {
            logininfo = new LoginInfo();
            fileHelper = new FileHelper();
        }

        /// <summary>
        /// Initialize the credential Path
        /// </summary>
        public virtual void Initialize()
        {
            try
            {
                // If secretFolder is null, Path.Combine throws; the outer catch swallows it and
                // credentialPath stays null.
                string secretFolderPath=Path.Combine(new string[] { Path.Combine(Utility.GetLocalApplicationDataFolder(), secretFolder) });
                if (!Directory.Exists(secretFolderPath))
                {
                    Directory.CreateDirectory(secretFolderPath);
                }
                credentialPath = Path.Combine(secretFolderPath, secretFileName);

                if (File.Exists(credentialPath))
                {
                    // Each entry is a comma-separated line; for example "a,b,True" becomes
                    // LoginInfo("a", "b", OneDriveStorage, true).
                    List<string> credential = new List<string>(fileHelper.ConvertBinData(credentialPath));

                    credential.ForEach((string authenticationdata) =>
                    {
                        string[] linedata = authenticationdata.Split(',');
                        // Lines with fewer than three fields are skipped, and each valid line
                        // replaces logininfo, so the last valid line wins; a third field that is
                        // not a boolean makes Convert.ToBoolean throw, which ends the loop through
                        // the outer catch.
                        if (linedata.Count() >= 3)
                        {
                            logininfo = new LoginInfo(linedata[0], linedata[1],
                                                               DialogResult.StorageType.OneDriveStorage,
                                                               Convert.ToBoolean(linedata[2]));
                        }
                    });
                }

            }
            catch (Exception) { }
        }

        /// <summary>
        /// This Method will lauch the window and will get the login result
        /// </summary>
        /// <returns></returns>
        public virtual AuthenticationResult LaunchAuthenticationWindow()
        {
            Authentication authenticationWindow = null;
            // Dispatcher.Invoke runs synchronously, so the dialog has closed and
            // authenticationWindow is assigned before the switch below reads it.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                authenticationWindow = new Authentication(logininfo);
                authenticationWindow.ShowDialog();
            }));
            AuthenticationResult result;
            // Any exception while reading the window's result, including a window that was never
            // created, maps to CANCEL.
            try
            {
                switch (authenticationWindow.CloseResult)
                {
                    case System.Windows.Forms.DialogResult.OK:
                        logininfo.SiteUrl = authenticationWindow.SiteUrl;
                        logininfo.UserName = authenticationWindow.UserName;
                        logininfo.PasswordString = authenticationWindow.PasswordString;
                        logininfo.RememberPassword = authenticationWindow.RememberPassword;
                        // The fields are copied first so that SaveCredentials writes the values
                        // just entered; it persists them only if they pass IsValid.
                        SaveCredentials();
                        result = AuthenticationResult.SUCCESS;
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        result = AuthenticationResult.CANCEL;
                        break;
                    case System.Windows.Forms.DialogResult.Abort:
                        // Abort is treated as a sign-out, and the result comes from whatever
                        // Authenticate returns after the credentials are cleared.
                        result = SignOut();
                        break;
                    default:
                        result = AuthenticationResult.FAILURE;
                        break;
                }
            }
            catch
            {
                result = AuthenticationResult.CANCEL;
            }

            return result;
        }

        public virtual BaseAuthentication.AuthenticationResult Authenticate()
        {
            // The base class always reports FAILURE; subclasses override this to do the real
            // login.
            return BaseAuthentication.AuthenticationResult.FAILURE;
        }

        /// <summary>
        /// Save the Credentials
        /// </summary>
        public virtual void SaveCredentials()
        {
            if (logininfo.IsValid())
            {
                if (File.Exists(credentialPath))
                {
                    // The old file is deleted so the write leaves exactly one saved login.
                    File.Delete(credentialPath);
                }
                fileHelper.Write(this.credentialPath, new List<LoginInfo>(new LoginInfo[] { logininfo }));
            }
        }

        /// <summary>
        /// To Signout from credentials
        /// </summary>
        /// <returns></returns>
        public virtual AuthenticationResult SignOut()
        {
            if (File.Exists(credentialPath))
                File.Delete(credentialPath);

            // RememberPassword is left as it was; only the site, user and password are cleared.
            logininfo.SiteUrl = null;
            logininfo.UserName = null;
            logininfo.PasswordString = null;
            return this.Authenticate();
        }
    }
}
