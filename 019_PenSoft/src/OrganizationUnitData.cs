/*
 * Pairs an organizational unit's display name with its LDAP path. The list built from these starts
 * with an "All" entry whose path is empty. Both values default to empty strings, and each setter
 * raises a change notification.
 */
namespace PenSoft
{
    public class OrganizationUnitData : BaseEntity
    {
        private string organizationUnitName = string.Empty;

        /// <summary>
        /// Organization Unit name used to display in view.
        /// </summary>
        public string OrganizationalUnitName
        {
            get { return organizationUnitName; }
            set
            {
                organizationUnitName = value;
                Notify("OrganizationalUnitName");
            }
        }

        private string organizationUnitPath = string.Empty;

        /// <summary>
        /// Actual Organization Unit Path 
        /// </summary>
        public string OrganizationalUnitPath
        {
            get { return organizationUnitPath; }
            set
            {
                organizationUnitPath = value;
                Notify("OrganizationalUnitPath");
            }
        }

        /// <summary>
        /// Sets the fields directly, so construction raises no notifications.
        /// </summary>
        public OrganizationUnitData(string ouname, string oupath)
        {
            organizationUnitName = ouname;
            organizationUnitPath = oupath;
        }
    }
}
