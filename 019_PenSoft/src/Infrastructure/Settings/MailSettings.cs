using System;

namespace PenSoft
{
    /// <summary>
    /// The mail server the "send e-mail" function uses; the password is kept protected
    /// (Globals.EncryptPassword).
    /// </summary>
    [Serializable]
    public class MailSettings
    {
        public string MailServer { get; set; }
        public string Account { get; set; }
        public string Password { get; set; }

        public MailSettings()
        {
            MailServer = string.Empty;
            Account = string.Empty;
            Password = string.Empty;
        }

        public MailSettings(MailSettings settings)
        {
            MailServer = settings.MailServer;
            Account = settings.Account;
            Password = settings.Password;
        }
    }

    /// <summary>
    /// One entry of the mailing list.
    /// </summary>
    [Serializable]
    public class Contact
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }

        public Contact()
        {
        }

        public Contact(string name, string emailAddress)
        {
            Name = name;
            EmailAddress = emailAddress;
        }
    }

    /// <summary>
    /// The mailing list kept in the settings.
    /// </summary>
    [Serializable]
    public class AddressList : System.Collections.ObjectModel.ObservableCollection<Contact>
    {
        public AddressList()
        {
        }

        public AddressList(AddressList list)
        {
            if (list == null)
                return;
            foreach (Contact contact in list)
                Add(new Contact(contact.Name, contact.EmailAddress));
        }
    }
}
