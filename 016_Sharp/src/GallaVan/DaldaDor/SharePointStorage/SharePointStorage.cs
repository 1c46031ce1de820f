/*
 * Implements IOnlineStorage for SharePoint by handing work to SharePointAccess and converting its
 * results into the application's file-info types. RequestFileList gets a listing and turns slot 0
 * into the current-directory info and the rest into folder or file entries. It sends them through
 * ResultFileInfo as a single batch flagged FirstItem and Finished. The other methods validate
 * names, join paths with "/" to match SharePointAccess keys, and pass parent lookups, uploads,
 * downloads and folder creation straight through. On access errors, it shows a message and resets
 * the login state so the next request authenticates again.
 */
using GallaVan.DaldaDor.OnlineStorageAuthentication;
using GallaVan.DaldaDor.SharePointStorage;
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.DaldaDor;
using Sharp.DaldaDor.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace GallaVan.DaldaDor.SharePointStorage
{
    public class SharePointStorage : IOnlineStorage
    {
        public event EventHandler<FileListEventArgs> ResultFileInfo;
        private Window window = null;
        private string thumbnailSaveFolderPath = string.Empty;
        private string THUMBNAIL_FILE_EXTENSION = "png";

        private SharePointAccess sharePointAccess = null;

        public SharePointStorage(string thumbnailSavePath)
        {
            sharePointAccess = new SharePointAccess();
            // Thumbnail paths built by GetThumbnail point into this subfolder of the given path.
            thumbnailSaveFolderPath = Path.Combine(thumbnailSavePath, "googleThumbnailCache");
        }

        public ErrorCode CheckIllegalCharactor(string target, bool isfolderType = false)
        {
            if (!string.IsNullOrEmpty(target))
            {
                char[] illegalChars = new char[9] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
                // Folder names may not end with "." and file names may not start with "."; for
                // example, the folder "report." gives Error_IllegalChara and the file ".cfg" gives
                // Error_IllegalChara_Period. A null or empty name passes.
                if (isfolderType)
                {
                    if (target.EndsWith("."))
                        return ErrorCode.Error_IllegalChara;
                }
                else
                {
                    if (target.StartsWith("."))
                        return ErrorCode.Error_IllegalChara_Period;
                }
                foreach (char legalChar in illegalChars)
                {
                    if (target.Contains(legalChar))
                    {
                        return ErrorCode.Error_IllegalChara;
                    }
                }
            }
            return ErrorCode.Error_None;
        }

        public bool CheckSameFile(string objectName, List<string> objectNameList)
        {
            if (objectNameList != null)
            {
                // Both sides are lowercased, so "Report.docx" matches "report.DOCX"; a null list
                // always gives false.
                List<string> lstSameData = objectNameList.Where(x => x.ToLower() == objectName.ToLower()).ToList();

                if (lstSameData != null && lstSameData.Count() > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public string CombinePath(string path1, string path2)
        {
            // Uses the same "/" join as the path keys in SharePointAccess, so the combined path
            // can be looked up there.
            return path1 + "/" + path2;
        }

        public void Dispose()
        {
           
        }

        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
           return sharePointAccess.DownloadFile(downloadLocalFilePath, onlineFolderPath, onlineFileName);
        }

        public bool ExistsDirectory(string directoryPath)
        {
            // Always reports that the directory exists; no check is made.
            return true;
        }

        public string GetDirectoryName(string path)
        {
            try
            {
              // The result is a parent path key, "root", or an empty string; exceptions also map
              // to an empty string.
              return sharePointAccess.GetParentFolderName(path);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetErrorMessage(ErrorCode errorCode)
        {
            string error = string.Empty;

            switch (errorCode)
            {
                case ErrorCode.Error_IllegalChara:
                    error = Properties.Resources.DialogMessageCannotUseCharacters;
                    break;
                case ErrorCode.Error_IllegalChara_Period:
                    error = Properties.Resources.DialogMessageCannotUseStartPeriod;
                    break;
                case ErrorCode.Error_None:
                    break;
                default:
                    break;
            }

            return error;
        }

        public string GetLastErrorMessage()
        {
            throw new NotImplementedException();
        }

        public bool IsEnableOpenFile(string filePath)
        {
            return true;
        }

        public bool isLoginAuthError()
        {
            throw new NotImplementedException();
        }

        public bool MakeFolder(string path, string name)
        {
            bool issuccess = false;
            try
            {
                 // Success means only that CreateFolder did not throw, even if no matching drive
                 // or folder was found.
                 sharePointAccess.CreateFolder(path, name);
                issuccess = true;
            }
            catch (Exception)
            {}

            return issuccess;
        }

        public OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement)
        {
            OnlineFolderInfoEx currentDir = null;
            try
            {
                // Nothing is fetched when no handler is attached, so the method then returns null.
                if (ResultFileInfo != null )
                {
                    ObservableCollection<SharepointFolder> lstFilesInfo = sharePointAccess.GetfileInfo(folderPath);

                    if (lstFilesInfo != null && lstFilesInfo.Count>=1)
                    {
                        {
                            SharepointFolder currentDirectory = lstFilesInfo[0];

                            string dirName = GetDirectoryName(folderPath);

                            // DriveType is non-empty only for entries built from a Drive, so the
                            // current directory counts as a folder only when slot 0 is a library.
                            bool isFolder = string.IsNullOrEmpty(currentDirectory.DriveType)?false:true;
                            bool isFile = string.IsNullOrEmpty(currentDirectory.DriveType) ? true : false;
                           
                            OnlineAttribute attribute =new OnlineAttribute(DateTime.Now, DateTime.Now, isFolder, false);

                            currentDir =new OnlineFolderInfoEx(currentDirectory.Name, folderPath, isFile, folderPath,folderPath, dirName, string.Empty, attribute);

                            if (currentDir != null)
                            {
                                List<OnlineFileBase> fileBases = new List<OnlineFileBase>();

                                // Starting at 1 skips the header slot that GetfileInfo put in
                                // position 0.
                                for (int i = 1; i < lstFilesInfo.Count; i++)
                                {
                                    try
                                    {
                                        currentDirectory = lstFilesInfo[i];
                                        // The timestamp string makes the thumbnail name unique per
                                        // call; names without an extension are treated as folders.
                                        string strThumbnailFilePath = GetThumbnail(folderPath, currentDirectory.Name, DateTime.Now.ToString("yyyyMMddhhmmssfff"), !Path.HasExtension(currentDirectory.Name));

                                        // A missing date turns into an empty string that
                                        // DateTimeOffset.Parse rejects, and the per-item catch
                                        // then skips that entry.
                                        attribute = new OnlineAttribute(DateTimeOffset.Parse(currentDirectory.CreatedDateTime.ToString()).UtcDateTime, DateTimeOffset.Parse(currentDirectory.LastModifiedDateTime.ToString()).UtcDateTime, false, false);

                                        // Items without a File facet are reported as folders.
                                        if (currentDirectory.File == null)
                                            fileBases.Add(new OnlineFolderInfo(currentDirectory.Name, folderPath, folderPath, folderPath, strThumbnailFilePath, attribute));

                                        else
                                            fileBases.Add(new OnlineFileInfo(currentDirectory.Name, folderPath, folderPath, folderPath, strThumbnailFilePath, attribute));

                                    }
                                    catch (Exception)
                                    { }
                                }

                                FileListEventArgs fileListEventArgs = new FileListEventArgs(fileBases, FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);

                                ResultFileInfo(folderPath, fileListEventArgs);
                            }
                        }
                    }
                    else if(lstFilesInfo.Count==0)
                    {
                        FileListEventArgs fileListEventArgs = new FileListEventArgs(new List<OnlineFileBase>(), FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);

                        ResultFileInfo(folderPath, fileListEventArgs);
                    }

                    if (currentDir==null && lstFilesInfo==null)
                    {
                        throw new Exception();
                    }
                }
            }
            catch (Exception ex)
            {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The error is classified by text in the exception; access and generic
                        // errors reset authenticationResult so the next request logs in again.
                        if (ex.ToString().Contains("Access denied"))
                        {
                            Utility.ShowMessageBox(Properties.Resources.DialogMessageFailedAccessFolder, "IxnoLix", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation, Utility.ActiveWindow);
                            sharePointAccess.authenticationResult = BaseAuthentication.AuthenticationResult.NONE;
                        }
                        else if (ex.ToString().Contains("GenericError"))
                        {
                            Utility.ShowMessageBox(Properties.Resources.DialogMessageFailedAccessFolder, Utility.applicationName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, Utility.ActiveWindow);
                            sharePointAccess.authenticationResult = BaseAuthentication.AuthenticationResult.NONE;
                        }
                        else if(ex.ToString().Contains("Network Error Exception"))
                        {
                            Utility.ShowMessageBox(Properties.Resources.NoNetworkConnection, Utility.applicationName, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, Utility.ActiveWindow);
                        }
                    }));
                
                if (ResultFileInfo == null)
                {
                    currentDir = null;
                }
                currentDir = null;
            }

            return currentDir;
        }

        private string GetThumbnail(string onlineFolderPath, string onlineFileName, string identificationString, bool isFolder)
        {
            if (isFolder)
            {
                bool isCreated = CreateLocalFolder(thumbnailSaveFolderPath);
                if (isCreated)
                {
                    // The path is only built here, not written; for example, the folder "Reports"
                    // with identifier X gives X_Reports.png inside the thumbnail folder.
                    string thumbnailFilePath = Path.Combine(thumbnailSaveFolderPath, identificationString + "_" + Path.GetFileNameWithoutExtension(onlineFileName) + "." + THUMBNAIL_FILE_EXTENSION);
                    return thumbnailFilePath;
                }
            }
            return null;
        }

        private bool CreateLocalFolder(string path)
        {
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public void SetInitialState(DependencyObject window)
        {
            this.window = window as Window;
        }

        public bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            // The call's outcome is not checked, so the method reports success whenever Uploadfile
            // returns without throwing.
            sharePointAccess.Uploadfile(uploadLocalFilePath, onlineFolderPath, onlineFileName, refLinkType, ref referenceLink);

            return true;
        }
    }
}
