using PenSoft;
using Xunit;

namespace SHPenSoftware.Tests
{
    /// <summary>
    /// The directory (LDAP) contact list of the address book, before the view binds to it.
    /// </summary>
    public class AddressBookTests
    {
        [Fact]
        public void SortingBeforeAnyFetchLeavesTheListEmpty()
        {
            var model = new LDAPSettingsViewModel(0);
            model.SortAddressBookContacts.Execute("First Name");
            Assert.Null(model.AddressBookContactList);
        }
    }
}
