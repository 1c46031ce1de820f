/*
 * Connects to an Active Directory server over LDAP with the credentials held in an
 * AuthenticationData object, and reads organizational units and user contacts from it.
 * Authenticate must run first. It binds to the server and sets IsValidated, and each public query
 * method returns null until that flag is true. The private helpers each build their own LDAP path
 * from domain and port, open a fresh DirectoryEntry, treat a non-empty Guid as proof that the bind
 * worked, and then run a DirectorySearcher. The four search helpers swallow any exception and
 * return what they gathered up to that point: a partial or empty list, or null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using System.Security.Permissions;

namespace PenSoft
{
    public class AddressBookService : IAddressBookService
    {
        public bool Authenticate(AuthenticationData authenticationData = null)
        {
            bool expectedResult = false;

            if (null == authenticationData)
                return expectedResult;

            var portDomain = "LDAP://" + authenticationData.DomainName + ":" + authenticationData.PortNumber ?? "";
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(portDomain, authenticationData.NetworkUserName, authenticationData.NetworkPassword, AuthenticationTypes.Secure))
                {
                    // DirectoryEntry binds lazily, so reading Guid is what actually contacts the
                    // server. Rejected credentials surface as an exception caught below, and an
                    // empty Guid also counts as a failed bind.
                    if (new Guid() != entry.Guid)
                    {
                        expectedResult = true;
                        // The flag written here gates GetContacts, FindAll, GetOUPath and
                        // GetOrgnaizationUnitInfo.
                        authenticationData.IsValidated = true;
                    }     
                    else
                    {
                        expectedResult = false;
                        authenticationData.IsValidated = false;
                    }
                }
            }
            catch (Exception)
            {
                expectedResult = false;
            }

            return expectedResult;
        }

        /// <summary>
        /// Returns null for a null argument or for unvalidated credentials. Otherwise it returns
        /// every user in the domain that has a mail address.
        /// </summary>
        public IEnumerable<ContactData> GetContacts(AuthenticationData authenticationData)
        {
            if (null == authenticationData)
                return null;

            if (authenticationData.IsValidated)
            {
                return GetAllUsersFullDetails(authenticationData.DomainName, authenticationData.PortNumber, authenticationData.NetworkUserName, authenticationData.NetworkPassword);
            }

            return null;
        }

        /// <summary>
        /// An empty ouPath makes FindAllUsers search from the domain root. searchType is used as
        /// the attribute name and serachNameval as the substring looked for in it.
        /// </summary>
        public SearchResultCollection FindAll(AuthenticationData authenticationData, string ouPath = "", string searchType = "", string serachNameval = "")
        {
            if (null == authenticationData)
                return null;

            if (authenticationData.IsValidated)
            {
                return FindAllUsers(ouPath, authenticationData.PortNumber, authenticationData.NetworkUserName, authenticationData.NetworkPassword, authenticationData.DomainName, searchType, serachNameval);
            }

            return null;
        }

        /// <summary>
        /// To Get the Organizational Unit path.
        /// </summary>
        /// <param name="authenticationData"></param>
        /// <returns></returns>
        public List<string> GetOUPath(AuthenticationData authenticationData)
        {
            if (null == authenticationData)
                return null;

            if (authenticationData.IsValidated)
            {
                return GetDefaultOU(authenticationData.DomainName, authenticationData.PortNumber, authenticationData.NetworkUserName, authenticationData.NetworkPassword);
            }

            return null;
        }


        /// <summary>
        /// To Get the Organizational Unit names.
        /// </summary>
        /// <param name="authenticationData"></param>
        /// <returns></returns>
        public List<OrganizationUnitData> GetOrgnaizationUnitInfo(AuthenticationData authenticationData)
        {
            if (null == authenticationData)
                return null;

            if (authenticationData.IsValidated)
            {
                // The returned list starts with an "All" entry whose path is empty. Callers index
                // into this list, and that empty path leads FindAllUsers back to the domain root.
                return GetDefaultOranizationUnitInfo(authenticationData.DomainName, authenticationData.PortNumber, authenticationData.NetworkUserName, authenticationData.NetworkPassword);
            }

            return null;
        }

        /// <summary>
        /// Private Method to fetch Organization Default structure which holds path and readable OU names as provided in AD server
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="portName"></param>
        /// <param name="userID"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static List<OrganizationUnitData> GetDefaultOranizationUnitInfo(string domain, string portName, string userID, string password)
        {
            List<OrganizationUnitData> strOgranizationOU = new List<OrganizationUnitData>();

            string aPortDomain = "LDAP://" + domain + ":" + portName ?? "";
            // Entry 0 is "All" with an empty path. It is added before the bind, so it is present
            // even when the server cannot be reached.
            strOgranizationOU.Add(new OrganizationUnitData("All", ""));
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(aPortDomain, userID, password, AuthenticationTypes.Secure))
                {
                    if ((new Guid()) != entry.Guid)
                    {
                        DirectorySearcher ouSearcher = new DirectorySearcher(entry);
                        ouSearcher.Filter = "(objectCategory=organizationalUnit)";
                        // Each OU found adds one entry. An OU named "Sales" is shown as
                        // "Organization: Sales" and keeps the result's LDAP path for later
                        // searches.
                        foreach (SearchResult entity in ouSearcher.FindAll())
                        {
                            strOgranizationOU.Add(new OrganizationUnitData("Organization: " + entity.Properties["ou"][0].ToString(), entity.Path));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strOgranizationOU;
        }

        /// <summary>
        /// Private Method to fetch Organization Default structure which holds path without OU names as provided in AD server
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="portName"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static List<string> GetDefaultOU(string domain, string portName, string userName, string password)
        {
            // Runs the same OU search as GetDefaultOranizationUnitInfo but returns bare paths with
            // no "All" entry. An index into this list and an index into the named list therefore
            // differ by one.
            List<string> strDefaultOU = new List<string>();

            string strPortDomain = "LDAP://" + domain + ":" + portName ?? "";
            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(strPortDomain, userName, password, AuthenticationTypes.Secure))
                {
                    if ((new Guid()) != entry.Guid)
                    {
                        DirectorySearcher ouSearcher = new DirectorySearcher(entry);
                        ouSearcher.Filter = "(objectCategory=organizationalUnit)";
                        foreach (SearchResult entity in ouSearcher.FindAll())
                        {
                            strDefaultOU.Add(entity.Path);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strDefaultOU;
        }

        /// <summary>
        /// Returns the person user objects under strPath that match, or null when the bind fails or
        /// anything throws.
        /// </summary>
        private static SearchResultCollection FindAllUsers(string strPath, string portName, string userName, string password, string domain, string searchType, string searchName)
        {
            SearchResultCollection results = null;

            // An empty path, as sent for the "All" OU, falls back to the domain root.
            if (string.IsNullOrEmpty(strPath))
            {
                strPath = "LDAP://" + domain + ":" + portName ?? "";
            }

            try
            {
                using (DirectoryEntry aEntry = new DirectoryEntry(strPath, userName, password, AuthenticationTypes.Secure))
                {
                    if (aEntry.Guid != new Guid())
                    {
                        DirectorySearcher directorySearcher = null;
                        // With searchType "mail" and searchName "smith" the filter is
                        // (&(ObjectCategory=person)(ObjectClass=user)(mail=*smith*)). The name is
                        // escaped so that its characters are matched literally inside the
                        // wildcards.
                        string strName = string.Format("(&(ObjectCategory=person)(ObjectClass=user)({0}=*{1}*))", searchType, EscapeFilterValue(searchName));
                        // Without a search name the formatted filter is not used, and every person
                        // user under the path is returned.
                        if (!string.IsNullOrEmpty(searchName))
                        {
                            directorySearcher = new DirectorySearcher(aEntry, strName);
                        }
                        else
                        {
                            directorySearcher = new DirectorySearcher(aEntry, "(&(ObjectCategory=person)(ObjectClass=user))");
                        }
                        results = directorySearcher.FindAll();
                    }
                }
            }
            catch (Exception)
            {
            }
            return results;
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder();
            // Each special character becomes a backslash plus its two-digit hex code, so "a*(b)"
            // becomes "a\2a\28b\29". The backslash itself is escaped too, so a backslash in the
            // input cannot combine with the following characters into an escape.
            foreach (char character in value)
            {
                switch (character)
                {
                    case '\\': escaped.Append(@"\5c"); break;
                    case '*': escaped.Append(@"\2a"); break;
                    case '(': escaped.Append(@"\28"); break;
                    case ')': escaped.Append(@"\29"); break;
                    case '\0': escaped.Append(@"\00"); break;
                    default: escaped.Append(character); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Gets all the users having a mail address present in the AD Server
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="portnumber"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        private static IEnumerable<ContactData> GetAllUsersFullDetails(string domain, string portnumber, string userName, string password)
        {
            string strPath = "LDAP://" + domain + ":" + portnumber ?? "";
            
            List<ContactData> dataList = new List<ContactData>();

            try
            {
                using (DirectoryEntry entry = new DirectoryEntry(strPath, userName, password, AuthenticationTypes.Secure))
                {
                    if ((new Guid()) != entry.Guid)
                    {
                        // Unlike FindAllUsers, this search has no name condition and starts at the
                        // domain root.
                        DirectorySearcher ldapSearcher = new DirectorySearcher(entry, "(&(ObjectCategory=user))");

                        foreach (SearchResult srhObject in ldapSearcher.FindAll())
                        {
                            string email = GetProperty(srhObject, "mail");
                            string first_name = GetProperty(srhObject, "givenName");
                            string last_name = GetProperty(srhObject, "sn");

                            // When both givenName and sn are missing, displayName stands in as the
                            // first name. A user with only displayName "Build Service" gets that
                            // as first name and a null last name.
                            first_name = string.IsNullOrEmpty(first_name) && string.IsNullOrEmpty(last_name) ? GetProperty(srhObject, "displayName") : first_name;

                            // Users without a mail value are skipped, so every contact returned
                            // has an email address.
                            if (!string.IsNullOrEmpty(email))
                            {
                                dataList.Add(new ContactData(first_name, last_name, email));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return dataList;
        }


        /// <summary>
        /// Returns the first value of the attribute as a string. It returns null when the attribute
        /// is absent or when its first value is not a string, such as a byte array.
        /// </summary>
        [EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
        public static string GetProperty(SearchResult searchResult, string propertyName)
        {
            if (searchResult.Properties.Contains(propertyName))
            {
                return searchResult.Properties[propertyName][0] as string;
            }

            return null;
        }
    }
}
