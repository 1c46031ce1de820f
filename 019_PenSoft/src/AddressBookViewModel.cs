/*
 * Holds the contact list shown in the address book window, loading it on construction and saving
 * it when the close command runs. ReadDatFile decrypts addr.bin with a key filled in by the native
 * GetKeyByte call and appends lines from a plain addr.dat. It turns each comma-separated line into
 * a ContactData. WriteDatFile writes the list back to addr.bin and deletes addr.dat. The commands
 * add, edit, delete, sort and import contacts through LDAP, opening child dialogs through
 * UILauncher and reading their view models once the launch call returns. sortDirections keeps a
 * per-column direction and is filled by UpdateSortDirections once the list holds a contact.
 */
namespace PenSoft
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Policy;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Address Book View Model
    /// </summary>
    public class AddressBookViewModel : BaseEntity
    {
        #region DLLImport
        /// <summary>
        /// DLL import
        /// </summary>
        /// <param name="nID">Number of Key</param>
        /// <param name="outBuf">Byte-Array for key</param>
        /// <returns>created length</returns>
        [DllImport("UiUtilLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe int GetKeyByte(int nID, byte* outBuf);
        #endregion

        #region Private Members

        /// <summary>
        /// Address Book Service object.
        /// </summary>
        private IAddressBookService addressBookService;

        /// <summary>
        /// List object of Address Book Contact.
        /// </summary>
        private ObservableCollection<ContactData> addressBookContacts;

        /// <summary>
        /// launch search LDAP window.
        /// </summary>
        private ICommand launchLDAPSettingsView;

        /// <summary>
        /// main window move command object
        /// </summary>
        private ICommand moveView;

        /// <summary>
        /// close main window command object.
        /// </summary>
        private ICommand closeMainView;

        /// <summary>
        /// Add new Address Book Contact.
        /// </summary>
        private ICommand addNewAddressBookContactView;

        /// <summary>
        /// Sort Address Book Contacts.
        /// </summary>
        private ICommand sortAddressBookContacts;

        /// <summary>
        /// Sort Direction dictionary.
        /// </summary>
        private Dictionary<string, ListSortDirection> sortDirections = new Dictionary<string, ListSortDirection>();

        /// <summary>
        /// Edit address-book contact with selecting items.
        /// </summary>
        private ICommand editAddressBookContactView;

        /// <summary>
        /// Delete address-book contact.
        /// </summary>
        private ICommand deleteAddressBookContact;
        #endregion

        #region Properties

        /// <summary>
        /// Address Book Contact
        /// </summary>
        public ObservableCollection<ContactData> AddressBookContacts
        {
            get
            {
                return this.addressBookContacts;
            }

            set
            {
                this.addressBookContacts = value;
                this.Notify("AddressBookContacts");
            }
        }

        /// <summary>
        /// Bound to the command that opens the LDAP search dialog and merges the contacts it
        /// returns; its body is set in the constructor.
        /// </summary>
        public ICommand LaunchLDAPSettingsView
        {
            get
            {
                return this.launchLDAPSettingsView;
            }

            set
            {
                this.launchLDAPSettingsView = value;
            }
        }

        /// <summary>
        /// Main window move command
        /// </summary>
        public ICommand MoveView
        {
            get
            {
                return this.moveView;
            }

            set
            {
                this.moveView = value;
            }
        }

        /// <summary>
        /// Close main window command
        /// </summary>
        public ICommand CloseMainView
        {
            get
            {
                return this.closeMainView;
            }

            set
            {
                this.closeMainView = value;
            }
        }

        /// <summary>
        /// Add new Address Book Contact
        /// </summary>
        public ICommand AddNewAddressBookContactView
        {
            get
            {
                return this.addNewAddressBookContactView;
            }

            set
            {
                this.addNewAddressBookContactView = value;
            }
        }

        /// <summary>
        /// Sort Address Book Contacts
        /// </summary>
        public ICommand SortAddressBookContacts
        {
            get
            {
                return this.sortAddressBookContacts;
            }

            set
            {
                this.sortAddressBookContacts = value;
            }
        }

        /// <summary>
        /// Edit Address Book Contact
        /// </summary>
        public ICommand EditAddressBookContactView
        {
            get
            {
                return this.editAddressBookContactView;
            }

            set
            {
                this.editAddressBookContactView = value;
            }
        }

        /// <summary>
        /// Delete Address Book Contact
        /// </summary>
        public ICommand DeleteAddressBookContact
        {
            get
            {
                return this.deleteAddressBookContact;
            }

            set
            {
                this.deleteAddressBookContact = value;
            }
        }
        #endregion

        /// <summary>
        /// Data that restored in the .bin binary file.
        /// </summary>
        public AddressBookViewModel()
        {
            // Runs first because it always assigns AddressBookContacts a collection, which
            // UpdateSortDirections and the commands below read Count from.
            this.ReadDatFile();

            this.addressBookService = new AddressBookService();

            this.launchLDAPSettingsView = new DelegateCommand(
                (parameter) =>
                {
                    // The current contact count is handed to the LDAP view model when it is
                    // created.
                    LDAPSettingsViewModel ldapSettingsVM = new LDAPSettingsViewModel(this.addressBookContacts.Count);
                    UILauncher uil = UILauncher.GetInstance();

                    // The list is capped at 500. At 500 or more, only the message is shown and the
                    // dialog is not opened, but the view model is still inspected below.
                    if (addressBookContacts.Count >= 500)
                    {
                        Globals.ShowPensoftMessage("The maximum count of address is " + 500.ToString() + ".", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        uil.LaunchLDAPMainView(ldapSettingsVM);
                    }
                    

                    if (ldapSettingsVM.IsValidAuthentication)
                    {
                        if (this.AddressBookContacts == null && ldapSettingsVM.AddressBookContactList != null)
                        {
                            // With no list yet, only the entries of AddressBookContactList that
                            // are flagged IsContactChecked are taken.
                            this.AddressBookContacts = new ObservableCollection<ContactData>(ldapSettingsVM.AddressBookContactList.Where((cust) => { return cust.IsContactChecked == true; }).ToList());
                        }
                        else if (this.AddressBookContacts != null && ldapSettingsVM.AddressBookContactList != null)
                        {
                            // With an existing list, each entry of LDAPContactList that Contains
                            // does not already find is added as a new ContactData built from it.
                            // Entries judged equal by ContactData's equality are skipped.
                            foreach (var contactItem in ldapSettingsVM.LDAPContactList)
                            {
                                if (!this.AddressBookContacts.Contains(contactItem))
                                {
                                    this.AddressBookContacts.Add(new ContactData(contactItem));
                                }
                            }
                        }
                    }

                    // Fills sortDirections if this import gave the list its first contact.
                    this.UpdateSortDirections();
                });
            
            this.moveView = new DelegateCommand(
                (parameter) =>
                {
                    UILauncher.GetInstance().DragMoveWindow();
                });

            // close main window with saving address book information.
            this.closeMainView = new DelegateCommand(
                (parameter) =>
                {
                    // Saves before closing, so the list on screen is what the next load reads
                    // back.
                    this.WriteDatFile();
                    UILauncher.GetInstance().CloseMainView();
                });

            this.addNewAddressBookContactView = new DelegateCommand(
                (parameter) =>
                {
                    AddressBookContactViewModel contactInfoVM = new AddressBookContactViewModel(new ContactData());
                    UILauncher uil = UILauncher.GetInstance();

                    // Same 500 cap. When the dialog is not opened, DialogWinResult keeps its
                    // default of false, so nothing is added below.
                    if (this.addressBookContacts.Count >= 500)
                    {
                        Globals.ShowPensoftMessage("The maximum count of address is " + 500.ToString() + ".", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    else
                    {
                        uil.LauchAddressBookContactMainView(contactInfoVM);
                    }

                    if (contactInfoVM.DialogWinResult)
                    {
                        if (this.addressBookContacts != null)
                        {
                            // A contact that the collection already contains, by ContactData's
                            // equality, is not added a second time.
                            if (!this.addressBookContacts.Contains(contactInfoVM.ContactInfo))
                            {
                                this.AddressBookContacts.Add(new ContactData(contactInfoVM.ContactInfo));
                            }
                        }
                        else
                        {
                            this.AddressBookContacts = new ObservableCollection<ContactData>();
                            this.AddressBookContacts.Add(new ContactData(contactInfoVM.ContactInfo));
                        }
                    }

                    // Creates the sort keys if this was the first contact.
                    this.UpdateSortDirections();
                });

            this.editAddressBookContactView = new DelegateCommand(
                (parameter) =>
                {
                    // The parameter must be the boxed int index of the selected row; any other
                    // type throws at this cast.
                    int selectedIndexItem = (int)parameter;
                    // The dialog edits a new ContactData built from the selected item, so the list
                    // entry is not the object being edited.
                    AddressBookContactViewModel contactInfoVM = new AddressBookContactViewModel(new ContactData((ContactData)this.AddressBookContacts[selectedIndexItem]));
                    UILauncher.GetInstance().LauchAddressBookContactMainView(contactInfoVM);

                    if (contactInfoVM.DialogWinResult)
                    {
                        // Only on OK is the slot replaced, which the collection reports as a
                        // replace. On Cancel the list is left as it was.
                        this.AddressBookContacts[selectedIndexItem] = new ContactData(contactInfoVM.ContactInfo);
                    }
                });

            // Runs after ReadDatFile, so keys exist at once when the files held contacts.
            // Otherwise a later add or import fills them.
            this.UpdateSortDirections();

            this.sortAddressBookContacts = new DelegateCommand(
                (parameter) =>
                {
                    string columnName = parameter as string;

                    // Normalises header text to a dictionary key; for example "First Name" becomes
                    // "firstname", which matches the lowercased property names used as keys.
                    columnName = columnName.Replace(" ", string.Empty).ToLower();

                    // Sorts a copy. The collection is replaced as a whole at the end.
                    List<ContactData> dataList = this.addressBookContacts.ToList<ContactData>();
                    switch (columnName)
                    {
                        case "firstname":
                            // The direction is read while sorting. string.Compare is
                            // culture-sensitive and ranks null before any string, so with
                            // Ascending "Adams" comes before "Baker" and a null name comes first.
                            dataList.Sort((x, y) => { return (this.sortDirections[columnName] == ListSortDirection.Ascending) ? string.Compare(x.FirstName, y.FirstName) : string.Compare(y.FirstName, x.FirstName); });
                            break;
                        case "lastname":
                            dataList.Sort((x, y) => { return (this.sortDirections[columnName] == ListSortDirection.Ascending) ? string.Compare(x.LastName, y.LastName) : string.Compare(y.LastName, x.LastName); });
                            break;
                        case "emailaddress":
                            dataList.Sort((x, y) => { return (this.sortDirections[columnName] == ListSortDirection.Ascending) ? string.Compare(x.EmailAddress, y.EmailAddress) : string.Compare(y.EmailAddress, x.EmailAddress); });
                            break;
                        case "comment":
                            dataList.Sort((x, y) => { return (this.sortDirections[columnName] == ListSortDirection.Ascending) ? string.Compare(x.Comment, y.Comment) : string.Compare(y.Comment, x.Comment); });
                            break;
                    }

                    // The stored direction flips after each sort, so the first click on a column
                    // sorts ascending and the next descending. For example, with lastname set to
                    // Ascending the list sorts A to Z and the key becomes Descending, so the next
                    // click sorts Z to A.
                    if (this.sortDirections.ContainsKey(columnName))
                    {
                        this.sortDirections[columnName] = (this.sortDirections[columnName] != ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;
                    }

                    // A column name that matches no case leaves the order unchanged, but the list
                    // is still rebuilt. Assigning through the property raises Notify, so the view
                    // rebinds to the new collection.
                    this.AddressBookContacts = new ObservableCollection<ContactData>(dataList);
                });

            this.deleteAddressBookContact = new DelegateCommand(
                (parameter) =>
                {
                    // The parameter carries the contacts to delete in ListOfContacts and the
                    // current selection in SelectedContactData.
                    ConvertedContactData cvtdContact = parameter as ConvertedContactData;

                    UILauncher uil = UILauncher.GetInstance();

                    // The confirmation shows how many contacts ListOfContacts holds.
                    MessageBoxResult msgRst = Globals.ShowPensoftMessage("Delete " + cvtdContact.ListOfContacts.Count + " address(es).\nAre you Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question);

                    if (MessageBoxResult.Yes == msgRst)
                    {
                        // When SelectedContactData is null, nothing is removed even after Yes.
                        if (cvtdContact.SelectedContactData != null)
                        {
                            List<ContactData> contactFindList = new List<ContactData>();
                            foreach (ContactData contactItem in cvtdContact.ListOfContacts)
                            {
                                // Each match is looked up by Equals in a fresh copy of the
                                // collection. Find returns null when there is no match, and
                                // removing null from the collection has no effect.
                                ContactData contactFind = this.AddressBookContacts.ToList<ContactData>().Find((contactItemInfo) => { return contactItemInfo.Equals(contactItem); });
                                contactFindList.Add(contactFind);
                            }

                            // Removal starts only after every lookup is done.
                            foreach (ContactData removeContactItem in contactFindList)
                            {
                                this.addressBookContacts.Remove(removeContactItem);
                            }
                        }

                        this.Notify("AddressBookContacts");
                    }
                });
        }

        #region Private method(s)

        /// <summary>
        /// Make members of sortdirections dictionary.
        /// </summary>
        private void UpdateSortDirections()
        {
            // Fills the dictionary only once per instance: the list must hold at least one contact
            // and the dictionary must be empty. Later calls do nothing. The keys are the
            // lowercased names of the string properties on the first contact's runtime type, each
            // starting as Ascending.
            if (this.addressBookContacts.Count > 0 && this.sortDirections.Count == 0)
            {
                var propertyList = this.addressBookContacts[0].GetType().GetProperties().Where((propItem) => { return propItem.PropertyType == typeof(string); });
                if (propertyList != null)
                {
                    foreach (PropertyInfo propInfo in propertyList)
                    {
                        this.sortDirections.Add(propInfo.Name.ToLower(), ListSortDirection.Ascending);
                    }
                }
            }
        }

        /// <summary>
        /// Read the old-version and new-version addresbook information files.
        /// </summary>
        private unsafe void ReadDatFile()
        {
            List<string> decryptData = new List<string>();
            byte[] cryptokey = new byte[16];

             // fixed pins the array so the native call can write into it without the garbage
             // collector moving it.
             fixed (byte* p = cryptokey)
            {
                GetKeyByte(1, p);
            }

            // Recently used to encrypt with .bin file.
            string filePath = Path.Combine(Globals.GetAppDataFolder(), "addr.bin");
            if (File.Exists(filePath))
            {
                FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                byte[] cryptoiv = new byte[16];

                // The first 16 bytes of addr.bin are the IV. The CryptoStream below then reads the
                // rest of the file from that position.
                file.Read(cryptoiv, 0, 16);

                // A 128-bit block with a 16-byte key is AES-128, here in CBC mode with PKCS7
                // padding. A wrong key or damaged data throws CryptographicException when the
                // final block is processed.
                var decryptservice = new RijndaelManaged() { BlockSize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7, Key = cryptokey, IV = cryptoiv };
                var decrypttransform = decryptservice.CreateDecryptor();
                var decryptstream = new CryptoStream(file, decrypttransform, CryptoStreamMode.Read);
                // Encoding.Unicode is UTF-16 little-endian and must match the writer's encoding.
                using (var sr = new StreamReader(decryptstream, System.Text.Encoding.Unicode))
                {
                    while (!sr.EndOfStream)
                    {
                        decryptData.Add(sr.ReadLine());
                    }
                }

                decryptstream.Close();
                decrypttransform.Dispose();
                file.Close();
            }

            // The plain-text file's lines are appended after those from addr.bin, so both feed one
            // list. WriteDatFile deletes this file once the list has been saved.
            string oldInfoFilePath = Path.Combine(Globals.GetAppDataFolder(), "addr.dat");
            if (File.Exists(oldInfoFilePath))
            {
                using (StreamReader file = File.OpenText(oldInfoFilePath))
                {
                    while (!file.EndOfStream)
                    {
                        decryptData.Add(file.ReadLine());
                    }
                }
            }

            List<ContactData> cvtData = new List<ContactData>();
            foreach (string str in decryptData)
            {
                string[] parsedData = str.Split(new char[] { ',' });
                if (parsedData.Count() >= 4)
                {
                    cvtData.Add(new ContactData(parsedData[0], parsedData[1], parsedData[2], parsedData[3]));
                }
            }

            // Always assigns a new collection, which is empty when neither file exists.
            this.AddressBookContacts = new ObservableCollection<ContactData>(cvtData);
        }

        /// <summary>
        /// Write Data to the encryted address book .bin file. and removed old file
        /// </summary>
        private unsafe void WriteDatFile()
        {
            // FileMode.Create truncates an existing addr.bin, so each save replaces the whole
            // file.
            FileStream fs = new FileStream(Path.Combine(Globals.GetAppDataFolder(), "addr.bin"), FileMode.Create, FileAccess.Write);
            byte[] cryptokey = new byte[16];
            
            fixed (byte* p = cryptokey)
            {
                // Uses the same key source and id as ReadDatFile; decryption needs the identical
                // key.
                GetKeyByte(1, p);
            }

            var provider = new RijndaelManaged() { BlockSize = 128, Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };
            provider.Key = cryptokey;
            // A new random IV is generated on every save.
            provider.GenerateIV();

            var encrypttransform = provider.CreateEncryptor();
            var encryptstream = new CryptoStream(fs, encrypttransform, CryptoStreamMode.Write);
            encryptstream.Write(provider.IV, 0, 16);
            // Writes UTF-16 to match the reader. Each contact's ToString becomes one line, and
            // ReadDatFile needs at least four comma-separated fields per line.
            using (var stmWriter = new StreamWriter(encryptstream, System.Text.Encoding.Unicode))
            {
                foreach (var item in AddressBookContacts)
                {
                    stmWriter.WriteLine(item.ToString());
                }
            }

            encryptstream.Close();
            encrypttransform.Dispose();
            fs.Close();

            // remove old-version file if exists.
            string oldInfoFilePath = Path.Combine(Globals.GetAppDataFolder(), "addr.dat");
            // By this point addr.dat's lines have been loaded into the list and saved to addr.bin,
            // so deleting the file keeps them from being read twice on the next load.
            if (File.Exists(oldInfoFilePath))
            {
                Globals.DeleteFile(oldInfoFilePath);
            }
        }
        #endregion
    }
}
