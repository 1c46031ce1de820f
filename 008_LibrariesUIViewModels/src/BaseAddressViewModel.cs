/*
 * View-model base shared by the address book, the directory sign-in, the directory search and the
 * add-member views, all bound to one instance. Sign-in runs on a BackgroundWorker: DoWork
 * authenticates against the directory and RunWorkerCompleted saves the credentials and opens the
 * address book on success. A search runs on a pooled task that asks the launcher service to stream
 * members back through a callback, which marshals each one onto the UI dispatcher. The view's grid
 * must arrive through LoadedCommand before any search, because the progress row lives in that
 * grid. OkCommand edits the saved book according to mailMemberCommand, and the directory's OK
 * hands chosen members to the virtual ProcessSelectedMailMembers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Libraries.Models;
using Libraries.UI.Framework;
using Libraries.ModelServices.Impl;
using Libraries.ModelServices.Interfaces;
using System.Resources;

namespace Libraries.UI.ViewModels
{
    /// <summary>
    /// Holds the state behind several views, so a command run from one view can change what another
    /// view shows.
    /// </summary>
    public class BaseAddressViewModel : BaseEntity
    {
        #region Type Definition

        /// <summary>
        /// Tells OkCommand what the add-member view is being used for.
        /// </summary>
        protected enum MailMemberCommandType
        {
            None,
            Add,
            Modify,
            /// <summary>
            /// After OK is pressed in None mode, OkCommand moves to this value and then only closes
            /// the view.
            /// </summary>
            NewMailMemberModified
        };

        #endregion

        #region Protected Properties

        protected IMailMemberService mailMemberService; 
        // False when the saved recipients could not be read: the list shown is then not the
        // stored book, so it is not saved over it.
        protected bool mailMembersRead = true;
        private AuthenticationModel authenticationDataModel;
        private AuthenticationModel tempAuthenticationDataModel;
        private ObservableCollection<MailMember> mailMembers;
        private int selectedSearchNameTypeIndex;
        private string nameSearchText;
        private string searchMember;
        private MailMember mailMember;
        /// <summary>
        /// Collects copies of the directory members picked with LdapOkCommand, for
        /// ProcessSelectedMailMembers to act on.
        /// </summary>
        protected ObservableCollection<MailMember> selectedldapMailMembers;
        private bool showCircularProgressBar;
        private System.ComponentModel.BackgroundWorker backgrdCircularProgressWorker;
        private BaseLauncherModelService baseVMS;
        private ObservableCollection<MailMember> ldapmembers;

        #endregion

        #region Public Properties

        /// <summary>
        /// Read by OkCommand to choose between adding, replacing, or only marking the edit as
        /// accepted.
        /// </summary>
        protected MailMemberCommandType mailMemberCommand;
        public ICommand OkCommand { get; set; }
        public ICommand FindCommand { get; set; }
        public ICommand AuthenticationCancelCommand { get; set; }
        public ICommand AuthenticationOkCommand { get; set; }
        public ICommand LdapCancelCommand { get; set; }
        public ICommand UpdatePasswordData { get; set; }
        public ICommand CancelAddMailmember { get; set; }
        public ICommand LdapOkCommand { get; set; }
        public ICommand LdapMemberSelectionCommand { get; set; }
        public ICommand ImportCommand { get; set; }
        public ICommand SearchCommand { get; set; }
        public ICommand RememberPasswordCommand { get; set; }
        public ICommand LoadedCommand { get; set; }
        public ICommand SignOutCommand { get; set; }
        public bool AccessWindow { get; set; }
        public string Title { get; set; }
        public AuthenticationModel AuthenticationDataModel
        {
            get
            {
                return authenticationDataModel;
            }

            set
            {
                authenticationDataModel = value;
            }
        }
        public ObservableCollection<MailMember> MailMembers
        {
            get
            {
                return mailMembers;
            }

            set
            {
                mailMembers = value;
            }
        }
        public int SelectedSearchNameTypeIndex
        {
            get
            {
                return selectedSearchNameTypeIndex;
            }

            set
            {
                selectedSearchNameTypeIndex = value;
                Notify("SelectedSearchNameTypeIndex");
            }
        }
        public List<OrganizationUnitData> OrganizationUnitDataCollection { get; set; }
        public bool ShowAuthenticationStatus { get; set; }
        public string OrganizationUnitName { get; set; }
        public int OrganizationUnitIndex { get; set; }
        public string NameSearchText
        {
            get
            {
                return nameSearchText;
            }

            set
            {
                nameSearchText = value;
                Notify("NameSearchText");
            }
        }
        public bool LdapOkEnablestatus { get; set; }
        public bool LDAPSearchIsEnable { get; set; }

        public string SearchMember
        {
            get
            {
                return searchMember;
            }

            set
            {
                searchMember = value;
                Notify("SearchMember");
                Notify("Ldapmembers");
            }
        }

        /// <summary>
        /// The member being edited in the add-member view; OkCommand adds it, or puts it in place
        /// of the selected entry.
        /// </summary>
        public MailMember SelectedMailMember
        {
            get
            {
                return mailMember;
            }
            set
            {
                mailMember = value;
            }
        }
        public bool ShowCircularProgressBar
        {
            get
            {
                return showCircularProgressBar;
            }
            set
            {
                showCircularProgressBar = value;
                Notify("ShowCircularProgressBar");
            }
        }
        /// <summary>
        /// Unlike the other list properties, the setter raises no change notice, so callers that
        /// assign it must call Notify("Ldapmembers") themselves.
        /// </summary>
        public ObservableCollection<MailMember> Ldapmembers
        {
            get
            {
                // Returns null when no list exists, the whole list when SearchMember is empty, and
                // otherwise a new filtered copy rebuilt on every read.
                ObservableCollection<MailMember> data = null;
                if (ldapmembers != null)
                {
                    if(!String.IsNullOrEmpty(SearchMember))
                    {
                         data = new ObservableCollection<MailMember>();
                        ldapmembers.ToList().ForEach(contactData =>
                        {
                            // Case-insensitive substring match on the field picked by the search
                            // type. For example, with SearchMember "an" and index 0, a member with
                            // first name "Anna" is kept and one named "Bob" is dropped. Index 1
                            // matches on last name, and any other index yields an empty list.
                            switch (SelectedSearchNameTypeIndex)
                            {
                                case 0:
                                    if (!String.IsNullOrEmpty(contactData.FirstName) && contactData.FirstName.ToLower().Contains(SearchMember.ToLower()))
                                        data.Add(contactData);
                                    break;

                                case 1:
                                    if (!String.IsNullOrEmpty(contactData.LastName) && contactData.LastName.ToLower().Contains(SearchMember.ToLower()))
                                        data.Add(contactData);
                                    break;

                            }
                        });
                    }
                    else
                    {
                        // The stored collection itself is returned here, so AddMailMember's adds
                        // appear in the bound list directly.
                        data = ldapmembers;
                    }
                   
                }
                return data;
            }
            set
            {
                ldapmembers = value;
            }
        }
        #endregion

        #region Protected Fields

        protected System.Resources.ResourceManager resourceMgr;

        #endregion

        #region Private Fields

        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private Action<MailMember> AddMailMemberAction;
        private Action<bool> ClearMailMembersAction;
        private LicenseRegistration.ILicenseController licenseContoller;
        #endregion

        #region Constructor

        /// <summary>
        /// Sets up the services, the sign-in worker and the commands of the address book, sign-in,
        /// directory and add-member views; baseViewModelService.Service is the MailMemberService.
        /// </summary>
        public BaseAddressViewModel(BaseLauncherModelService baseViewModelService)
        {
            baseVMS = baseViewModelService;
            mailMemberService = (IMailMemberService)baseViewModelService.Service;
            // Message texts such as RecordAlreadyExist and ApplicationTitle are loaded from the
            // resources of the ViewComponents assembly.
            resourceMgr = new ResourceManager("Libraries.ViewComponents.Properties.Resources", System.Reflection.Assembly.Load("Libraries.ViewComponents"));
            // Captures the dispatcher of the creating thread, so the constructor must run on the
            // UI thread for the BeginInvoke calls below to reach the views.
            dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            licenseContoller = LicenseRegistration.LicenseContoller.GetInstance();
            selectedldapMailMembers = new ObservableCollection<MailMember>();
            ldapmembers = new ObservableCollection<MailMember>();
            // The LDAP search reads the search text by its type, so it must not be null.
            nameSearchText = String.Empty;
            // Loads the saved sign-in details; the sign-in worker authenticates with them and
            // RunWorkerCompleted writes them back.
            authenticationDataModel = mailMemberService.GetLdapAuthenticationData();
            // Kept as a delegate so FindCommand can hand it to the fetch cancellation, letting the
            // list be restarted through the cancel path.
            ClearMailMembersAction = new Action<bool>(ClearMailMemberList);

            backgrdCircularProgressWorker = new BackgroundWorker();
            backgrdCircularProgressWorker.DoWork += BackgrdSendMailWorker_DoWork;
            backgrdCircularProgressWorker.RunWorkerCompleted += BackgrdSendMailWorker_RunWorkerCompleted;

            // The views pass themselves (a UserControl in its window) to the commands that close.
            Action<object> closeView = parameter =>
            {
                // Accepts either the window itself or any element inside one; when no window is
                // found, nothing is closed.
                Window window = parameter as Window ?? Window.GetWindow(parameter as DependencyObject);
                window?.Close();
            };

            // LDAP or Gmail import; both are closed to Basic and expired trial licences.
            ImportCommand = new DelegateCommand(parameter =>
            {
                // An invalid licence first gets a chance to be updated; the check is repeated
                // because the update may not succeed.
                if (!licenseContoller.GetIsLicenseValid())
                {
                    licenseContoller.UpdateLicense(Utilities.ActiveWindow, 0, Utilities.IsWideBoard);
                    if (!licenseContoller.GetIsLicenseValid())
                        return;
                }
                baseVMS.LaunchMailModule(parameter as string);
            });

            AuthenticationOkCommand = new DelegateCommand(parameter =>
            {
                ShowAuthenticationStatus = false;
                Notify("ShowAuthenticationStatus");
                // Ignores a second press while an authentication is still running, since a
                // BackgroundWorker cannot be started twice at once.
                if (!backgrdCircularProgressWorker.IsBusy)
                    backgrdCircularProgressWorker.RunWorkerAsync(parameter);
            });
            AuthenticationCancelCommand = new DelegateCommand(closeView);
            // IsChecked is a nullable bool, so the comparison with true treats the indeterminate
            // state as not remembered.
            RememberPasswordCommand = new DelegateCommand(parameter => authenticationDataModel.RememberPassword = (parameter as CheckBox).IsChecked == true);
            SignOutCommand = new DelegateCommand(parameter =>
            {
                closeView(parameter);
                baseVMS.SignOut();
            });

            // The directory view hands over its grid, whose row 2 is the progress row.
            LoadedCommand = new DelegateCommand(parameter =>
            {
                // Stores the grid used by ClearMailMemberList and AddMailMember; until this runs,
                // grdContentCtrl is null and those methods cannot set the progress row.
                grdContentCtrl = parameter as Grid;
                // Writes the field rather than the property, so no change notice is raised before
                // the list is cleared and refilled.
                searchMember = String.Empty;
                ClearMailMemberList(true);
            });
            FindCommand = new DelegateCommand(parameter =>
            {
                // While a fetch is still running, it is cancelled instead of being started a
                // second time over the running one.
                if (istaskBusy)
                    baseVMS.CancelFetchMailIDS(new List<object>() { ClearMailMembersAction });
                else
                    ClearMailMemberList(true);
            });
            LdapMemberSelectionCommand = new DelegateCommand(parameter =>
            {
                // OK is enabled only while at least one listed member is ticked.
                LdapOkEnablestatus = ldapmembers.Any(member => member.IsSelected);
                Notify("LdapOkEnablestatus");
            });
            LdapOkCommand = new DelegateCommand(parameter =>
            {
                // Stops a running fetch before the selection is read, with
                // StopSearchingMailMembers as the callback that empties the list.
                if (istaskBusy)
                    baseVMS.CancelFetchMailIDS(new List<object>() { new Action<bool>(StopSearchingMailMembers) });
                foreach (MailMember member in ldapmembers.Where(member => member.IsSelected))
                    selectedldapMailMembers.Add(new MailMember(member) { IsSelected = false });
                ProcessSelectedMailMembers();
                closeView(parameter);
            });
            LdapCancelCommand = new DelegateCommand(parameter =>
            {
                if (istaskBusy)
                    baseVMS.CancelFetchMailIDS(new List<object>() { new Action<bool>(StopSearchingMailMembers) });
                closeView(parameter);
            });

            // OK of the add-member view: add, modify, or (while saving new recipients) accept the edit.
            OkCommand = new DelegateCommand(parameter =>
            {
                switch (mailMemberCommand)
                {
                    case MailMemberCommandType.Add:
                        // Duplicates are detected by exact, case-sensitive email comparison; on a
                        // duplicate, a message is shown and the view stays open.
                        if (MailMembers.Any(member => member.EmailAddress == SelectedMailMember.EmailAddress))
                        {
                            RecordAlreadyExist(SelectedMailMember.EmailAddress);
                            return;
                        }
                        MailMembers.Add(SelectedMailMember);
                        if (mailMembersRead)
                            mailMemberService.SetMailMembers(MailMembers, true);
                        break;
                    case MailMemberCommandType.Modify:
                        // The entry being edited is the first one with IsSelected set.
                        int index = MailMembers.ToList().FindIndex(member => member.IsSelected);
                        // Skips the edited entry itself. For example, in [a@x, b@x (selected),
                        // c@x], saving b@x unchanged is allowed, but changing it to a@x is
                        // refused.
                        if (MailMembers.Where((member, i) => i != index).Any(member => member.EmailAddress == SelectedMailMember.EmailAddress))
                        {
                            RecordAlreadyExist(SelectedMailMember.EmailAddress);
                            return;
                        }
                        MailMembers[index] = SelectedMailMember;
                        if (mailMembersRead)
                            mailMemberService.SetMailMembers(MailMembers, true);
                        break;
                    case MailMemberCommandType.None:
                        mailMemberCommand = MailMemberCommandType.NewMailMemberModified;
                        break;
                }
                closeView(parameter);
            });
            CancelAddMailmember = new DelegateCommand(closeView);
        }

        #endregion

        #region Worker Task

        /// <summary>
        /// Runs on the UI thread once DoWork ends. Result holds the view passed to
        /// AuthenticationOkCommand at index 0 and the authentication outcome at index 1.
        /// </summary>
        private void BackgrdSendMailWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ShowCircularProgressBar = false;
            var result = (ObservableCollection<object>)e.Result;

            // The credentials are saved whether or not sign-in succeeded.
            mailMemberService.SetLdapAuthenticationData(new ObservableCollection<AuthenticationModel>() {
                authenticationDataModel
            });

            if ((bool)(result[1]))
            {
                // Starts the directory list empty with no filter, so the address book opens
                // without results left from an earlier session.
                Ldapmembers = new ObservableCollection<MailMember>();
                Notify("Ldapmembers");
                searchMember = String.Empty;
                tempAuthenticationDataModel = new AuthenticationModel(authenticationDataModel);
                // Closes the sign-in view using the view object that travelled through the worker.
                AuthenticationCancelCommand.Execute(result[0]);
                // Makes the main window the active window before the address book is launched.
                Utilities.ActiveWindow = Application.Current.MainWindow;
                baseVMS.LaunchAddressBookWindow();
                return;
            }
            
            ShowAuthenticationStatus = true;
            Notify("ShowAuthenticationStatus");

        }
     
        private void BackgrdSendMailWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            ObservableCollection<object> parameters = new ObservableCollection<object>();
            parameters.Add(e.Argument);
            ShowCircularProgressBar = true;
            bool authenicationStatus = true;
            
            // Only the LDAP mail service is actually authenticated; every other service counts as
            // signed in.
            if (baseVMS.mailModelService.GetType() == typeof(LDAPModelService))
            {
                authenicationStatus = mailMemberService.Authenticate(authenticationDataModel.Domain, authenticationDataModel.UserName, authenticationDataModel.Port, authenticationDataModel.Password);
            }
            parameters.Add(authenicationStatus);
            e.Result = parameters;
            ShowCircularProgressBar = false;
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Called by LdapOkCommand after selectedldapMailMembers has been filled and before the
        /// view closes; empty here.
        /// </summary>
        public virtual void ProcessSelectedMailMembers()
        { 
        }

        #endregion

        #region View Activity Methods

        internal void RecordAlreadyExist(string address)
        {
            CustomMessageBox.Show(String.Format(resourceMgr.GetString("RecordAlreadyExist"), address), resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, Libraries.UI.Framework.MessageBoxImage.Information);
        }
        /// <summary>
        /// Runs the fetch on a pool thread, so the UI stays responsive. Each result comes back
        /// through AddMailMember, and the parameter list passes the search type, credentials,
        /// search text and callback in that order.
        /// </summary>
        internal void FillMail()
        {
            Task.Run(() =>
            {
                // Set on the pool thread; it is cleared on the UI thread by AddMailMember,
                // ClearMailMemberList or StopSearchingMailMembers.
                istaskBusy = true;
                AddMailMemberAction = new Action<MailMember>(AddMailMember);
                baseVMS.GetMailIds(new List<object>() {
                    SelectedSearchNameTypeIndex,
                    authenticationDataModel,
                    NameSearchText,
                    AddMailMemberAction
                });
            });

        }
        /// <summary>
        /// Callback for the fetch, which may run on a worker thread, so the work is posted to the
        /// dispatcher. A null member marks the end of the results.
        /// </summary>
        private void AddMailMember(MailMember mailMemberItem)
        {

            dispatcher.BeginInvoke(new Action(() =>
            {
                if (null == mailMemberItem)
                {
                    // Collapses the progress row, row 2 of the directory grid, and marks the
                    // search as finished.
                    grdContentCtrl.RowDefinitions[2].Height = new GridLength(0.0);
                    istaskBusy = false;
                    return;
                }
                // Members without an email address are dropped, since they cannot be used as
                // recipients.
                if (!String.IsNullOrEmpty(mailMemberItem.EmailAddress))
                {
                    ldapmembers.Add(mailMemberItem);
                    Notify("Ldapmembers");
                }
            }));
        }

        private Grid grdContentCtrl;

        /// <summary>
        /// Restarts the search: shows the progress row when asked, empties the list, then calls
        /// FillMail. This runs on the dispatcher because the grid and the bound collection belong
        /// to the UI thread.
        /// </summary>
        private void ClearMailMemberList(bool showProgressBar)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                if (showProgressBar)
                {
                    grdContentCtrl.RowDefinitions[2].Height = new GridLength(25, GridUnitType.Pixel);
                }
                // Cleared before FillMail, which sets the flag again once the new fetch starts.
                istaskBusy = false;
                ldapmembers.Clear();
                Notify("Ldapmembers");
                FillMail();
            }));
        }
        private bool istaskBusy, isterminated;


        /// <summary>
        /// Cancel callback used by the directory OK and Cancel commands; it empties the list
        /// without starting a new search.
        /// </summary>
        private void StopSearchingMailMembers(bool status)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                istaskBusy = false;
                ldapmembers.Clear();
                Notify("Ldapmembers");
            }));

        }

        #endregion

    }
}
