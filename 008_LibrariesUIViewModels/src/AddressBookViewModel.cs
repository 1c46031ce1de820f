/*
 * Backs an address book screen of mail recipients. It holds the MailMember list, exposes commands
 * to add, edit, delete and select entries, and keeps the edit and delete buttons' enabled state
 * and opacity in step with how many entries are selected. Add and Edit set the command type and a
 * working entry in SelectedMailMember before asking the launcher service to open the entry view.
 * Delete and directory imports change MailMembers directly and write the whole list back through
 * the mail member service, but only when the initial read succeeded. MailMemberSelectionCommand
 * recomputes button state from the IsSelected flags, and an import runs it again afterwards.
 */
using Libraries.ModelServices.Impl;
using Libraries.Models;
using Libraries.UI.Framework;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MessageBoxImage = Libraries.UI.Framework.MessageBoxImage;

namespace Libraries.UI.ViewModels
{
    public class AddressBookViewModel : BaseAddressViewModel
    {
		/// <summary>
		/// Upper bound on stored recipients; both manual adds and directory imports stop once
		/// MailMembers.Count reaches 500.
		/// </summary>
		private const int MAX_ADDRESS_COUNT = 500;
		/// <summary>
		/// The constructor argument cast to its concrete launcher type, used to open the entry view
		/// and fetch the user name; the cast throws if a different launcher service is passed.
		/// </summary>
		private AddressViewLauncherModelService viewModelService;

		/// <summary>
		/// Boolean to enable edit button
		/// </summary>
		public bool EditEnableStatus
        {
            get;
            set;
        }

        /// <summary>
        /// boolean to enable delete button
        /// </summary>
        public bool DeleteEnableStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Property for delete button opacity
        /// </summary>
        public double Deletebuttonopacity
        {
            get;
            set;
        }

        /// <summary>
        /// Property for edit button opacity
        /// </summary>
        public double Editbuttonopacity
        {
            get;
            set;
        }
		
		public ICommand AddCommand { get; set; }
		public ICommand EditCommand { get; set; }
        public ICommand DeleteCommand { get; set; }
        public ICommand CloseCommand { get; set; }
		public Action ShowProgressBar { get; set; }
        public Action CloseProgressBar { get; set; }
        public ICommand MailMemberSelectionCommand { get; set; }

		/// <summary>
        /// Get the user name from the launcher model service
        /// </summary>
		public ICommand GetUserNameCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Property to access the user name
        /// </summary>
        public string UserName
        {
            get;
            set;
        }
		
		/// <summary>
		/// Starts with both buttons disabled, then loads recipients and builds the commands.
		/// CloseCommand and MailMemberSelectionCommand are created outside the guarded block, so
		/// they are assigned even if it exits early.
		/// </summary>
		public AddressBookViewModel(BaseLauncherModelService baseViewMdlService) : base(baseViewMdlService)
        {
            // Initial setting for all the variables in view
			EditEnableStatus = false;
            Notify(nameof(this.EditEnableStatus));
            DeleteEnableStatus = false;
            Notify(nameof(this.DeleteEnableStatus));
            // 0.4 is the dimmed opacity for a disabled button, and 1 is used once it is enabled.
            this.Deletebuttonopacity = 0.4;
            Notify(nameof(this.Deletebuttonopacity));
            this.Editbuttonopacity = 0.4;
            Notify(nameof(this.Editbuttonopacity));
			
			this.viewModelService = (AddressViewLauncherModelService)baseViewMdlService;
            try
            {
                try
                {
                    // A failure reading saved recipients leaves an empty list, so the screen still
                    // opens instead of failing construction; that list is then never saved.
                    MailMembers = new ObservableCollection<MailMember>(mailMemberService.GetMailMembers(null));
                }
                catch (Exception)
                {
                    MailMembers = new ObservableCollection<MailMember>();
                    mailMembersRead = false;
                }
			
                // Reads the user name only when the command runs, then notifies so a bound field
                // shows it.
                GetUserNameCommand = new DelegateCommand((parameter => 
                {
                    UserName = viewModelService.GetUserName();
                    Notify(nameof(this.UserName));
                }));
			
			    AddCommand = new DelegateCommand((parameter => 
                {
                    // With 499 entries the entry view opens; at 500 a warning is shown instead.
                    if (MAX_ADDRESS_COUNT > MailMembers.Count)
                    {
                        // The mode and a blank MailMember are set before launching, so the entry
                        // view starts from an empty entry in add mode.
                        this.mailMemberCommand = MailMemberCommandType.Add;
                        this.SelectedMailMember = new MailMember();
                        this.viewModelService.LaunchAddMailMemberView();
                    }
                    else
                    {
                        CustomMessageBox.Show(this.resourceMgr.GetString("MaxAddressCount"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }));

                EditCommand = new DelegateCommand((parameter => 
                {
                    // Runs only when exactly one entry is selected, as computed by
                    // MailMemberSelectionCommand.
                    if (EditEnableStatus)
                    {
                        this.mailMemberCommand = MailMemberCommandType.Modify;
                        // Find returns the first entry with IsSelected set; while Edit is enabled
                        // only one such entry is expected.
                        this.SelectedMailMember = new MailMember(MailMembers.ToList().Find(mailmemberItem => mailmemberItem.IsSelected));
                        this.viewModelService.LaunchAddMailMemberView();
                    }
                }));

                DeleteCommand = new DelegateCommand((parameter => 
                {
                    var mailDelItem = (parameter as ObservableCollection<object>)[0] as MailMember;
                    if (DeleteEnableStatus)
                    {
                        // The message is formatted with the number of selected entries; for
                        // example, three selected entries put 3 into the DeleteMailMember text.
                        MessageBoxResult confirm = CustomMessageBox.Show(string.Format(this.resourceMgr.GetString("DeleteMailMember"), MailMembers.ToList().Where(member => member.IsSelected).Count()), this.resourceMgr.GetString("Delete"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                        if (MessageBoxResult.Yes == confirm)
                        {
                            // Iterates over a ToList snapshot, so removing from MailMembers inside
                            // the loop does not alter the sequence being enumerated.
                            foreach (MailMember delMailItem in MailMembers.ToList().Where(member => member.IsSelected))
                            {
                                this.MailMembers.Remove(delMailItem);
                            }
                            if (mailMembersRead)
                                this.mailMemberService.SetMailMembers(MailMembers, true);

                            //Initial setting for all the variables in view
                            EditEnableStatus = false;
                            Notify(nameof(this.EditEnableStatus));
                            DeleteEnableStatus = false;
                            Notify(nameof(this.DeleteEnableStatus));
                            this.Deletebuttonopacity = 0.4;
                            Notify(nameof(this.Deletebuttonopacity));
                            this.Editbuttonopacity = 0.4;
                            Notify(nameof(this.Editbuttonopacity));
                        }
                    }
                }));
            }
            catch (ArgumentNullException)
            {
            }
            // The parameter is expected to be the view's UserControl; the window hosting it is
            // closed.
            CloseCommand = new DelegateCommand(parameter => { Window.GetWindow(parameter as UserControl).Close(); });

            MailMemberSelectionCommand = new DelegateCommand((parameter) =>
            {
				// Edit needs exactly one selected entry and Delete at least one. With two
				// selected, Edit stays disabled at 0.4 while Delete is enabled at 1.
				EditEnableStatus = MailMembers.ToList().Where(mailMemberItem => mailMemberItem.IsSelected).Count() == 1;
                this.Editbuttonopacity = EditEnableStatus ? 1 : 0.4;
				Notify(nameof(this.Editbuttonopacity));
                Notify(nameof(this.EditEnableStatus));
                DeleteEnableStatus = MailMembers.ToList().Where(mailMemberItem => mailMemberItem.IsSelected).Count() > 0;
                this.Deletebuttonopacity = DeleteEnableStatus ? 1 : 0.4;
				Notify(nameof(this.Deletebuttonopacity));
                Notify(nameof(this.DeleteEnableStatus));
            });
        }
		
        /// <summary>
        /// Process LdapSelected MailMembers passed from LdapView
        /// </summary>
        public override void ProcessSelectedMailMembers()
        {
            // Merges entries picked in the directory view into MailMembers, matching on
            // EmailAddress. A new address is appended as a new MailMember, and an address already
            // present is replaced in place by the picked item.
            if (0 < selectedldapMailMembers.Count)
            {
                using (var itr = this.selectedldapMailMembers.GetEnumerator())
                {
                    while (itr.MoveNext())
                    {
                        MailMember mailItem = itr.Current as MailMember;
                        // Cleared first so imported entries never arrive already selected.
                        mailItem.IsSelected = false;
                        // string.Equals compares ordinally, so addresses differing only in letter
                        // case count as different entries.
                        if (!this.MailMembers.ToList().Exists(mailmemberitem => mailmemberitem.EmailAddress.Equals(mailItem.EmailAddress)))
                        {
                            if (MAX_ADDRESS_COUNT > this.MailMembers.Count)
                            {
                                this.MailMembers.Add(new MailMember(mailItem));
                            }
                            else if (MAX_ADDRESS_COUNT <= this.MailMembers.Count)
                            {
                                // Reaching the limit ends the import: remaining picks are dropped
                                // and a warning is shown, while entries already added stay in the
                                // list.
                                this.selectedldapMailMembers.Clear();
                                CustomMessageBox.Show(this.resourceMgr.GetString("MaxAddressCount"), this.resourceMgr.GetString("ApplicationTitle"), MessageBoxButton.OK, MessageBoxImage.Warning);
                                break;
                            }
                        }
                        else
                        {
                            // Removing and inserting at the same index keeps the entry's position
                            // while swapping in the picked object.
                            int itemIndex = MailMembers.ToList().FindIndex(item => item.EmailAddress.Equals(mailItem.EmailAddress));
                            MailMembers.RemoveAt(itemIndex);
                            MailMembers.Insert(itemIndex, mailItem);
                        }
                    }
                }
                // Persists the whole list even when every entry was only replaced, so an import
                // always rewrites storage (unless the saved recipients could not be read).
                if (mailMembersRead)
                    mailMemberService.SetMailMembers(MailMembers, true);
                // Recomputes button state after the merge, since added or replaced entries change
                // the selection count.
                this.MailMemberSelectionCommand.Execute(null);
            }
            // The pick list is emptied whether or not anything was imported, so the next call
            // starts from an empty list.
            this.selectedldapMailMembers.Clear();
        }
    }
}
