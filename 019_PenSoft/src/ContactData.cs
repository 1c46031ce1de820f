/*
 * Holds one address book contact, with change notification for data binding, and compares and
 * hashes contacts by email address alone. The constructors fill the backing fields directly, so no
 * notifications fire during construction. The property setters raise notifications, except the one
 * for EmployeeNo. Because equality depends only on email, list Contains and Remove calls treat two
 * objects with the same address as one contact.
 */
using System;
using System.Linq;

namespace PenSoft
{
    [Serializable]
    public class ContactData : BaseEntity, IEquatable<ContactData>
    {
        public ContactData()
        { }

        public ContactData(string firstname, string secondaryName, string eMail)
        {
            firstName = firstname;
            lastName = secondaryName;
            emailAddress = eMail;
        }

        public ContactData(string firstname, string secondaryName, string eMail, int employeeID)
        {
            firstName = firstname;
            lastName = secondaryName;
            emailAddress = eMail;
            empNo = employeeID;
        }

        public ContactData(string firstname, string secondaryName, string eMail, string commentInfo)
        {
            firstName = firstname;
            lastName = secondaryName;
            emailAddress = eMail;
            comment = commentInfo;
        }

        public ContactData(string firstname, string secondaryName, string eMail, string commentInfo, int employeeID)
        {
            firstName = firstname;
            lastName = secondaryName;
            emailAddress = eMail;
            comment = commentInfo;
            empNo = employeeID;
        }

        /// <summary>
        /// Copies the names, email, comment and number. The checked state starts false in the copy.
        /// </summary>
        public ContactData(ContactData contactinfo)
        {
            firstName = contactinfo.FirstName;
            lastName = contactinfo.LastName;
            emailAddress = contactinfo.EmailAddress;
            comment = contactinfo.Comment;
            empNo = contactinfo.EmployeeNo;
        }

        /// <summary>
        /// Holds the sequence number assigned when a fetch adds the contact. The view model sorts
        /// on it under the key "sno".
        /// </summary>
        private int empNo;
        public int EmployeeNo
        {
            get
            {
                return empNo;
            }
            set { empNo = value; }
        }

        /// <summary>
        /// Records whether the contact is ticked in the list. The view model mirrors ticked
        /// contacts into its selection list.
        /// </summary>
        private bool isContactChecked;
        public bool IsContactChecked
        {
            get
            {
                return isContactChecked;
            }
            set
            {
                isContactChecked = value;
                Notify("IsContactChecked");
            }
        }


        private string firstName;
        [ContactDataProperty("First Name")]
        public string FirstName
        {
            get
            {
                return firstName;
            }
            set
            {
                firstName = value;
                Notify("FirstName");
            }
        }

        private string lastName;
        [ContactDataProperty("Last Name")]
        public string LastName
        {
            get
            {
                return lastName;
            }
            set
            {
                lastName = value;
                Notify("LastName");
            }
        }

        private string emailAddress;
        [ContactDataProperty("Email Address")]
        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }
            set
            {
                emailAddress = value;
                Notify("EmailAddress");
            }
        }

        private string comment;
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                comment = value;
                Notify("Comment");
            }
        }

        public bool Equals(ContactData other)
        {
            bool expectedResult = true;

            var obj = other as ContactData;
            if (string.Equals(emailAddress, obj.EmailAddress) != true)
                expectedResult = false;

            return expectedResult;
        }

        public override int GetHashCode()
        {
            // Hashing only the email matches Equals, so equal contacts land in the same bucket. A
            // null email hashes to 0.
            return emailAddress == null ? 0 : emailAddress.GetHashCode();
        }

        /// <summary>
        /// True only when first name, last name and email are all null or empty. A contact that has
        /// only a comment still counts as empty.
        /// </summary>
        public bool IsEmpty()
        {
            bool expectedResult = false;

            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName) && string.IsNullOrEmpty(emailAddress))
                expectedResult = true;

            return expectedResult;
        }

        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", this.firstName, this.lastName, this.emailAddress, this.comment);
        }
    }

    /// <summary>
    /// Model class to accomadate the property name and read the Attribut names 
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class ContactDataPropertyAttribute : Attribute
    {
        public readonly string DisplayName;

        /// <summary>
        /// Accepts the names of the attribute and put the information
        /// </summary>
        /// <param name="displayName"></param>
        public ContactDataPropertyAttribute(string displayName)
        {
            DisplayName = displayName;
        }
    }

}
