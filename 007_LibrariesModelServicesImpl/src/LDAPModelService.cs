using System;
using System.DirectoryServices;
using System.Collections.Generic;
using Libraries.ModelServices.Interfaces;
using Libraries.Models;
using Libraries.UI.Framework;
using System.Windows;

namespace Libraries.ModelServices.Impl
{
    /// <summary>
    /// This class used to handle the ldap server operations
    /// </summary>
    public class LDAPModelService : BaseMailModelService
    {
        #region Properties & Fields
        SearchResultCollection collectionData = null;
        private string cultureName = string.Empty;
        FrameworkElement uiElement = null;
        Dictionary<string, QueryAddress> querySearchKeys = new Dictionary<string, QueryAddress>();
        #endregion

        #region Public Methods
        public LDAPModelService(Action<string> viewLauncher, IService mailmemberService) : base(viewLauncher, mailmemberService)
        {           
            // Directory attributes searched for first and last name, keyed by culture name.
            querySearchKeys.Add("en-US", new QueryAddress("givenName", "sn"));
            querySearchKeys.Add("ja-JP", new QueryAddress("DisplayName", "msDS-PhoneticDisplayName"));

            // Any culture other than en-US or ja-JP falls back to en-US, so the lookup in
            // querySearchKeys has a key. The ja-JP case is normalized to the exact key.
            cultureName = Utilities.LicenseRTFCultureString;
            switch (cultureName.ToLower())
            {
                case "en-us":
                    cultureName = "en-US";
                    break;
                case "ja-jp":
                    cultureName = "ja-JP";
                    break;
                default:
                    cultureName = "en-US"; // Always pass EN-US if culture does not match
                    break;
            }            
        }
        /// <summary>
        /// This methods loads the ldap authentication view
        /// </summary>
        public override void LaunchAuthenticationWindow()
        {
            LaunchView.Invoke("AuthenticationView");
        }
        /// <summary>
        /// This methods fetch the mail id list based on the search param
        /// </summary>        
        public override List<MailMember> FetchmailIDS(List<object> paramlist)
        {
            // Parameters are told apart by runtime type, not position. If an item of the same type
            // appears twice, the later one wins.
            int key = 0;
            string firstChar = string.Empty;
            AuthenticationModel authenticationModel = null;
            string propertyName = string.Empty;

            foreach (var item in paramlist)
            {
                if (typeof(int) == item.GetType())
                {
                    key = (int)item;
                }
                else if(typeof(string) == item.GetType())
                {
                    firstChar = (string)item;
                }
                else if(typeof(AuthenticationModel) == item.GetType())
                {
                    authenticationModel = (AuthenticationModel)item;
                }
                else 
                {
                    // Any item that is not an int, string or AuthenticationModel must be an
                    // Action<MailMember>, or this cast throws.
                    AddNewMailMemberAction = (Action<MailMember>)item;
                }
            }
            // Key 0 searches the first-name attribute; any other value searches the last-name
            // attribute.
            propertyName = key == 0 ? querySearchKeys[cultureName].FirstName : querySearchKeys[cultureName].LastName;
            // Kept in a field so CancelFetchMailIDS can drop the result set.
            SearchResultCollection fetchedData = mailMemberService.FindAll(authenticationModel, string.Empty, propertyName, firstChar);
            collectionData = fetchedData;
            try
            {
                return GetMailMemberList(fetchedData);
            }
            finally
            {
                if (fetchedData != null)
                {
                    fetchedData.Dispose();
                }
            }
        }     
        private List<MailMember> GetMailMemberList(SearchResultCollection collectionData)
        {
            List<MailMember> mailMemberList = new List<MailMember>();
            try
            {
                if (null != collectionData)
                {
                    foreach (SearchResult item in collectionData)
                    {

                        // CancelFetchMailIDS nulls the callback. Seeing null here means the user
                        // cancelled, so the view is told to clear and the members read so far are
                        // discarded.
                        if (AddNewMailMemberAction == null)
                        {
                            ClearMailMemberAction(false);
                            mailMemberList.Clear();
                            break;

                        }
                        string mail = mailMemberService.GetProperty(item, "mail");
                        string firstName = mailMemberService.GetProperty(item, querySearchKeys[cultureName].FirstName);
                        string lastName = mailMemberService.GetProperty(item, querySearchKeys[cultureName].LastName);
                        // When both name attributes are empty, displayName is used as the first
                        // name.
                        firstName = string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName) ? mailMemberService.GetProperty(item, "displayName") : firstName;
                        // Entries with no name and no mail address are skipped.
                        if (!string.IsNullOrEmpty(firstName) || !string.IsNullOrEmpty(lastName) || !string.IsNullOrEmpty(mail))
                        {
                            firstName = string.IsNullOrEmpty(firstName) ? string.Empty : firstName;
                            lastName = string.IsNullOrEmpty(lastName) ? string.Empty : lastName;
                            // Each member goes to the callback as soon as it is read, so the view
                            // fills progressively. The same member is also collected for the
                            // return value.
                            AddNewMailMemberAction(new MailMember(firstName, lastName, mail, string.Empty, false, false));
                            mailMemberList.Add(new MailMember(firstName, lastName, mail, string.Empty, false, false));
                        }
                    }
                }
            }
            catch (Exception)
            {                
                // A failed read gives null, not the members read so far.
                mailMemberList = null;
            }
            finally
            {
                // Runs after a normal finish or after an exception, but not after a cancel,
                // because the callback is then null.
                if (AddNewMailMemberAction != null)
                {
                    AddNewMailMemberAction(null); // Adding null indicates, all the mailmembers received
                }
            }
            return mailMemberList;
        }
        /// <summary>
        /// This method cancels the earlier fetch operation
        /// </summary>
        public override void CancelFetchMailIDS(List<object> paramList)
        {
            // paramList[0] must be an Action<bool>. It is stored before the callback is cleared,
            // so the fetch loop finds it when it sees the null callback.
            ClearMailMemberAction = (Action<bool>)paramList[0];
            AddNewMailMemberAction = null;
            //Reset the ldap connection by  disposing the collection by which 
            //connection status becomes idle.
            collectionData = null;
        }
        /// <summary>
        /// This method check the network availability
        /// </summary>        
        public override bool IsNetworkAvailable()
        {
            return Utilities.IsNetworkConnected();
        }
        #endregion
    }

    /// <summary>
    /// This class is a helper class to fetch details from the ldap connection of firstname and lastname
    /// </summary>
    public class QueryAddress
    {
        #region Properties

        public string FirstName
        {
            get;
            set;
        }

        public string LastName
        {
            get;
            set;
        }
        #endregion

        public QueryAddress()
        {
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
        }

        public QueryAddress(string firstname, string lastname)
        {
            this.FirstName = firstname;
            this.LastName = lastname;
        }
    }

}
