/*
 * Holds one access point for the dialog: its storage category, the IOnlineStorage behind it, and
 * the folders it offers, each as a display name plus a path. The two static path strings are
 * compared against folder paths elsewhere, in FolderListData and in the USB move check.
 */
using Sharp.DaldaDor;

namespace Sharp.CustomDialog.ZenriZa
{
    public class AccessPointData
    {
        public DialogResult.StorageType Category
        {
            get;
            private set;
        }

        public IOnlineStorage Storage
        {
            get;
            private set;
        }

        public System.Collections.ObjectModel.Collection<AccessPointFolderData> FolderList
        {
            get;
            private set;
        }

        public AccessPointData(DialogResult.StorageType category, IOnlineStorage storage, System.Collections.ObjectModel.Collection<AccessPointFolderData> folderList)
        {
            this.Category = category;
            this.Storage = storage;
            FolderList = folderList;
        }

        /// <summary>
        /// FolderListData keeps MYCOMPUTER as both name and path. CheckMovableForUSB lets MYNETWORK
        /// through without any drive check.
        /// </summary>
        public static string MYCOMPUTER = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        public static string MYNETWORK = "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}";

        public class AccessPointFolderData
        {
            public string AccessFolderName
            {
                get;
                internal set;
            }

            public string AccessFolderPath
            {
                get;
                internal set;
            }

            public AccessPointFolderData(string folderName, string folderPath)
            {
                this.AccessFolderName = folderName;
                this.AccessFolderPath = folderPath;
            }
        }
    }
}
