/*
 * Bundles the contact list, the contact the user acted on and its checked state, as built by
 * ContactDataConverter and read by the view model's checked-item command. Each setter raises a
 * change notification under the property's name.
 */
using System.Collections;

namespace PenSoft
{
    public class ConvertedContactData : BaseEntity
    {
        /// <summary>
        /// Kept as a non-generic IList because the converter's type test accepts any IList.
        /// </summary>
        private IList listOfContacts;

        public IList ListOfContacts
        {
            get
            {
                return listOfContacts;
            }
            set
            {
                listOfContacts = value;
                Notify("ListOfContacts");
            }
        }

        private ContactData selectedContactData;

        public ContactData SelectedContactData
        {
            get
            {
                return selectedContactData;
            }
            set
            {
                selectedContactData = value;
                Notify("SelectedContactData");
            }
        }

        private bool isChecked;

        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                Notify("IsChecked");
            }
        }
    }
}
