/*
 * Address book contract combining a locally kept member list with directory lookups; the directory
 * calls take a domain, user name, port and password, or an AuthenticationModel, and hand back
 * System.DirectoryServices search results.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using Libraries.Models;

namespace Libraries.ModelServices.Interfaces
{
    public interface IMailMemberService
    {
        IEnumerable<MailMember> GetMailMembers(string mailMemberName = null);

        bool IsDatPresent();

        void SetMailMembers(IEnumerable<MailMember> mailMembers, bool isEdited);

        void AddMailMember(string firstName, string lastName, string email, string comment);

        bool Authenticate(string domainName, string UserName, String portNumber, String Password);

        List<OrganizationUnitData> GetOrgnaizationUnitInfo(string domainName, string UserName, String portNumber, String Password);

        /// <summary>
        /// ouPath, searchType and the search value default to empty strings, so a call with only
        /// the authentication data is allowed.
        /// </summary>
        SearchResultCollection FindAll(AuthenticationModel authenticationData, String ouPath = "", string searchType = "", string serachNameval = "");

        object SendMail(IEnumerable<MailMember> selectedMembers);

        string GetProperty(SearchResult searchResult, string propertyName);

        AuthenticationModel GetLdapAuthenticationData();

        void SetLdapAuthenticationData(IEnumerable<AuthenticationModel> authenticationModel);
    }
}
