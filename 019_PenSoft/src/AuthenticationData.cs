using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;

namespace PenSoft
{
    /// <summary>
    /// Connection settings for the directory, with change notification so the settings screen can
    /// bind to them.
    /// </summary>
    [Serializable]
    public class AuthenticationData : BaseEntity
    {
        private string domainName;
        /// <summary>
        /// AD Server name
        /// </summary>
        public string DomainName
        {
            get
            {
                return domainName;
            }
            set
            {
                domainName = value;
                Notify("DomainName");
            }
        }

        private string networkUserName;
        /// <summary>
        /// AD server login username with which will will be connecting to server
        /// </summary>
        public string NetworkUserName
        {
            get
            {
                return networkUserName;
            }
            set
            {
                networkUserName = value;
                Notify("NetworkUserName");
            }
        }

        private string networkPassword;
        /// <summary>
        /// AD server login password with which will will be connecting to server
        /// </summary>
        public string NetworkPassword
        {
            get
            {
                return networkPassword;
            }
            set
            {
                networkPassword = value;
                Notify("NetworkPassword");
            }
        }

        private string portNumber;
        /// <summary>
        /// Generally LDAP is running on default 389 port for most of the OS
        /// </summary>
        public string PortNumber
        {
            get
            {
                return portNumber;
            }
            set
            {
                portNumber = value;
                Notify("PortNumber");
            }
        }

        private bool isValidated;
        /// <summary>
        /// To check the validation of the credentials used and establishing its link 
        /// to AD server is successful or not
        /// </summary>
        public bool IsValidated
        {
            get
            {
                return isValidated;
            }
            set
            {
                isValidated = value;
                Notify("IsValidated");
            }
        }

        public AuthenticationData()
        {
            // Defaults to the domain part of the signed-in Windows account. Example: "CORP\jsmith"
            // gives "CORP". A name without a backslash is taken whole.
            domainName = WindowsIdentity.GetCurrent().Name.Split('\\').First().ToString();
            // The port is stored as text because it is joined into the LDAP path string.
            portNumber = "389";
            // The full account name, including the domain part, becomes the default sign-in name.
            networkUserName = WindowsIdentity.GetCurrent().Name;
        }

        private List<string> lstOUPath;
        /// <summary>
        /// Contains the Organization Unit Path in LDAP Format 
        /// </summary>
        public List<string> OUPath
        {
            get
            {
                return lstOUPath;
            }

            set
            {
                lstOUPath = value;
                Notify("OUPath");
            }
        }

        private List<OrganizationUnitData> organizationUnitDataCollection;
        /// <summary>
        /// Contains the Organization Unit Paths together with the Organization Unit Names to display
        /// </summary>
        public List<OrganizationUnitData> OrganizationUnitDataCollection
        {
            get
            {
                return organizationUnitDataCollection;
            }

            set
            {
                organizationUnitDataCollection = value;
                Notify("OrganizationUnitDataCollection");
            }
        }
    }

}
