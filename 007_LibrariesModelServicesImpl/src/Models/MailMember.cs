using Libraries.UI.Framework;

namespace Libraries.Models
{
    /// <summary>
    /// One address book entry.
    /// </summary>
    public class MailMember : BaseEntity
    {
        private bool isSelected;

        public MailMember()
        {
        }

        public MailMember(string firstName, string lastName, string emailAddress, string comment)
            : this(firstName, lastName, emailAddress, comment, false, false)
        {
        }

        public MailMember(string firstName, string lastName, string emailAddress, string comment, bool isSelected, bool isNewRecord)
        {
            FirstName = firstName;
            LastName = lastName;
            EmailAddress = emailAddress;
            Comment = comment;
            this.isSelected = isSelected;
            IsNewRecord = isNewRecord;
        }

        public MailMember(MailMember mailMember)
            : this(mailMember.FirstName, mailMember.LastName, mailMember.EmailAddress, mailMember.Comment, mailMember.IsSelected, mailMember.IsNewRecord)
        {
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string Comment { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                Notify(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Set for an address typed or picked for one mail that is not yet in the address book.
        /// </summary>
        public bool IsNewRecord { get; set; }

        /// <summary>
        /// The address book line: first,last,email,comment (read back by Utility.GetMailMember).
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", FirstName, LastName, EmailAddress, Comment);
        }
    }
}
