/*
 * Defines three data holders. UpdateStatus is an immutable snapshot of a status string, current
 * and previous version strings, and an optional range together with a flag saying whether the
 * range was given. DeviceProperties holds the address that the wrappers join into service URLs,
 * and DeviceCloningData holds a list of selected CategoryItem values.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using JaltaVia.mfpif;

namespace JaltaVia
{
    /// <summary>
    /// This class contains the update status of a system
    /// </summary>
    public class UpdateStatus
    {
        private readonly string status;
        private readonly string currentVersion;
        private readonly string previousVersion;
        private readonly ulong range;
        /// <summary>
        /// Tells an explicitly given range of 0 apart from no range at all, since range is 0 in
        /// both cases.
        /// </summary>
        private readonly bool rangeSpecified;

        /// <summary>
        /// Leaves range at 0 and rangeSpecified false.
        /// </summary>
        public UpdateStatus(string lstatus, string lcurrent, string lprev)
        {
            status = lstatus;
            currentVersion = lcurrent;
            previousVersion = lprev;
        }

        /// <summary>
        /// Leaves both version strings null and sets the range flag.
        /// </summary>
        public UpdateStatus(string lstatus, ulong lrange)
        {
            status = lstatus;
            range = lrange;
            rangeSpecified = true;
        }

        public UpdateStatus(String lstatus, string lcurrent, string lprev, ulong lrange)
        {
            status = lstatus;
            currentVersion = lcurrent;
            previousVersion = lprev;
            range = lrange;
            rangeSpecified = true;
        }

        /// <summary>
        /// Both branches return the field, so Status is simply the stored string, null included.
        /// </summary>
        public string Status { get {
            if (status == null) return null;
            return status;
        } }

        public string CurrentVersion
        {
            get
            {
                if (currentVersion == null) return null;
                return currentVersion;
            }
        }

        public string PreviousVersion
        {
            get
            {
                if (previousVersion == null) return null;
                return previousVersion;
            }
        }

        public ulong Range { get { return range; } }

        public bool isRangeSpecified() { return rangeSpecified; }
    }

    /// <summary>
    /// This class contains the information of a network device
    /// </summary>
    public class DeviceProperties
    {
        private string address;

        public DeviceProperties()
        {
            // A parameterless instance has an empty Address rather than null.
            this.address = "";
        }

        public DeviceProperties(string laddress)
        {
            this.address = laddress;
        }

        public string Address
        {
            get
            {
                return address;
            }

            set
            {
                address = value;
            }
        }
    }

    public class DeviceCloningData {
        public List<CategoryItem> category;

        public DeviceCloningData() {
            category = new List<CategoryItem>();
        }

        public DeviceCloningData(List<CategoryItem> selected) {
            // Stores the caller's list itself, so later changes to that list show here, and a null
            // argument stays null.
            category = selected;
        }
    }
}
