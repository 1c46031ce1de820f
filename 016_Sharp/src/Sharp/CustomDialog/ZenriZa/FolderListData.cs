/*
 * Builds one row of the access-point folder list: a display name, a folder path, an open-folder
 * icon, and the storage and storage type it belongs to. Both constructors go through SetData. The
 * path-only one first gets a display name from Utility.GetDisplayName and falls back to the path
 * itself. Local storage keeps the given name and path. Other storages trim the path and drop a
 * final segment that has an extension.
 */
using Sharp.DaldaDor;
using System.Windows.Media.Imaging;
using Sharp.CustomDialog.ZenriZa;
using GallaVan.DaldaDor.GoogleStorage;
using GallaVan.DaldaDor.OneDriveStorage;
using GallaVan.DaldaDor.SharePointStorage;

namespace Sharp.CustomDialog.ZenriZa
{
    internal class FolderListData
    {
        /// <summary>
        /// アクセスポイントの表示用
        /// </summary>
        public string DirName
        {
            get;
            set;
        }

        /// <summary>
        /// アクセスポイントで使用するフォルダのパス
        /// </summary>
        public string FolderPath
        {
            get;
            private set;
        }

        /// <summary>
        /// アイコン画像の保持
        /// </summary>
        public BitmapSource FileIcon
        {
            get;
            private set;
        }

        public IOnlineStorage Storage
        {
            get;
            private set;
        }

        public DialogResult.StorageType StorageType
        {
            get;
            private set;
        }

        public FolderListData(string path, IOnlineStorage storage, DialogResult.StorageType type)
        {
            string name = Sharp.CustomDialog.GallaVanUtility.Utility.GetDisplayName(path);
            if (string.IsNullOrEmpty(name))
            {
                name = path;
            }
            AccessPointData.AccessPointFolderData folderData = new AccessPointData.AccessPointFolderData(name, path);
            SetData(folderData, storage, type);
        }

        public FolderListData(AccessPointData.AccessPointFolderData folderData, IOnlineStorage storage, DialogResult.StorageType type)
        {
            SetData(folderData, storage, type);
        }

        private void SetData(AccessPointData.AccessPointFolderData folderData, IOnlineStorage storage, DialogResult.StorageType type)
        {
            // A relative pack resource loaded for each instance. Every branch that sets an icon
            // uses this same image.
            BitmapSource iconOpenFolder = new BitmapImage(new System.Uri("/GallaVan;component/Resources/Icons/Open.png", System.UriKind.Relative));
            if (storage is LocalStorage)
            {
                try
                {
                    // MYCOMPUTER keeps the constant as both name and path, not the supplied folder
                    // name. An exception here is swallowed, which leaves DirName, FolderPath and
                    // FileIcon unset while Storage and StorageType are still assigned.
                    if (folderData.AccessFolderPath.Equals(AccessPointData.MYCOMPUTER))
                    {
                        DirName = AccessPointData.MYCOMPUTER;
                        FolderPath = AccessPointData.MYCOMPUTER;
                    }
                    else
                    {
                        DirName = folderData.AccessFolderName;
                        FolderPath = folderData.AccessFolderPath;
                    }
                    FileIcon = iconOpenFolder;
                }
                catch
                {
                }
            }
            else
            {
                // The trimmed path is written back into the passed AccessPointFolderData, so the
                // caller's object changes too. DirName becomes the last segment of that path.
                folderData.AccessFolderPath = Sharp.CustomDialog.GallaVanUtility.Utility.TrimEndFilePath(folderData.AccessFolderPath);
                DirName = System.IO.Path.GetFileName(folderData.AccessFolderPath);

                //パス末尾にファイル名がついていない場合
                if (string.IsNullOrEmpty(System.IO.Path.GetExtension(folderData.AccessFolderPath)))
                {
                    //パスをそのまま渡す
                    FolderPath = folderData.AccessFolderPath;
                }
                else
                {
                    //ファイル名部分を削る
                    string fileName = System.IO.Path.GetFileName(folderData.AccessFolderPath);
                    // Example: for 'docs/report.pdf' the extension is .pdf and fileName is
                    // 'report.pdf', so removing its 10 characters leaves 'docs/'. DirName was
                    // already set to 'report.pdf'.
                    FolderPath = folderData.AccessFolderPath.Remove(folderData.AccessFolderPath.Length - fileName.Length, fileName.Length);
                }
                FileIcon = iconOpenFolder;
            }
            Storage = storage;
            StorageType = type;
        }
    }
}
