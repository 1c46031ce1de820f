using System;
using System.Collections.Generic;
using Libraries.Models;
using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;

namespace Libraries.ModelServices.Impl
{
    /// <summary>
    /// Default contact source. Every virtual member is an empty or placeholder body that a concrete
    /// source overrides.
    /// </summary>
    public class BaseMailModelService
    {
        #region Properties & Fields
        protected IMailMemberService mailMemberService;
        protected Action<MailMember> AddNewMailMemberAction;
        protected Action<bool> ClearMailMemberAction;
        protected Action<string> LaunchView;
        #endregion

        #region Public Methods

        public BaseMailModelService(Action<string> viewLauncher, IService mailMemberService)
        {
            LaunchView = viewLauncher;
            // The service passed in must be a MailMemberService. Any other IService implementation
            // makes this cast throw InvalidCastException.
            this.mailMemberService = (MailMemberService)mailMemberService;
        }       
        public virtual void LaunchAuthenticationWindow()
        {

        }

        /// <summary>
        /// Loads the ldap address view
        /// </summary>
        public void LaunchAddressBookWindow()
        {
            LaunchView.Invoke("LDAPView");
        }
        /// <summary>
        /// This methods fetch the mail id list based on the search param
        /// </summary>        
        public virtual List<MailMember>FetchmailIDS(List<object>param)
        {
            // Callers get null from any source that does not override this search.
            return null;
        }
        /// <summary>
        /// This method cancels the earlier fetch operation
        /// </summary>
        public virtual void CancelFetchMailIDS(List<object> param)
        {
           
        }
        /// <summary>
        /// This method check the network availability
        /// </summary>       
        public virtual bool IsNetworkAvailable()
        {
            return false;
        }
        /// <summary>
        /// Logs out of the current session
        /// </summary>
        public virtual void SignOut()
        {           
            
        }

        public virtual string GetUserName()
        {
            // Placeholder name, returned when a source does not supply its own.
            return "user";
        }
        #endregion
    }
}
