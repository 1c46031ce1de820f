using System;
using System.Collections.Generic;
using Libraries.Models;

using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;




namespace Libraries.ModelServices.Impl
{
    /// <summary>
    /// Holds the chosen contact source and forwards view, search, sign-out and user-name calls to
    /// it.
    /// </summary>
    public class BaseLauncherModelService
    {        
        /// <summary>
        /// Null until LaunchMailModule gets "ldap" or "gmail". Every forwarding method below
        /// dereferences it, so LaunchMailModule must run first.
        /// </summary>
        public BaseMailModelService mailModelService;        
        #region Properties & Fields

        public Action<string> LaunchView;
        public IService Service;
        #endregion

        #region Public Methods
        public BaseLauncherModelService(Action<string> viewLauncher, IService mailservice)
        {
            LaunchView = viewLauncher;
            Service = mailservice;     
        }

        public virtual void LaunchWindow()
        {
           
        }


        /// <summary>
        /// This methods loads the addmailmember view
        /// </summary>
        public void LaunchAddMailMemberView()
        {      
            LaunchView.Invoke("addmailmember");
        }

        /// <summary>
        /// This methods creates respective mail module based on the type.
        /// </summary>
        /// <param name="mailModuleType"></param>
        public virtual void LaunchMailModule(string mailModuleType)
        {
            // Matching ignores case, so "LDAP" and "Gmail" both select a source. Any other value
            // leaves the current source as it was.
            switch (mailModuleType.ToLower())
            {
                case "ldap":
                    InitializeLDAP();
                    break;
                case "gmail":
                    InitializeGmail();
                    break;                  
                default:
                    break;
            }
        }
         
        /// <summary>
        /// This methods loads the authetication window
        /// </summary>
        public void LaunchAuthenticationWindow()
        {
            mailModelService.LaunchAuthenticationWindow();
        }
        /// <summary>
        /// This method loads the Ldap Address book view
        /// </summary>
        public void LaunchAddressBookWindow()
        {
            mailModelService.LaunchAddressBookWindow();
        }
        /// <summary>
        /// This method fetch the mail ids based on the search parameters
        /// </summary>        
        /// <param name="param">Contains the search key, the name to be searched, the authentication details and the action that loads the mail ids</param>
        public List<MailMember>GetMailIds(List<object>param)
        {
           // Returns whatever the current source returns. The base source returns null.
           return mailModelService.FetchmailIDS(param);
        }
        /// <summary>
        /// This method cancel the fetch operation and resets the connection
        /// </summary>
        public void CancelFetchMailIDS(List<object> param)
        {
            mailModelService.CancelFetchMailIDS(param);
        }
        /// <summary>
        /// This methods checks the network availability
        /// </summary>        
        public bool IsNetworkAvailable()
        {
            return mailModelService.IsNetworkAvailable();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method initialize the ldap and loads the authenticatiot window
        /// </summary>
        private void InitializeLDAP()
        {
            // Replacing the source also opens its authentication view at once, so the user signs
            // in before any search.
            mailModelService = new LDAPModelService(LaunchView, Service);
            LaunchAuthenticationWindow();
        }
        /// <summary>
        /// This method initialize the gmail and loads the authenticatiot window
        /// </summary>
        private void InitializeGmail()
        {
            mailModelService = new GmailModelService(LaunchView, Service);
            LaunchAuthenticationWindow();
        }           
        #endregion

        public void SignOut()
        {
            mailModelService.SignOut();
        }

        public string GetUserName()
        {
            return mailModelService.GetUserName();
        }        
    }
}
