/*
 * Contract for reading a directory address book through System.DirectoryServices: authenticate,
 * fetch contacts, search with optional unit and filter strings, and list organizational units.
 * Authenticate may be called without data, and every other call takes it.
 */
using System.Collections.Generic;
using System.DirectoryServices;

namespace PenSoft
{
    public interface IAddressBookService
    {
        bool Authenticate(AuthenticationData ldapAuthenticationData = null);

        IEnumerable<ContactData> GetContacts(AuthenticationData authenticationData);

        SearchResultCollection FindAll(AuthenticationData authenticationData, string ouPath = "", string searchType = "", string searchName = "");

        List<string> GetOUPath(AuthenticationData authenticationData);

        List<OrganizationUnitData> GetOrgnaizationUnitInfo(AuthenticationData authenticationData);
    }
}
