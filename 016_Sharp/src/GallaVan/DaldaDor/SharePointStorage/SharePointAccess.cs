/*
 * Browses a SharePoint site through the Graph client in the sharepoint field, and caches what it
 * sees under slash-joined path strings. Later calls (download, upload, new folder, parent lookup)
 * use those keys to get back to Drive and DriveItem objects. GetfileInfo is the entry point: after
 * Login it lists the site's document libraries for "root", a library's top level for paths in
 * DocLibraryCollections, or a folder's children for paths in FolderCollections. Keys are parent
 * path + "/" + name, for example "root/Documents/Reports". Because listFolders is filled only when
 * "root" is listed, root must be listed before anything else. blnInnerFolder and lstDriveItems
 * carry the last listing's context into later calls.
 */
using Microsoft.Graph;
using Sharp.DaldaDor.Data;
using GallaVan.DaldaDor.OnlineStorageAuthentication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

using BaseAuth = GallaVan.DaldaDor.OnlineStorageAuthentication.BaseAuthentication;

namespace GallaVan.DaldaDor.SharePointStorage
{
    public class SharePointAccess
    {
        /// <summary>
        /// Maintain the Drive structure Based on Line No(for folder and its content)
        /// </summary>
        private Dictionary<string, IEnumerable<DriveItem>> dctDriveDetails = new Dictionary<string, IEnumerable<DriveItem>>();

        /// <summary>
        /// SharePointStorage resets this to NONE after access errors, so the next Login builds a
        /// new authenticator and authenticates again.
        /// </summary>
        public BaseAuth.AuthenticationResult authenticationResult = BaseAuth.AuthenticationResult.NONE;
        private IAuthentication sharePointAuthenticate;

        /// <summary>
        /// Maintain the each files with it's folder at run time when getting File list.
        /// </summary>
        private Dictionary<string, List<DriveItem>> lstOfFileIDs = new Dictionary<string, List<DriveItem>>();

        /// <summary>
        /// To get the root folder location.
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public ObservableCollection<SharepointFolder> GetRootFile(string folderPath)
        {
            ObservableCollection<SharepointFolder> lstFolders = new ObservableCollection<SharepointFolder>();

            // The drives come from the selected site when the authenticator has one, otherwise
            // from the root site; the result is kept in listFolders for every later lookup.
            listFolders=sharePointAuthenticate.SelectedSite!=null?sharepoint.GetFolderCollection(sharePointAuthenticate.SelectedSite):sharepoint.GetFolderCollection(sharepoint.GetRootSite());

            foreach (Drive drive in listFolders)
            {
                lstFolders.Add(new SharepointFolder(drive));

                // Each library is registered as "root/<name>", for example "root/Documents"; a key
                // that already exists keeps its first entry.
                if (!DocLibraryCollections.ContainsKey(folderPath + "/" + drive.Name))
                    DocLibraryCollections.Add(folderPath + "/" + drive.Name, new SharepointFolder(drive));
            }

            return lstFolders;
        }

        /// <summary>
        /// To get the Document Library 
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="driveitem"></param>
        /// <returns></returns>
        public ObservableCollection<SharepointFolder> GetDocumentLibraryFile(string folderPath, Drive driveitem)
        {
            // Marks the current location as a library root, so Uploadfile and CreateFolder target
            // the drive itself.
            blnInnerFolder = false;
            ObservableCollection<SharepointFolder> lstFolders = new ObservableCollection<SharepointFolder>();

            lstDriveItems = sharepoint.GetFoldersAndFiles(driveitem);
            // Clearing first means relisting a path replaces its cached items instead of appending
            // duplicates.
            lstOfFileIDs.Remove(folderPath);

            foreach (DriveItem diskDriveItem in lstDriveItems)
            {
                //Getting all Folders and Files from Shrepoint
                lstFolders.Add(new SharepointFolder(diskDriveItem));

                //Update ID collection 
                if (!lstOfFileIDs.ContainsKey(folderPath))
                    lstOfFileIDs.Add(folderPath, new List<DriveItem>() { diskDriveItem });
                else
                    lstOfFileIDs[folderPath].Add(diskDriveItem);

                //To maintain Folder Collection
                if (!FolderCollections.ContainsKey(folderPath + "/" + diskDriveItem.Name)&&diskDriveItem.Folder!=null)
                    FolderCollections.Add(folderPath + "/" + diskDriveItem.Name, new SharepointFolder(diskDriveItem));
            }
            //To maintain Drive Structure based on URI
            if (!dctDriveDetails.ContainsKey(folderPath))
                dctDriveDetails[folderPath] = lstDriveItems;
              
            return lstFolders;
        }

        /// <summary>
        /// To get the inner Folder
        /// </summary>
        /// <param name="folderPath"></param>
        /// <param name="drive"></param>
        /// <returns></returns>
        public ObservableCollection<SharepointFolder> GetFolderFile(string folderPath, Drive drive)
        {
            ObservableCollection<SharepointFolder> lstFolders = new ObservableCollection<SharepointFolder>();
            IEnumerable<DriveItem> lstChildDriveItems = null;

            // Marks the current location as an inner folder, so Uploadfile and CreateFolder look
            // up the folder item in dctDriveDetails.
            blnInnerFolder = true;

            // On the first visit, lstDriveItems still holds the parent's listing, which contains
            // this folder's own DriveItem; the folder is then found by name below.
            if (!dctDriveDetails.ContainsKey(folderPath))
                dctDriveDetails[folderPath] = lstDriveItems;

            foreach (DriveItem driveItem in dctDriveDetails[folderPath])
            {
                // Matching is by name only, against the name stored for this path in
                // FolderCollections.
                if (driveItem.Name.Equals(FolderCollections[folderPath].Name))
                {
                    lstChildDriveItems = sharepoint.GetFoldersAndFiles(drive, driveItem);
                    lstOfFileIDs.Remove(folderPath);

                    foreach (DriveItem childDriveItem in lstChildDriveItems)
                    {
                        //To get Folders and Files from Sharepoint
                        lstFolders.Add(new SharepointFolder(childDriveItem));

                        //Update ID collection 
                        if (!lstOfFileIDs.ContainsKey(folderPath))
                            lstOfFileIDs.Add(folderPath, new List<DriveItem>() { childDriveItem });
                        else
                            lstOfFileIDs[folderPath].Add(childDriveItem);

                        //To maintain Folder Collection
                        if (!FolderCollections.ContainsKey(folderPath + "/" + childDriveItem.Name) && childDriveItem.Folder != null)
                            FolderCollections.Add(folderPath + "/" + childDriveItem.Name, new SharepointFolder(childDriveItem));
                    }
                    break;
                }
            }

            // Keeping the children as the latest listing lets a following GetFolderFile call on a
            // subfolder find that subfolder's item.
            if (lstChildDriveItems!=null)
                //To update changes in Drive Structure
                lstDriveItems = lstChildDriveItems;

            return lstFolders;
        }

        /// <summary>
        /// To get the folder and file information
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public ObservableCollection<SharepointFolder> GetfileInfo(string folderPath)
        {
            // A failed login returns an empty collection before any cache is touched;
            // SharePointStorage reports this as an empty listing.
            if (!Login())
                return new ObservableCollection<SharepointFolder>();

            ObservableCollection<SharepointFolder> lstFolders = new ObservableCollection<SharepointFolder>();
          
            if (folderPath.Equals("root"))
            {
               lstFolders= GetRootFile(folderPath);
            }
            else
            {
                // Every drive is checked: a library path matches by drive name, and a folder path
                // matches the drive whose Id equals the folder's parent DriveId.
                foreach (Drive drive in listFolders)
                {
                    if (DocLibraryCollections.ContainsKey(folderPath) && DocLibraryCollections[folderPath].Name.Equals(drive.Name))
                    {
                        lstFolders = GetDocumentLibraryFile(folderPath, drive);
                    }
                    else if (FolderCollections.ContainsKey(folderPath) && FolderCollections[folderPath].ParentReference!=null)
                    {
                        if (drive.Id.Equals(FolderCollections[folderPath].ParentReference.DriveId))
                        {
                            lstFolders = GetFolderFile(folderPath, drive);
                        }
                    }
                }
            }
            
            
            // If the live listing gave nothing, the items cached for this path are reused.
            if (lstFolders.Count==0 && lstOfFileIDs.Count>0 && lstOfFileIDs.ContainsKey(folderPath))
            {
                foreach (DriveItem driveItem in lstOfFileIDs[folderPath])
                {
                    lstFolders.Add(new SharepointFolder(driveItem));
                }
            }

            // Slot 0 is a header that RequestFileList reads as the current directory: a blank
            // entry when nothing was found, otherwise a copy of the first item. For example,
            // [A,B,C] becomes [A,A,B,C].
            if (lstFolders.Count == 0)
                lstFolders.Add(new SharepointFolder());
            else
                lstFolders.Insert(0, lstFolders[0]);
         
            return lstFolders;
        }

        /// <summary>
        /// To get the parent folder Path for particular folder
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public string GetParentFolderName(string folderPath)
        {
            string strfolderPath = string.Empty;

            try
            {
                // The folder's parent item Id is matched against the Ids of the cached folders to
                // find the parent's path key.
                string strfileId = FolderCollections[folderPath].ParentReference.Id;
                foreach (KeyValuePair<string, SharepointFolder> item in FolderCollections)
                {
                    if (FolderCollections[item.Key].Id.Equals(strfileId))
                    {
                        strfolderPath = item.Key;
                        break;
                    }
                }
            }
            catch
            {
                // Any exception lands here, for example a path that is not in FolderCollections,
                // such as a library path; the caller then gets "root".
                strfolderPath = "root";
            }

            // No cached folder matched, so the parent is a library root; the library whose drive
            // Id equals the folder's DriveId is used instead. If that also fails, an empty string
            // is returned.
            if (string.IsNullOrEmpty(strfolderPath))
            {
                string strfileId = FolderCollections[folderPath].ParentReference.DriveId;
                foreach (KeyValuePair<string, SharepointFolder> item in DocLibraryCollections)
                {
                    if (DocLibraryCollections[item.Key].Id.Equals(strfileId))
                    {
                        strfolderPath = item.Key;
                        break;
                    }
                }
            }
            return strfolderPath;
        }

        /// <summary>
        /// To Download the file
        /// </summary>
        /// <param name="downloadLocalFilePath"></param>
        /// <param name="onlineFolderPath"></param>
        /// <param name="onlineFileName"></param>
        /// <returns></returns>
        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            // The online file name is passed as the first argument of Download, which matches it
            // against item names.
            return Download(onlineFileName, downloadLocalFilePath, onlineFolderPath);
        }

        /// <summary>
        /// Do login to get folder and file information
        /// </summary>
        /// <returns></returns>
        private bool Login()
        {
            // A NONE result, either at start or after a reset by SharePointStorage, replaces the
            // authenticator, so any earlier login state is dropped.
            if (authenticationResult == BaseAuth.AuthenticationResult.NONE)
                sharePointAuthenticate = new SharePointAuthentication();

            // Authenticate runs only when no site is selected and no earlier call succeeded;
            // otherwise the stored result is reused.
            if (sharePointAuthenticate.SelectedSite == null && !(BaseAuth.AuthenticationResult.SUCCESS == authenticationResult))
            {
                authenticationResult = sharePointAuthenticate.Authenticate();
            }

            switch (authenticationResult)
            {
                case BaseAuth.AuthenticationResult.SUCCESS:
                    return true;
                case BaseAuth.AuthenticationResult.FAILURE:
                    {
                        Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(Properties.Resources.AuthenticationFailed, null, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, null);
                        return false;
                    }
                case BaseAuth.AuthenticationResult.CANCEL:
                    return false;
                case BaseAuth.AuthenticationResult.WRONGSITEURL:
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(Properties.Resources.EnterSiteURL, "IxnoLix", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation,
                            Sharp.CustomDialog.GallaVanUtility.Utility.ActiveWindow, -1);
                        }));
                        return false;
                    }
                // NONE and TIMEOUT end up here and count as a failed login without a message.
                default:
                    return false;
            }
        }

        /// <summary>
        /// To Upload the file
        /// </summary>
        /// <param name="uploadLocalFilePath"></param>
        /// <param name="onlineFolderPath"></param>
        /// <param name="onlineFileName"></param>
        /// <param name="refLinkType"></param>
        /// <param name="referenceLink"></param>
        public void Uploadfile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            // The target follows the last listing. For an inner folder, the folder item is found
            // by name in dctDriveDetails and its drive by DriveId; otherwise, the library whose
            // name matches the path entry receives the file at its root.
            if (blnInnerFolder)
            {
                foreach (DriveItem driveItem in dctDriveDetails[onlineFolderPath])
                {
                    if (driveItem.Name.Equals(FolderCollections[onlineFolderPath].Name))
                    {
                        foreach (Drive drive in listFolders)
                        {
                            if (driveItem.ParentReference.DriveId.Equals(drive.Id))
                            {
                                sharepoint.UploadFile(drive, uploadLocalFilePath, refLinkType, ref referenceLink, driveItem);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Drive drive in listFolders)
                {
                    if (drive.Name.Equals(DocLibraryCollections[onlineFolderPath].Name))
                    {
                        sharepoint.UploadFile(drive, uploadLocalFilePath, refLinkType, ref referenceLink);
                        break;
                    }

                }
            }
        }

        /// <summary>
        /// To Download File
        /// </summary>
        /// <param name="fileId"></param>
        /// <param name="downloadLocalFilePath"></param>
        /// <returns></returns>
        private bool Download(string fileId, string downloadLocalFilePath, string folderpath)
        {
            bool blnStatus = false;
            // The local target directory is created before the download.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(downloadLocalFilePath)))
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(downloadLocalFilePath));

            try
            {
                // Only items cached by an earlier listing of folderpath can be downloaded; the
                // file is matched by name and its drive by DriveId.
                if (lstOfFileIDs.Count > 0 && lstOfFileIDs.ContainsKey(folderpath))
                {
                    foreach (DriveItem driveItem in lstOfFileIDs[folderpath])
                    {
                        if (driveItem.Name.Equals(fileId))
                        {
                            foreach (Drive drive in listFolders)
                            {
                                if (driveItem.ParentReference.DriveId.Equals(drive.Id))
                                {
                                    sharepoint.Downloadfile(drive, driveItem.Id, downloadLocalFilePath);
                                    blnStatus = true;
                                    // The first match is downloaded and reported as success; any
                                    // exception is swallowed, and the method returns false.
                                    return blnStatus;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }

            return blnStatus;
        }

        /// <summary>
        /// To Create new folder
        /// </summary>
        /// <param name="onlineFolderPath"></param>
        /// <param name="name"></param>
        public void CreateFolder(string onlineFolderPath, string name)
        {
            // The parent is chosen the same way as in Uploadfile; passing null as the item creates
            // the folder at the library root.
            if (blnInnerFolder)
            {
                foreach (DriveItem driveItem in dctDriveDetails[onlineFolderPath])
                {
                    if (driveItem.Name.Equals(FolderCollections[onlineFolderPath].Name))
                    {
                        foreach (Drive drive in listFolders)
                        {
                            if (driveItem.ParentReference.DriveId.Equals(drive.Id))
                            {
                                sharepoint.CreateFolder(name,drive,driveItem);
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (Drive drive in listFolders)
                {
                    if (drive.Name.Equals(DocLibraryCollections[onlineFolderPath].Name))
                    {
                        sharepoint.CreateFolder(name, drive,null);
                        break;
                    }

                }
            }

        }

        /// <summary>
        /// True after GetFolderFile and false after GetDocumentLibraryFile.
        /// </summary>
        private bool blnInnerFolder = false;
        /// <summary>
        /// The Graph client used for every listing, upload, download and folder call; it is a
        /// separate object from sharePointAuthenticate.
        /// </summary>
        private SharePointAuthentication sharepoint = new SharePointAuthentication();
        /// <summary>
        /// The most recent listing; GetFolderFile reads it to seed dctDriveDetails.
        /// </summary>
        IEnumerable<DriveItem> lstDriveItems = null;
        /// <summary>
        /// The document libraries of the current site, filled by GetRootFile.
        /// </summary>
        IEnumerable<Drive> listFolders = null;
        /// <summary>
        /// Path keys for document libraries and for folders; entries are added but never removed.
        /// </summary>
        Dictionary<string, SharepointFolder> DocLibraryCollections = new Dictionary<string, SharepointFolder>();
        Dictionary<string, SharepointFolder> FolderCollections = new Dictionary<string, SharepointFolder>();
    }
}
