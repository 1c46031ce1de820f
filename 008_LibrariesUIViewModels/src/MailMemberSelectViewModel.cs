/*
 * Lets the user check recipients from a saved address book, add typed-in or externally picked
 * addresses, send the mail on a background worker and then offer to save the new addresses. The
 * constructor loads saved members into MailMembersCollection, and ProcessSelectedMailMembers
 * merges each pending batch from selectedldapMailMembers into it as selected new records. Send
 * runs the worker: DoWork sends to the checked entries and packs the command parameter with the
 * result. RunWorkerCompleted reports that result, checks the address limit, asks whether to keep
 * new addresses, saves through mailMemberService and closes the window. MailMembers and
 * mailMemberCommand are state shared across that completion step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Libraries.Models;
using Libraries.ModelServices.Impl;
using Libraries.ModelServices.Interfaces;
using Libraries.UI.Framework;
using MessageBoxImage = Libraries.UI.Framework.MessageBoxImage;

namespace Libraries.UI.ViewModels
{
    /// <summary>
    /// Class- MailMemberSelectViewModel View model for Enter and Send email
    /// </summary>
    public class MailMemberSelectViewModel : BaseAddressViewModel
    {
        #region  Constants
        /// <summary>
        /// Maximum count of mail address
        /// </summary>
        private const int MAX_ADDRESS_COUNT = 500;
        #endregion

        #region Fields
        
        /// <summary>
        /// selected email addresses
        /// </summary>
        private ObservableCollection<MailMember> mailMembersCollection;

        /// <summary>
        /// status of circular progress bar
        /// </summary>
        private bool showCircularProgressBar;

        /// <summary>
        /// Instance of Backgound worker
        /// </summary>
        private BackgroundWorker backgrdSendMailWorker = null;

        /// <summary>
        /// Instance of BaseLauncherModelService
        /// </summary>
        private BaseLauncherModelService baselms;
        
        /// <summary>
        ///  field for state of Send button
        /// </summary>
        bool enableStatus = false;
        #endregion

        #region Properties

        /// <summary>
        /// command to Enter the New members view
        /// </summary>
        public ICommand EnterCommand { get; set; }

        /// <summary>
        /// command to send email
        /// </summary>
        public ICommand Send { get; set; }

        /// <summary>
        /// command to cancel
        /// </summary>
        public ICommand Cancel { get; set; }

        /// <summary>
        /// command to add the email address
        /// </summary>
        public ICommand EnterOKCommand { get; set; }

        /// <summary>
        /// command to cancel
        /// </summary>
        public ICommand CancelEnterCommand { get; set; }

        /// <summary>
        /// Re-evaluated whenever an entry is checked or unchecked; it enables Send and sets its
        /// opacity.
        /// </summary>
        public ICommand MailMemberSelectionCommand { get; set; }
        /// <summary>
        /// Gets or sets A user entered email address
        /// </summary>
        public string EnterEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets Selected email addresses
        /// </summary>
        public ObservableCollection<MailMember> MailMembersCollection
        {
            get
            {
                return this.mailMembersCollection;
            }

            // Replacing the collection raises no change notification; bound views see changes
            // through the ObservableCollection's own events.
            set
            {
                this.mailMembersCollection = value;
            }
        }

        /// <summary>
        /// Gets or sets ShowCircularProgressBar
        /// </summary>
        public bool ShowCircularProgressBar
        {
            get
            {
                return this.showCircularProgressBar;
            }

            set
            {
                // Notify lets the bound progress indicator react, including when set from DoWork
                // and again on completion.
                this.showCircularProgressBar = value;
                this.Notify("ShowCircularProgressBar");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether ShowCircularProgressBarEnterMail
        /// </summary>
        public bool ShowCircularProgressBarEnterMail { get; set; }

        /// <summary>
        /// Gets or sets command to Get user name
        /// </summary>
        public ICommand GetUserNameCommand { get; set; }

        /// <summary>
        /// Gets or sets current user name
        /// </summary>
        public string UserName { get; set; }
        
        #endregion

        #region Constructor

        /// <summary>
        /// The address book is offered for selection; addresses typed in the enter view or picked
        /// from LDAP/Gmail are added to it as new records for this mail.
        /// </summary>
        public MailMemberSelectViewModel(BaseLauncherModelService baseLauncherModelService) : base(baseLauncherModelService)
        {
            // Kept for launching the enter and add views and for reading the user name.
            this.baselms = baseLauncherModelService;
            // Collects the new members accepted during the save step; cleared after each save so
            // the limit check at the next send starts from zero.
            this.MailMembers = new ObservableCollection<MailMember>();
            IEnumerable<MailMember> savedMembers = this.mailMemberService.GetMailMembers(null);
            // A null result means the saved list could not be read; the view then starts empty and
            // the save step writes nothing back.
            this.mailMembersRead = savedMembers != null;
            this.MailMembersCollection = new ObservableCollection<MailMember>(savedMembers ?? new List<MailMember>());
            // 0.4 is the dimmed look of a disabled button and 1.0 the enabled look; both buttons
            // start dimmed.
            this.SendButtonOpacity = 0.4;
            this.EnterButtonOpacity = 0.4;

            // One worker is created and wired once, so every send reuses the same handlers.
            this.backgrdSendMailWorker = new BackgroundWorker();
            this.backgrdSendMailWorker.DoWork += this.BackgrdSendMailWorker_DoWork;
            this.backgrdSendMailWorker.RunWorkerCompleted += this.BackgrdSendMailWorker_RunWorkerCompleted;

            this.Send = new DelegateCommand(parameter =>
            {
                // The IsBusy check matters because RunWorkerAsync throws InvalidOperationException
                // while a run is in progress; the parameter travels to DoWork and later closes the
                // window.
                if (this.EnableStatus && !this.backgrdSendMailWorker.IsBusy)
                {
                    this.backgrdSendMailWorker.RunWorkerAsync(parameter);
                }
            });

            this.Cancel = new DelegateCommand(parameter =>
            {
                // Accepts the window itself or any element inside one; if neither resolves to a
                // window, nothing closes.
                Window window = parameter as Window ?? Window.GetWindow(parameter as DependencyObject);
                window?.Close();
            });

            this.EnterCommand = new DelegateCommand(parameter =>
            {
                // Cleared before the enter view opens so a previous entry does not reappear.
                this.EnterEmailAddress = string.Empty;
                (this.baselms as MailMemberViewLauncherModelService).LaunchEnterView();
            });

            // The enter view takes one address or several separated by ';'.
            this.EnterOKCommand = new DelegateCommand(parameter =>
            {
                foreach (string address in (this.EnterEmailAddress ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string email = address.Trim();
                    this.selectedldapMailMembers.Add(new MailMember(email.Split('@')[0], string.Empty, email, string.Empty));
                }
                // The typed addresses go through the same merge as LDAP or Gmail picks, then the
                // enter view closes.
                this.ProcessSelectedMailMembers();
                this.Cancel.Execute(parameter);
            });

            this.CancelEnterCommand = new DelegateCommand(parameter => this.Cancel.Execute(parameter));

            this.MailMemberSelectionCommand = new DelegateCommand(parameter =>
            {
                // Example: two entries with one checked gives true and opacity 1.0; none checked
                // gives false and 0.4.
                this.EnableStatus = this.MailMembersCollection.Any(mailMember => mailMember.IsSelected);
                this.SendButtonOpacity = this.EnableStatus ? 1.0 : 0.4;
                this.Notify("SendButtonOpacity");
            });

            this.GetUserNameCommand = new DelegateCommand(parameter =>
            {
                // The name is fetched only when the command runs, not in the constructor.
                this.UserName = this.baselms.GetUserName();
                this.Notify("UserName");
            });
        }

        #endregion

        #region methods

        private void BackgrdSendMailWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowCircularProgressBar = false;
            // The filter is lazy: it runs over a snapshot list but reads IsSelected and
            // IsNewRecord each time it is enumerated, so later loops see flag changes made
            // earlier.
            IEnumerable<MailMember> addressList = MailMembersCollection.ToList().Where(mailmemberItem => mailmemberItem.IsSelected && mailmemberItem.IsNewRecord);
            // Element 0 is the command parameter given to Send, used to close the window; element
            // 1 is what SendMail returned, or false after an exception.
            ObservableCollection<object> dataCollection = (ObservableCollection<Object>)e.Result;
            
            
            #region Show message for send email success and failure
            // Only these four outcomes show a message; any other result value goes straight on to
            // the address checks.
            if (typeof(bool) == dataCollection[1].GetType() && ((bool)dataCollection[1]) == true)
            {                
                CustomMessageBox.Show(this.resourceMgr.GetString("SendEmailSuccessMessage"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Information);                
            }
            else if (typeof(bool) == dataCollection[1].GetType() && ((bool)dataCollection[1]) == false)
            {                            
                CustomMessageBox.Show(this.resourceMgr.GetString("SendEmailFailureMessage"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
            }            
            else if (typeof(RETURN_VALUE) == dataCollection[1].GetType() && (RETURN_VALUE)dataCollection[1] == RETURN_VALUE.GMAIL_OPERATION_CANCELLED)
            {                            
                CustomMessageBox.Show(this.resourceMgr.GetString("AuthenticationTimeout"), this.resourceMgr.GetString("AuthenticationFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (typeof(RETURN_VALUE) == dataCollection[1].GetType() && (RETURN_VALUE)dataCollection[1] == RETURN_VALUE.GMAIL_INITIALIZATION_FAIL)
            {                
                CustomMessageBox.Show(this.resourceMgr.GetString("AuthenticationFailed"), this.resourceMgr.GetString("AuthenticationFailed"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            #endregion

            // Counted before any flags change, so it stays the number of new checked entries at
            // the moment the send finished.
            int addressCount = addressList.Count();
            #region Max Address Count
            // Example: with 500 saved plus 3 new (collection 503), 503 − 3 = 500 reaches the
            // limit, so the error is shown, the window closes and nothing is saved.
            if (MAX_ADDRESS_COUNT <= (this.MailMembersCollection.Count - addressCount) && addressCount != 0)
            {
                CustomMessageBox.Show(this.resourceMgr.GetString("MaxAddressCount"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Error);

                addressList.ToList().Clear();
                // Returning here skips the save step, so new entries stay in the collection
                // unsaved.
                this.Cancel.Execute(dataCollection[0]);
                return;
            }
            #endregion
            
            #region Adding new address to address collection
            if (addressList.ToList().Exists(mailItem => mailItem.IsNewRecord && mailItem.IsSelected))
            {
                // Yes offers each new address to the add view one at a time; No adds none of them.
                MessageBoxResult msgResult = CustomMessageBox.Show(this.resourceMgr.GetString("AddNewAddresses"), "Information", MessageBoxButton.YesNo, MessageBoxImage.Information);
                foreach (MailMember  mailitem in addressList)
                {
                    // Example: 499 saved plus 3 new gives 502; the first entry passes (502 − 3 =
                    // 499), then MailMembers is 1 and 502 − 2 = 500 fails, so the limit branch
                    // runs.
                    if (MessageBoxResult.Yes == msgResult && MAX_ADDRESS_COUNT > this.MailMembersCollection.Count - (addressCount - this.MailMembers.Count))
                    {
                        // Reset before the add view opens so the check below reflects only this
                        // launch; the view works on a copy whose flags are cleared.
                        this.mailMemberCommand = MailMemberCommandType.None;                        
                        this.SelectedMailMember = new MailMember(mailitem) { IsSelected = false, IsNewRecord = false };
                        this.baselms.LaunchAddMailMemberView();
                        if (MailMemberCommandType.NewMailMemberModified == this.mailMemberCommand)
                        {
                            this.MailMembers.Add(this.SelectedMailMember);                           
                            // Swaps the edited copy in at the original's position so the list
                            // shows the edited details.
                            int index = this.MailMembersCollection.ToList().FindIndex(modifyMailItem => modifyMailItem.Equals(mailitem));
                            this.MailMembersCollection[index] = this.SelectedMailMember;                            
                        }
                        else
                        {
                            this.MailMembers.Add(mailitem);
                            mailitem.IsSelected = false;
                        }

                        mailitem.IsSelected = false;
                        mailitem.IsNewRecord = false;
                        this.mailMemberCommand = MailMemberCommandType.None;                          
                    }
                    else if (MessageBoxResult.No != msgResult)
                    {
                        CustomMessageBox.Show(this.resourceMgr.GetString("MaxAddressCount"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Error);
                        foreach (var item in addressList)
                        {
                            this.MailMembersCollection.Remove(item);
                        }

                        addressList.ToList().Clear();
                        break;
                    }
                }

                // On Yes the whole collection is saved. Otherwise only entries that are not new
                // are saved, so the unsaved recipients are left out. Nothing is saved when the
                // saved recipients could not be read.
                if (MessageBoxResult.Yes == msgResult)
                {
                    if (this.mailMembersRead)
                        this.mailMemberService.SetMailMembers(this.MailMembersCollection, true);                    
                    this.MailMembers.Clear();                    
                }
                else
                {
                    if (this.mailMembersRead)
                        this.mailMemberService.SetMailMembers(this.MailMembersCollection.ToList().FindAll(mailmember => !mailmember.IsNewRecord), true);                    
                    this.MailMembers.Clear();                    
                }

                // Unchecks every entry and clears the new flags so the list comes back in its
                // saved state.
                this.MailMembersCollection.ToList().Where(mailMember => mailMember.IsSelected).ToList().ForEach(selectedMailMemberItem =>
                    {
                        selectedMailMemberItem.IsSelected = false;
                        selectedMailMemberItem.IsNewRecord = false;
                    });
            }
            #endregion
            
            // Closes the window through the parameter passed to Send.
            this.Cancel.Execute(dataCollection[0]);
        }

        private void BackgrdSendMailWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Element order matters: RunWorkerCompleted reads the parameter at index 0 and the
            // send result at index 1.
            var workerResult = new ObservableCollection<object>();
            workerResult.Add(e.Argument);
            // Only checked entries are sent; the filter runs when SendMail enumerates it.
            IEnumerable<MailMember> validAddressCollection = this.MailMembersCollection.ToList().Where(mailmemberItem => mailmemberItem.IsSelected);
            this.ShowCircularProgressBar = true;
            object result;
            try
            {
                result = this.mailMemberService.SendMail(validAddressCollection);
            }
            catch (Exception)
            {
                // Any exception from sending becomes false, which the completion handler shows as
                // a send failure.
                result = false;
            }
            workerResult.Add(result);
            e.Result = workerResult;
            this.ShowCircularProgressBar = false;            
        }
       
        /// <summary>
        /// Method for processing the users who are selected in LDAP tree
        /// </summary>
        public override void ProcessSelectedMailMembers()
        {           
            //selectedLdapMailMembers collection is initiated in BaseAddressViewModel
            this.EnableStatus = this.selectedldapMailMembers.Count > 0 ? true : false;            
            // Each incoming member becomes checked and new. An unknown address is added as a copy.
            // A matching saved entry is replaced in place by the incoming one, checked but not
            // new, so it is not offered for saving. A matching entry that is already new is left
            // as it is.
            foreach (MailMember newMailMemberItem in this.selectedldapMailMembers)
            {
                newMailMemberItem.IsSelected = true;
                newMailMemberItem.IsNewRecord = true;
                if (!this.MailMembersCollection.ToList().Exists(mailmemberItem => mailmemberItem.EmailAddress.Equals(newMailMemberItem.EmailAddress)))
                {
                    this.MailMembersCollection.Add(new MailMember(newMailMemberItem));                    
                }
                else
                {
                    int index = this.MailMembersCollection.ToList().FindIndex(item => item.EmailAddress.Equals(newMailMemberItem.EmailAddress));
                    if (!this.MailMembersCollection[index].IsNewRecord)
                    {
                        this.MailMembersCollection.RemoveAt(index);
                        this.MailMembersCollection.Insert(index, newMailMemberItem);
                        this.MailMembersCollection[this.MailMembersCollection.ToList().FindIndex(item => item.EmailAddress.Equals(newMailMemberItem.EmailAddress))].IsSelected = true;
                        this.MailMembersCollection[this.MailMembersCollection.ToList().FindIndex(item => item.EmailAddress.Equals(newMailMemberItem.EmailAddress))].IsNewRecord = false;
                    }
                }

                // Set for each merged member; an empty batch leaves the opacity unchanged even
                // though EnableStatus becomes false.
                this.SendButtonOpacity = 1.0;
                this.Notify("SendButtonOpacity");
            }

            // Emptied so the next enter or LDAP selection starts a fresh batch.
            selectedldapMailMembers.Clear();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets and sets Status of Send button
        /// </summary>
        public bool EnableStatus
        {
            get
            {
                return enableStatus;
            }

            set
            {
                // Notify updates the Send button binding; SendButtonOpacity has no notifying
                // setter, so callers raise its notification themselves.
                enableStatus = value;
                this.Notify("EnableStatus");
            }
        }

        /// <summary>
        /// Gets and Sets Opacity for Send button
        /// </summary>
        public double SendButtonOpacity { get; set; }

        /// <summary>
        /// Gets and Sets Opacity for Ok button in Enter view
        /// </summary>
        public double EnterButtonOpacity { get; set; }
        #endregion
    }
}
