/*
 * Backs the add or edit contact dialog. The constructor works on a new ContactData built from the
 * one passed in, and binds OK and Cancel to commands that both end in CloseContactWindow. OK first
 * checks that every string property except one named "comment" is non-empty, then that
 * EmailAddress parses as a mail address. A failed check shows a message and leaves the dialog
 * open. The caller reads DialogWinResult and ContactInfo after its launch call returns, so the
 * result is set before the window is told to close.
 */
namespace PenSoft
{
    using System;
    using System.Linq;
    using System.Net.Mail;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Address Book Contact View Model
    /// </summary>
    public class AddressBookContactViewModel : BaseEntity
    {
        /// <summary>
        /// Save the DialogWindow result.
        /// </summary>
        private bool dialogWinResult;

        /// <summary>
        /// Data that restores Contact Information.
        /// </summary>
        private ContactData contactInfo;

        /// <summary>
        /// Contact OK command.
        /// </summary>
        private ICommand okCommand;

        /// <summary>
        /// Cancel commaned of Contact Window.
        /// </summary>
        private ICommand cancelCommand;

        #region Properties

        /// <summary>
        /// Result of Closing Dialog Window 
        /// </summary>
        public bool DialogWinResult
        {
            get
            {
                return this.dialogWinResult;
            }

            set
            {
                this.dialogWinResult = value;
                this.Notify("DialogWinResult");
            }
        }

        /// <summary>
        /// Address Book Contact Information
        /// </summary>
        public ContactData ContactInfo
        {
            get
            {
                return this.contactInfo;
            }

            set
            {
                this.contactInfo = value;
                this.Notify("ContactInfo");
            }
        }

        /// <summary>
        /// OK Command
        /// </summary>
        public ICommand OK
        {
            get
            {
                return this.okCommand;
            }

            set
            {
                this.okCommand = value;
            }
        }

        /// <summary>
        /// Cancel Command
        /// </summary>
        public ICommand Cancel
        {
            get
            {
                return this.cancelCommand;
            }

            set
            {
                this.cancelCommand = value;
            }
        }
        #endregion

        /// <summary>
        /// Address Book Contact MVVM
        /// </summary>
        /// <param name="contactdata">Data object of Contact Information</param>
        public AddressBookContactViewModel(ContactData contactdata)
        {
            // Assigning through the property raises the change notification. The dialog edits this
            // new instance, not the object reference the caller passed in.
            this.ContactInfo = new ContactData(contactdata);

            this.okCommand = new DelegateCommand(
                (parameter) =>
                {
                    // Set to true by whichever check fails first; it is reused for the email check
                    // below.
                    bool validate = false;
                    // Only string-typed properties are checked, found by reflection on the runtime
                    // type. Any string property added to ContactData therefore becomes required
                    // unless its name, in any casing, is "comment".
                    foreach (var propInfo in this.contactInfo.GetType().GetProperties().Where((propItem) => { return propItem.PropertyType == typeof(string); }))
                    {
                        if (!propInfo.Name.ToLower().Equals("comment") && string.IsNullOrEmpty((string)propInfo.GetValue(this.ContactInfo, null)))
                        {
                            // The field name in the message comes from the property's first custom
                            // attribute, read as ContactDataPropertyAttribute. The loop stops at
                            // the first empty property, so one click shows one message; if that
                            // property's DisplayName is X, the user sees "Please input X".
                            var attributeInfo = propInfo.GetCustomAttributes(false)[0] as ContactDataPropertyAttribute;
                            Globals.ShowPensoftMessage("Please input " + attributeInfo.DisplayName, MessageBoxButton.OK, MessageBoxImage.None);
                            validate = true;
                            break;
                        }
                    }

                    if (validate)
                    {
                        return;
                    }

                    try
                    {
                        // The object is built only to run the constructor's check. MailAddress
                        // throws on null, empty or malformed text, such as "abc" with no at sign,
                        // and any exception sets the failure flag.
                        MailAddress mailadd = new MailAddress(this.ContactInfo.EmailAddress);
                    }
                    catch
                    {
                        validate = true;
                    }

                    if (validate)
                    {
                        Globals.ShowPensoftMessage("Email address is not correct. (" + contactInfo.EmailAddress + ")", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }

                    // Reached only after both checks pass; closing with true tells the caller to
                    // accept ContactInfo.
                    this.CloseContactWindow(true);
                });
            
            this.cancelCommand = new DelegateCommand(
                (parameter) =>
                {
                    // Cancel skips validation and reports false, so the caller discards the edits.
                    this.CloseContactWindow(false);
                });
        }

        #region Private method(s)
        /// <summary>
        /// Close Contact Main Window.
        /// </summary>
        /// <param name="dialogResult">result of closing window.</param>
        private void CloseContactWindow(bool dialogResult)
        {
            // Set before the close call, so the value is already in place when the launching code
            // inspects it.
            this.DialogWinResult = dialogResult;
            UILauncher.GetInstance().CloseAddressBookContactMainView();
        }
        #endregion
    }
}
