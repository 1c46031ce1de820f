/*
 * Adapts a Google Drive client to the application's online-storage interface, forwarding
 * downloads, uploads, folder creation and listing to a GoogleDriveAccess instance created in the
 * constructor. Name validation, duplicate checks and path joining are done locally without
 * contacting the service. Listing works through the ResultFileInfo event: a caller subscribes
 * first, then calls RequestFileList, which converts the returned Drive entries into folder and
 * file records and raises the event once. Thumbnail paths point into a googleThumbnailCache folder
 * under the constructor's path, and that folder is created on demand.
 */
using Microsoft.Identity.Client;
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.DaldaDor;
using Sharp.DaldaDor.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using DataCabinetOnlineSDK;
using System.IO;
using Google.Apis.Drive.v3.Data;

namespace GallaVan.DaldaDor.GoogleStorage
{
    public class GoogleDriveStorage : IOnlineStorage, IDisposable
    {
        // GoogleDriveStorageのウィンドウハンドル登録用
        private Window window;
        // サムネイルの保存先
        private string thumbnailSaveFolderPath = string.Empty;
        // GoogleDriveAccessのインスタンスを保持
        private GoogleDriveAccess googleDriveAccess = null;
        // サムネイルの拡張子
        readonly string THUMBNAIL_FILE_EXTENSION = "png";
        public GoogleDriveStorage(string thumbnailSavePath)
        {
            googleDriveAccess = new GoogleDriveAccess();
            // The cache subfolder name is fixed, so every instance built with the same base path
            // shares one thumbnail folder. The folder is not created here but on first use in
            // GetThumbnail.
            thumbnailSaveFolderPath = Path.Combine(thumbnailSavePath, "googleThumbnailCache");
        }

        #region ResultFileInfoイベント
        // フォルダ情報を取得完了時に発生するイベントのハンドラ利用のための変数
        public event EventHandler<FileListEventArgs> ResultFileInfo;
        #endregion

        /// <summary>
        /// Folder names are accepted without any check. For other names, a null or empty name
        /// passes. A leading period gives Error_IllegalChara_Period, and any of the listed
        /// characters gives Error_IllegalChara. The period test runs first, so ".a:b" reports the
        /// period error.
        /// </summary>
        public ErrorCode CheckIllegalCharactor(string target, bool isFolderType = false)
        {
            if(isFolderType)
            {
                return ErrorCode.Error_None;
            }

            if(!string.IsNullOrEmpty(target))
            {
                // 禁止文字の定義
                var illegalCharacters = new[] { '\\', '/', ':', '\x002a', '?', '\"', '<', '>', '|' };
                // 1文字目がピリオド
                if (target.StartsWith("."))
                    return ErrorCode.Error_IllegalChara_Period;

                // ファイル名に禁止文字を含むか
                foreach (var chara in illegalCharacters)
                {
                    if (target.Contains(chara))
                        return ErrorCode.Error_IllegalChara;
                }
            }

            return ErrorCode.Error_None;
        }

        /// <summary>
        /// 同一のファイル名が存在するか
        /// </summary>
        /// <param name="objectName">アップロードするファイル名</param>
        /// <param name="objectNameList">アップロード先のファイル名一覧</param>
        /// <returns>同一ファイル名を含む名称は該当無しの場合、false 含む場合はtrue</returns>
        public bool CheckSameFile(string objectName, List<string> objectNameList)
        {
            // Both sides are lowercased before comparing, so "Report.PDF" matches "report.pdf" and
            // the result is true. A null list counts as no conflict.
            if (objectNameList != null)
            {
                var select = objectNameList.Where(x => x.ToLower() == objectName.ToLower()).ToList();
                if (select != null && select.Count() > 0)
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
            // Joins with a single slash and no trimming, so ("a", "b") gives "a/b" and ("a/", "b")
            // gives "a//b".
            return path1 + "/" + path2;
        }

        /// <summary>
        /// Nothing is released here, and the GoogleDriveAccess instance is left as is.
        /// </summary>
        public void Dispose()
        {
        }

        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            return googleDriveAccess.DownloadFile(downloadLocalFilePath, onlineFolderPath, onlineFileName);
        }

        public bool ExistsDirectory(string directoryPath)
        {
            // Always reports the directory as existing, without asking the service.
            return true;
        }

        public string GetDirectoryName(string path)
        {
            // Any exception from the parent lookup becomes an empty string, which RequestFileList
            // then stores as the parent path.
            try
            {
                    return googleDriveAccess.GetParentFolderName(path);

            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
       
        /// <summary>
        /// Maps the two name-validation codes from CheckIllegalCharactor to resource messages.
        /// Error_None and any other code give an empty string.
        /// </summary>
        public string GetErrorMessage(ErrorCode errorCode)
        {
            string result = string.Empty;
            switch (errorCode)
            {
                case ErrorCode.Error_IllegalChara:
                    result = Properties.Resources.DialogMessageCannotUseCharacters;
                    break;
                case ErrorCode.Error_IllegalChara_Period:
                    result = Properties.Resources.DialogMessageCannotUseStartPeriod;
                    break;
                case ErrorCode.Error_None:
                    break;
            }
            return result;
        }

        public string GetLastErrorMessage()
        {
            throw new NotImplementedException();
        }

        public bool IsEnableOpenFile(string filePath)
        {
            // Every path is reported as openable.
            return true;
        }

        public bool isLoginAuthError()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns true only when CreateFolder returns without throwing. Any exception is swallowed
        /// and yields false.
        /// </summary>
        public bool MakeFolder(string path, string name)
        {
            bool ret = false;
            try
            {
                googleDriveAccess.CreateFolder(path, name);
                ret = true;
            }
            catch (Exception)
            {
            }

            return ret;
        }



        /// <summary>
        /// When no handler is attached to ResultFileInfo, nothing is fetched and the result is
        /// null. Otherwise the child entries are delivered through the event, and the returned
        /// object describes only the requested folder itself.
        /// </summary>
        public OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement)
        {
            OnlineFolderInfoEx folderInfo = null;
            try
            {
                // イベントハンドラの登録済みの場合
                // グーグルドライブからフォルダ情報を取得するのにはメソッドにて呼び出す
                if (ResultFileInfo != null)
                {
                    // グーグルドライブからファイル情報を取得する
                    ObservableCollection<Google.Apis.Drive.v3.Data.File> googlefileInfo = googleDriveAccess.GetfileInfo(folderPath);
                    // Element 0 is taken as the requested folder and elements 1 onward as its
                    // children. The folder's own timestamps are set to the current time rather
                    // than read from the entry.
                    if (googlefileInfo != null
                        && googlefileInfo.Count >= 1)
                    {
                        // 先頭は対象フォルダの情報
                        Google.Apis.Drive.v3.Data.File currentFolder = googlefileInfo[0];
                        // 親フォルダパス
                        string parentFolderPath = GetDirectoryName(folderPath);
                        // フォルダのアトリビュート情報取得
                        OnlineAttribute folderAttribute = new OnlineAttribute(DateTime.Now, DateTime.Now, false, false, string.Empty);
                        // フォルダ情報クラスに格納
                        folderInfo = new OnlineFolderInfoEx(currentFolder.Name
                                                                                       , folderPath
                                                                                       , true
                                                                                       , folderPath
                                                                                       , folderPath
                                                                                       , parentFolderPath
                                                                                       , string.Empty
                                                                                       , folderAttribute);
                        if (folderInfo != null)
                        {
                            // 子フォルダとファイル格納用
                            var folderFileList = new List<OnlineFileBase>();
                            // フォルダ情報取得成功
                            // 一つめは対象フォルダの情報なのでスキップ
                            for (int i = 1; i < googlefileInfo.Count; i++)
                            {
                                // Each child is converted inside its own try, so an entry whose
                                // times fail to convert is dropped while the rest of the list
                                // still gets through.
                                try
                                {
                                    // フォルダ情報を取得
                                    currentFolder = googlefileInfo[i];
                                    // フォルダのアトリビュート情報取得
                                    folderAttribute = new OnlineAttribute(Convert.ToDateTime(currentFolder.CreatedTime) , Convert.ToDateTime(currentFolder.ModifiedTime) , false, false, string.Empty);
                                    // A non-empty FolderColorRgb is the test for a folder, and
                                    // every other entry becomes a file record.
                                    if (!String.IsNullOrEmpty(currentFolder.FolderColorRgb))
                                        folderFileList.Add(new OnlineFolderInfo(currentFolder.Name, folderPath, folderPath, folderPath, "", folderAttribute));
                                    else
                                    {
                                        // The identifier is the modified time formatted as
                                        // yyyyMMddhhmmssfff. The folder flag is true only for
                                        // names without an extension, so only those get a cache
                                        // path and names with an extension get null.
                                        string thumbnailFilePath = GetThumbnail(folderPath, currentFolder.Name, Convert.ToDateTime(currentFolder.ModifiedTime).ToString("yyyyMMddhhmmssfff"), !Path.HasExtension(currentFolder.Name));
                                        folderFileList.Add(new OnlineFileInfo(currentFolder.Name, folderPath, folderPath, folderPath, thumbnailFilePath, folderAttribute));
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // データ取得完了でイベント発生
                            // 例外未発生で成功扱い
                             FileListEventArgs eventArgs = new FileListEventArgs(folderFileList, FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);
                             // The whole list is delivered in one call flagged both FirstItem and
                             // Finished, with the folder path as sender.
                             ResultFileInfo(folderPath, eventArgs);
                        }
                    }
                    else if(googlefileInfo.Count==0)
                    {
                                // An empty result still raises the event with an empty list, so
                                // subscribers get a Finished notification even when there are no
                                // entries.
                                FileListEventArgs eventArgs = new FileListEventArgs(new List<OnlineFileBase>(), FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);
                                ResultFileInfo(folderPath, eventArgs);
                    }
                    if (folderInfo==null && googlefileInfo==null)
                    { 
                       throw new Exception();
                    }
                }
            }
            catch (Exception exp)
            {
                // The message box is shown through the application dispatcher so it runs on the UI
                // thread. It appears only when the exception text contains "Network Error
                // Exception", and all other failures are silent. Either way the method returns
                // null.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (exp.ToString().Contains("Network Error Exception"))
                    {
                        Utility.ShowMessageBox(Properties.Resources.NoNetworkConnection, Utility.applicationName, MessageBoxButton.OK, MessageBoxImage.Error, Utility.ActiveWindow);
                    }
                }));
                
                if (ResultFileInfo == null)
                {
                    folderInfo = null;
                }
                folderInfo = null;
            }
            return folderInfo;
        }




        /// <summary>
        /// Returns true if the folder already exists or was created, and false if creation threw.
        /// </summary>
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

        /// <summary>
        /// Builds a cache file path but does not fetch any image. For a folder entry named "report"
        /// with identifier S, when the cache folder can be created, the result is
        /// &lt;cache&gt;/S_report.png. In every other case the result is null.
        /// </summary>
        private string GetThumbnail(string onlineFolderPath, string onlineFileName, string identificationString, bool isFolder)
        {
            // サムネイル取得
            // ネットワークの上げ下げの時は対応しない

            // ローカルフォルダの存在チェック
            // なければ作る
            if (isFolder)
            {
                if (CreateLocalFolder(thumbnailSaveFolderPath))
                {
                    // 一時保存用のローカルファイル名
                    string tempLocalSavePath = Path.Combine(thumbnailSaveFolderPath, identificationString + "_" + Path.GetFileNameWithoutExtension(onlineFileName) + "." + THUMBNAIL_FILE_EXTENSION);
                    return tempLocalSavePath;
                }
            }
            return null;
        }

        // 初期設定を行う
        public void SetInitialState(DependencyObject window)
        {
            // ウィンドウハンドル登録
            this.window = Utility.ActiveWindow = window as Window;
        }

        /// <summary>
        /// Returns true whenever Uploadfile returns, and any exception from it reaches the caller.
        /// referenceLink is passed by reference so Uploadfile can fill it in.
        /// </summary>
        public bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            googleDriveAccess.Uploadfile(uploadLocalFilePath, onlineFolderPath,  onlineFileName, refLinkType, ref referenceLink);
            return true;
        }
    }
}
