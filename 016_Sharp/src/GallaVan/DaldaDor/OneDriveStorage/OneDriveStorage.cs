using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using GallaVan.DaldaDor.OnlineStorageAuthentication;
using Microsoft.Graph;
using Sharp.DaldaDor;
using Sharp.DaldaDor.Data;

namespace GallaVan.DaldaDor.OneDriveStorage
{
    /// <summary>
    /// The signed-in user's OneDrive by path ("root/a/b"), through the Graph calls of
    /// CloudConnectHelper. Names follow the SharePoint rules.
    /// </summary>
    public class OneDriveStorage : IOnlineStorage
    {
        public event EventHandler<FileListEventArgs> ResultFileInfo;

        private readonly CloudConnectHelper helper = CloudConnectHelper.GetInstance();
        private readonly SharePointStorage.SharePointStorage nameRules;
        private Window window;
        private bool signedIn = false;

        public OneDriveStorage(string thumbnailSavePath)
        {
            nameRules = new SharePointStorage.SharePointStorage(thumbnailSavePath);
        }

        public void SetInitialState(DependencyObject window)
        {
            this.window = window as Window;
        }

        private void SignIn()
        {
            if (!signedIn)
                signedIn = helper.Authenticate();
            if (!signedIn)
                throw new InvalidOperationException("Sign-in failed");
        }

        /// <summary>
        /// The item at the path, found by name from the drive's root; null for the root itself.
        /// </summary>
        private DriveItem FindItem(string path)
        {
            DriveItem item = null;
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Skip(1))
            {
                item = helper.GetFoldersAndFilesOneDrive(item).FirstOrDefault(x => x.Name == part);
                if (item == null)
                    throw new DirectoryNotFoundException(path);
            }
            return item;
        }

        public OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement)
        {
            try
            {
                SignIn();
                DriveItem folder = FindItem(folderPath);
                var list = new List<OnlineFileBase>();
                foreach (DriveItem item in helper.GetFoldersAndFilesOneDrive(folder))
                {
                    var attribute = new OnlineAttribute((item.CreatedDateTime ?? DateTimeOffset.MinValue).UtcDateTime, (item.LastModifiedDateTime ?? DateTimeOffset.MinValue).UtcDateTime, false, false, Path.GetExtension(item.Name));
                    if (item.Folder != null)
                        list.Add(new OnlineFolderInfo(item.Name, folderPath, folderPath, folderPath, string.Empty, attribute));
                    else
                        list.Add(new OnlineFileInfo(item.Name, folderPath, folderPath, folderPath, string.Empty, attribute));
                }
                if (ResultFileInfo != null)
                    ResultFileInfo(folderPath, new FileListEventArgs(list, FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished));
                string name = folder != null ? folder.Name : folderPath;
                return new OnlineFolderInfoEx(name, folderPath, true, folderPath, folderPath, GetDirectoryName(folderPath), string.Empty, new OnlineAttribute(DateTime.Now, DateTime.Now, false, false));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool MakeFolder(string path, string name)
        {
            try
            {
                SignIn();
                helper.CreateFolderOneDrive(name, FindItem(path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            try
            {
                SignIn();
                return helper.UploadFileOneDrive(uploadLocalFilePath, refLinkType, ref referenceLink, FindItem(onlineFolderPath));
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            try
            {
                SignIn();
                DriveItem folder = FindItem(onlineFolderPath);
                DriveItem file = helper.GetFoldersAndFilesOneDrive(folder).First(x => x.Name == onlineFileName);
                return folder == null
                    ? helper.DownloadFileOneDrive(file, downloadLocalFilePath)
                    : helper.DownloadFileOneDrive(folder, downloadLocalFilePath, file);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetLastErrorMessage() { return string.Empty; }

        public string CombinePath(string path1, string path2) { return nameRules.CombinePath(path1, path2); }

        public string GetDirectoryName(string path)
        {
            int index = path.TrimEnd('/').LastIndexOf('/');
            return index < 0 ? string.Empty : path.Substring(0, index);
        }

        public ErrorCode CheckIllegalCharactor(string target, bool isFolderType = false) { return nameRules.CheckIllegalCharactor(target, isFolderType); }

        public string GetErrorMessage(ErrorCode errorCode) { return nameRules.GetErrorMessage(errorCode); }

        public bool ExistsDirectory(string directoryPath) { return true; }

        public bool CheckSameFile(string objectName, List<string> objectNameList) { return nameRules.CheckSameFile(objectName, objectNameList); }

        public bool isLoginAuthError() { return !signedIn; }

        public bool IsEnableOpenFile(string filePath) { return true; }

        public void Dispose() { }
    }
}
