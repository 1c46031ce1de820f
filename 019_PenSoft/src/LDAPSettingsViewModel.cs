/*
 * Drives the LDAP import dialog: authenticating, loading organizational units, fetching contacts
 * in the background, filtering, sorting and tracking which contacts are ticked. The commands are
 * built in the constructor as closures over totalNoOfRecords. A combined limit of 500 applies to
 * that number plus the ticked contacts. The fetch command clears the list and starts a
 * BackgroundWorker, whose DoWork queries the directory and adds contacts through the dispatcher;
 * RunWorkerCompleted then rebuilds the sort keys. addressBookContactList holds every fetched
 * contact, AddressBookContactList returns the subset that matches SearchString, and the tick
 * commands work on that visible subset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.DirectoryServices;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace PenSoft
{
    /// <summary>
    /// LDAP Setting View Model
    /// </summary>
    public class LDAPSettingsViewModel : BaseEntity
    {
        /// <summary>
        /// Cleared when the 500 limit is exceeded, and reset to true at the start of each tick
        /// command.
        /// </summary>
        private bool isSelectedValid=true;
        private bool isRecordsExtracted;
        private bool mainSelectAllCheckedStatus;
        /// <summary>
        /// Starts true, so no failure shows before any attempt. The cancel and close commands later
        /// leave it false and true respectively.
        /// </summary>
        private bool isValidAuthentication = true;
        /// <summary>
        /// How many more contacts fit under the limit; with totalNoOfRecords 480 it becomes 20. It
        /// is written only when the limit is exceeded.
        /// </summary>
        public int noOfRecordsCanSelect = 0;

        /// <summary>
        /// The ticked contacts. Contains and Remove go through ContactData.Equals, so membership is
        /// decided by email address.
        /// </summary>
        public ObservableCollection<ContactData> LDAPContactList = new ObservableCollection<ContactData>();
        public bool IsSelectedValid
        {
            get
            {
                return isSelectedValid;
            }
            set
            {
                isSelectedValid = value;
                Notify("IsSelectedValid");
            }
        }

        public bool IsRecordsExtracted
        {
            get
            { 
                return isRecordsExtracted;
            }
                            
            set
            {                
                isRecordsExtracted = value;
                Notify("IsRecordsExtracted");
            }
        }

        public bool MainSelectAllCheckedStatus
        {
            get 
            { 
                return mainSelectAllCheckedStatus;
            }
            set 
            { 
                mainSelectAllCheckedStatus = value;
                Notify("MainSelectAllCheckedStatus");
            }
        }

        private IAddressBookService addressBookService;
        private ICommand authenticateCmd, sortAddressBookContacts;
        private ICommand  fetchCmd, cancelLDAPMainView, closeLDPMainView;
        private ICommand checkedContactItemCommand;
        private ICommand selectContactItemCommand;
        private ObservableCollection<ContactData> addressBookContactList;
        /// <summary>
        /// Maps a lowercased column key to the direction the next sort on that column applies. It
        /// is filled after each fetch, and columns without a key here are not sortable.
        /// </summary>
        private Dictionary<string, ListSortDirection> sortDirections = new Dictionary<string, ListSortDirection>();
        
        /// <summary>
        /// Authentication Command
        /// </summary>
        public ICommand AuthenticateCmd
        {
            get { return authenticateCmd; }
            set { authenticateCmd = value; }
        }

        /// <summary>
        /// Sort Command
        /// </summary>
        public ICommand SortAddressBookContacts
        {
            get { return sortAddressBookContacts; }
            set { sortAddressBookContacts = value; }
        }
                
        /// <summary>
        /// Fetch Command
        /// </summary>
        public ICommand FetchDataCommand
        {
            get { return fetchCmd; }
            set { fetchCmd = value; }
        }

        /// <summary>
        /// Cancel Command
        /// </summary>
        public ICommand CancelLDAPMainView
        {
            get { return cancelLDAPMainView; }
            set { cancelLDAPMainView = value; }
        }

        /// <summary>
        /// Close LDAP Main View
        /// </summary>
        public ICommand CloseLDPMainView
        {
            get { return closeLDPMainView; }
            set { closeLDPMainView = value; }
        }

        /// <summary>
        /// Checked Result Command
        /// </summary>
        public ICommand CheckedContactItem
        {
            get
            {
                return checkedContactItemCommand;
            }
            set
            {
                checkedContactItemCommand = value;
            }
        }

        /// <summary>
        /// Select Command
        /// </summary>
        public ICommand SelectContactItemCommand
        {
            get
            {
                return selectContactItemCommand;
            }
            set
            {
                selectContactItemCommand = value;
            }
        }

        /// <summary>
        /// Authentication Flag
        /// </summary>
        public bool IsValidAuthentication
        {
            get
            {
                return isValidAuthentication;
            }
            set
            {
               isValidAuthentication = value;
               Notify("IsValidAuthentication");
            }
        }

        /// <summary>
        /// Address Book Contact List
        /// </summary>
        public ObservableCollection<ContactData> AddressBookContactList
        {
            get
            {
                // Returns null before any fetch and the backing list itself when SearchString is
                // empty. Otherwise it returns a new collection, so changes to a filtered result do
                // not reach the backing list.
                ObservableCollection<ContactData> contactData = null;
                if (addressBookContactList != null)
                {
                    if (!string.IsNullOrEmpty(SearchString))
                    {
                        contactData = new ObservableCollection<ContactData>();
                        addressBookContactList.ToList().ForEach(p =>
                        {
                            // Does a case-insensitive substring match on first or last name only.
                            // SearchString "an" keeps "Dana" and "Brandt" but drops a contact that
                            // would match only by email.
                            if ((!string.IsNullOrEmpty(p.FirstName) && p.FirstName.ToLower().Contains(SearchString.ToLower())) || (!string.IsNullOrEmpty(p.LastName) && p.LastName.ToLower().Contains(SearchString.ToLower())))
                            {
                                contactData.Add(p);
                            }
                        });
                    }
                    else
                    {
                        contactData = addressBookContactList;
                    }
                }
                return contactData;
            }
            set
            {
                // Replaces the backing list; the getter still applies the current SearchString on
                // each read.
                addressBookContactList = value;
                Notify("AddressBookContactList");
            }
        }

        public ObservableCollection<ContactData> TempAddressBookContactList
        {
            get
            {
                // Builds a fresh one-row placeholder on every read, so it never shares state with
                // the real list.
                ObservableCollection<ContactData> contactDataList = new ObservableCollection<ContactData>();
                ContactData contactData = new ContactData();
                contactData.IsContactChecked = false;
                contactData.FirstName = "Loading... Please wait...";
                contactDataList.Add(contactData);
                return contactDataList;
            }
        }

        private BackgroundWorker worker;

        public string SearchString
        {
            get
            {
                return searchString;
            }
            set
            {
                searchString = value;
                Notify("SearchString");
                // AddressBookContactList is also announced because its getter depends on the
                // search text. Without this, the bound list would not refilter.
                Notify("AddressBookContactList");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LDAPSettingsViewModel(int totalNoOfRecords)
        {
            this.addressBookService = new AddressBookService();
            this.sortAddressBookContacts = new DelegateCommand((parameter) =>
            {
                string columnName = parameter as string;
                // Header text is normalized to a key, so "First Name" becomes "firstname". That
                // matches the lowercased property name stored in sortDirections.
                columnName = columnName.Replace(" ", "").ToLower();

                // Nothing happens before the first completed fetch, or for keys that are not in
                // sortDirections.
                if (addressBookContactList == null || !sortDirections.ContainsKey(columnName))
                {
                    return;
                }
                // Sorts a copy of the full backing list rather than the filtered view, and
                // replaces the collection at the end.
                List<ContactData> sortableList = addressBookContactList.ToList();
                switch (columnName)
                {
                    case "firstname":
                        sortableList.Sort(delegate(ContactData x, ContactData y)
                        {
                            if (sortDirections[columnName] == ListSortDirection.Ascending)
                            {
                                // string.Compare is culture-aware and orders null before any
                                // string.
                                return string.Compare(x.FirstName, y.FirstName);
                            }
                            return string.Compare(y.FirstName, x.FirstName);
                        });
                        break;

                    case "lastname":
                        sortableList.Sort(delegate(ContactData x, ContactData y)
                        {
                            if (sortDirections[columnName] == ListSortDirection.Ascending)
                            {
                                return string.Compare(x.LastName, y.LastName);
                            }
                            return string.Compare(y.LastName, x.LastName);
                        });
                        break;

                    case "emailaddress":
                        sortableList.Sort(delegate(ContactData x, ContactData y)
                        {
                            if (sortDirections[columnName] == ListSortDirection.Ascending)
                            {
                                return string.Compare(x.EmailAddress, y.EmailAddress);
                            }
                            return string.Compare(y.EmailAddress, x.EmailAddress);                            
                        });
                        break;

                    case "sno":
                        // Orders by the fetch sequence number held in EmployeeNo.
                        if (sortDirections[columnName] == ListSortDirection.Ascending)
                        {
                            sortableList = sortableList.OrderByDescending(x => x.EmployeeNo).ToList();
                        }
                        else
                        {
                            sortableList = sortableList.OrderBy(x => x.EmployeeNo).ToList();
                        }
                        
                        break;
                }

                // The direction flips after each sort, so clicking the same column twice
                // alternates the order. Every key starts at Ascending after a fetch.
                sortDirections[columnName] = sortDirections[columnName] == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending; 
                AddressBookContactList = new ObservableCollection<ContactData>(sortableList);
            }, null);

            this.authenticateCmd = new DelegateCommand((parameter) =>
            {
                // The parameter is expected to be the AuthenticationData holding the entered
                // credentials.
                AuthenticationData data = parameter as AuthenticationData;
                // An empty password is rejected without contacting the server.
                if (string.IsNullOrEmpty(data.NetworkPassword))
                {
                    IsValidAuthentication = false;
                    return;
                }

                UILauncher interactor = UILauncher.GetInstance();
                IsValidAuthentication = addressBookService.Authenticate(data);
                if (IsValidAuthentication)
                {                    
                    // The OU list loaded here, with "All" first, is the list that the fetch
                    // command's OU index points into.
                    data.OrganizationUnitDataCollection = addressBookService.GetOrgnaizationUnitInfo(data);
                    // Switches the dialog to its main layout, but only after a successful bind.
                    interactor.ConvertLDAPMainViewSettings();
                }
                               
            }, null);

            this.fetchCmd = new DelegateCommand((parameter) =>
            {
                IsRecordsExtracted = false;
                // Expects the array made by FetchCmdMultipleParameters: [0] AuthenticationData,
                // [1] the attribute name to search, [2] the value to search for, and optionally
                // [3] the selected OU index.
                object[] parameters = (object[])parameter;
                if(addressBookContactList != null)
                {
                    // Clearing rather than replacing keeps the same collection, so DoWork appends
                    // to it through the dispatcher.
                    addressBookContactList.Clear();
                }
                UILauncher interactor = UILauncher.GetInstance();
                // Progress is shown and the search box hidden until RunWorkerCompleted checks
                // whether any results exist.
                interactor.LaunchLDAPProgressBar();
                interactor.HideSearchBox();
                FillContactDetail(parameters);
            }, null);

            // Both commands close the dialog. They differ only in the IsValidAuthentication value
            // left behind: false for cancel and true for close.
            cancelLDAPMainView = new DelegateCommand((parameter) =>
            {
                IsValidAuthentication = false;
                UILauncher interactor = UILauncher.GetInstance();
                interactor.CloseLDAPMainView();

            }, null);          

            closeLDPMainView = new DelegateCommand((parameter) =>
            {
                IsValidAuthentication = true;
                UILauncher interactor = UILauncher.GetInstance();
                interactor.CloseLDAPMainView();

            }, null);

            checkedContactItemCommand = new DelegateCommand((parameter) =>
            {
                // The parameter is built by ContactDataConverter from the list, the contact acted
                // on and its checked state.
                ConvertedContactData contactData = parameter as ConvertedContactData;
                var isChecked = contactData.IsChecked;
                // When a contact is given, its checked state is copied to every contact in
                // ListOfContacts, so one tick applies to the whole list passed in.
                if(contactData.SelectedContactData != null)
                {
                    foreach(ContactData contactDataList in contactData.ListOfContacts)
                    {
                        contactDataList.IsContactChecked = contactData.SelectedContactData.IsContactChecked;
                    }
                }
                
                // Brings LDAPContactList in line with the visible contacts: ticked ones are added
                // once and unticked ones removed. Contacts hidden by the search filter keep their
                // current membership.
                AddressBookContactList.ToList().ForEach(addrbookContact =>
                {
                    if (addrbookContact.IsContactChecked && !LDAPContactList.Contains(addrbookContact))
                    {
                        LDAPContactList.Add(addrbookContact);
                    }
                    else if (!addrbookContact.IsContactChecked && LDAPContactList.Contains(addrbookContact))
                    {
                        LDAPContactList.Remove(addrbookContact);
                    }
                });

                // The select-all box shows ticked only when every visible contact is selected and
                // at least one exists. An empty list leaves it unticked.
                MainSelectAllCheckedStatus = AddressBookContactList.Count == LDAPContactList.Count && AddressBookContactList.Count > 0 ? true : false;
                IsSelectedValid = true;

                // For example, totalNoOfRecords 490 with 11 ticked gives 501, which is over 500.
                // The selection is marked invalid and 10 is reported as the number allowed.
                if (((LDAPContactList.Count() + totalNoOfRecords) > 500))
                {
                    IsSelectedValid = false;
                    noOfRecordsCanSelect = 500 - totalNoOfRecords;
                    // The message appears only when the action ticked a contact, not when an
                    // untick still leaves the total over the limit.
                    if (isChecked)
                    {
                        Globals.ShowPensoftMessage("Maximum selection of address is: " + noOfRecordsCanSelect, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }, null);

            selectContactItemCommand = new DelegateCommand((parameter) =>
            {
                // Select-all rebuilds the selection from scratch, so contacts hidden by the filter
                // drop out of it.
                LDAPContactList.Clear();
                // The parameter is the select-all box's new state.
                bool isChecked = (bool)parameter;
                foreach (ContactData addrbookContact in AddressBookContactList)
                {
                    addrbookContact.IsContactChecked = isChecked;
                    if (addrbookContact.IsContactChecked)
                    {
                        LDAPContactList.Add(addrbookContact);
                    }
                    else if (!addrbookContact.IsContactChecked && LDAPContactList.Contains(addrbookContact))
                    {
                        LDAPContactList.Remove(addrbookContact);
                    };
                }

                MainSelectAllCheckedStatus = AddressBookContactList.Count == LDAPContactList.Count && AddressBookContactList.Count > 0 ? true : false;
                IsSelectedValid = true;
                // This check counts the visible list rather than the selection. With
                // totalNoOfRecords 450 and 60 visible contacts, 510 exceeds 500 and 50 is
                // reported.
                if ((isChecked) && (totalNoOfRecords + AddressBookContactList.Count() > 500))
                {
                    IsSelectedValid = false;
                    noOfRecordsCanSelect = 500 - totalNoOfRecords;
                    Globals.ShowPensoftMessage("Maximum selection of address is: " + noOfRecordsCanSelect, MessageBoxButton.OK, MessageBoxImage.Asterisk); 
                }
            }, null);

        }

        /// <summary>
        /// Fill Contact Details
        /// </summary>
        private void FillContactDetail(object[] fetchCmdParameters)
        {
            // The search starts only when the first element is an AuthenticationData.
            AuthenticationData authData = fetchCmdParameters[0] as AuthenticationData;
            if (authData != null)
            {
                // A new worker is created for each fetch. DoWork runs on a pool thread, and
                // RunWorkerCompleted is raised back on the thread that started the worker.
                worker = new BackgroundWorker();
                worker.DoWork += worker_DoWork;
                worker.RunWorkerCompleted += worker_RunWorkerCompleted;
                worker.RunWorkerAsync(fetchCmdParameters);
            }
        }
                
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UILauncher launcher = UILauncher.GetInstance();
            launcher.CloseLDAPProgressBar();
            // The search box comes back only when the fetch produced contacts.
            if (AddressBookContactList != null && AddressBookContactList.Count != 0)
            {
                launcher.DisplaySearchBox();
            }
            IsRecordsExtracted = AddressBookContactList == null || AddressBookContactList.Count == 0 ? false : true;

            if (addressBookContactList != null && addressBookContactList.Count > 0)
            {
                // Clearing first lets repeated fetches add the same keys again without a
                // duplicate-key exception from Add.
                sortDirections.Clear();
                // Sort keys are the lowercased names of the public string properties, including
                // firstname, lastname, emailaddress and comment. "sno" is added for EmployeeNo,
                // and all keys start Ascending.
                var publicProperties = addressBookContactList[0].GetType().GetProperties().Where(propItem => propItem.PropertyType == typeof(string));
                if (publicProperties != null)
                {
                    foreach (var propInfo in publicProperties)
                    {
                        sortDirections.Add(propInfo.Name.ToLower(), ListSortDirection.Ascending);
                    }
                    sortDirections.Add("sno", ListSortDirection.Ascending);
                }
            }
        }
        private string searchString;

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            var parameters = (object[])e.Argument;
            int paramCount = parameters.Length;

            AuthenticationData authData = parameters[0] as AuthenticationData;
            // Parameter [1] is passed on as the LDAP attribute to match, and [2] as the text
            // searched for inside it.
            string restrictedSearchSamName = (string)parameters[1];
            string mailIdSuffix = (string)parameters[2];
            // Stays -1 when no OU index is supplied, which makes the search start at the domain
            // root.
            int orgUnitSelectedIndex = -1;
            if (paramCount >= 4)
            {
                orgUnitSelectedIndex = (int)parameters[3];
            }
            AddressBookService addressBookService = new AddressBookService();
            SearchResultCollection resultCollection = null;
            if (-1 != orgUnitSelectedIndex)
            {
                // The index points into the list from GetOrgnaizationUnitInfo. Index 0 is "All"
                // with an empty path, which FindAllUsers also maps to the domain root.
                resultCollection = addressBookService.FindAll(authData, authData.OrganizationUnitDataCollection[orgUnitSelectedIndex].OrganizationalUnitPath, restrictedSearchSamName, mailIdSuffix);
            }
            else
            {
                resultCollection = addressBookService.FindAll(authData, "", restrictedSearchSamName, mailIdSuffix);
            }

            foreach (SearchResult res in resultCollection)
            {
                string mailID = AddressBookService.GetProperty(res, "mail");
                string givenName = AddressBookService.GetProperty(res, "givenName");
                string surName = AddressBookService.GetProperty(res, "sn");
                // Uses the same name fallback as GetAllUsersFullDetails, but contacts without an
                // email are kept here. Only contacts with no first name, last name or email are
                // dropped.
                givenName = string.IsNullOrEmpty(givenName) && string.IsNullOrEmpty(surName) ? AddressBookService.GetProperty(res, "displayName") : givenName;
                ContactData contactData = new ContactData(givenName, surName, mailID);
                if (contactData.IsEmpty()) continue;
                
                if(AddressBookContactList == null)
                {
                    AddressBookContactList = new ObservableCollection<ContactData>();
                    contactData.EmployeeNo = addressBookContactList.Count + 1;
                    addressBookContactList.Add(contactData);
                }
                else
                {
                    // Additions go through the dispatcher because the collection is bound to the
                    // UI. Invoke waits for each addition, so EmployeeNo is the 1-based position in
                    // fetch order; the third contact added gets 3.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {                            
                        contactData.EmployeeNo = addressBookContactList.Count + 1;
                        addressBookContactList.Add(contactData);
                    }));
                    
                }
            }
        }        

    }
}
