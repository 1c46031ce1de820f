/*
 * Wraps an online storage SDK session behind IOnlineStorage: it lists folders, creates folders,
 * uploads and downloads files, and caches list thumbnails as PNG files in a local folder. Each
 * public operation runs a retry loop of up to RETRY_MAX attempts around a private ...DcoAccess
 * helper, which first calls login() and only then the matching DcoAccess call. login() builds a
 * fresh DcoAccess from either stored credentials or the prompt delegate, and records the outcome
 * in isLoginFlag, loginResult and the error fields. A FailureDCLoginError from any call clears the
 * flag through SetInitialState, so the next attempt logs in again. Failures end up in
 * lastErrorMessage and lastErrorCode, and the thumbnail cache is trimmed after each successful
 * listing and on finalization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Xml;
using DataCabinetOnlineSDK;
using Microsoft.VisualBasic;
using Sharp.DaldaDor.Data;
using static DataCabinetOnlineSDK.DcoAccess;
using static DataCabinetOnlineSDK.DcoResponse;
using Sharp.CustomDialog.GallaVanUtility;

using Property = GallaVan.Properties.Resources;

//
// コメント規約：doxygen xml形式
//

///
/// @file       DcoStorage.cs
/// @brief      データキャビネットオンラインストレージシステム利用処理.
/// 
/// 
///
/// @date       2017/02/15      新規作成
///
///
/// @version    1.0.0
///
namespace Sharp.DaldaDor
{
    /// <summary>
    /// Holds one session at a time: the access object is replaced on every fresh login, and
    /// disposing the instance logs out and releases the current access object.
    /// </summary>
    public class DcoStorage: IOnlineStorage, IDisposable
    {
        private const string LOG_TAG = nameof(DcoStorage);

        /// <summary>
        /// Called by login() when no credentials are stored; returning null counts as a cancel and
        /// makes login() return code -3 with LoginResult.Cancel.
        /// </summary>
        public delegate DcoLoginInfo OnDcoLoginUIDisplay();

        /// <summary>
        /// Invoked after every login attempt, successful or not, with the SDK result cast to int
        /// and the credentials that were used for that attempt.
        /// </summary>
        public delegate void OnDcoResponce(int resultCode, DcoLoginInfo loginInfo = null);

        /// <summary>
        /// Current SDK client; null until the first login, then replaced by a new instance on every
        /// fresh login and disposed in Dispose(true).
        /// </summary>
        private DcoAccess access = null;
        private DcoTenant tenant = null;
        /// <summary>
        /// Credentials for the next login. Null means login() must ask onDcoLoginUIDisplay; it is
        /// cleared by logout, after a failed login in dialog mode, and by SetInitialState when the
        /// user asked to confirm the password each time.
        /// </summary>
        private DcoLoginInfo loginInfo;
        /// <summary>
        /// Vendor key and device id passed into every DcoUser; initalize fills in the built-in
        /// defaults when the caller leaves either empty.
        /// </summary>
        private string VenderKey = string.Empty;
        private string DeviceId = string.Empty;

        private ProxyEx proxy = null;
        /// <summary>
        /// Stays true only when the caller supplied both a vendor key and a device id; login() uses
        /// it to choose between the TOF20 and Debug access points.
        /// </summary>
        private bool isSpecifiedDcoKey = true;
        private string sessionID = string.Empty;
        /// <summary>
        /// The only login state that isLogin() reads. It becomes true after a successful Login and
        /// is cleared by SetInitialState and logout, which forces the next operation through a full
        /// login again.
        /// </summary>
        private bool isLoginFlag = false;
        private string lastErrorMessage = string.Empty;
        /// <summary>
        /// Starts at -1 and then holds the code last passed to setLastErrorMessage;
        /// isLoginAuthError compares it with FailureAuthenticationError.
        /// </summary>
        private ResCode lastErrorCode = (ResCode)(-1);
        /// <summary>
        /// Local cache folder: a dcoThumbnailCache subfolder of the path given to the constructor.
        /// </summary>
        private string thumbnailSaveFolderPath = string.Empty;

        private readonly string THUMBNAIL_FILE_EXTENSION = "png";
        private readonly string VENDOR_KEY = "YOUR_VENDOR_KEY";
        private readonly string DEVICE_ID = "1234";
        /// <summary>
        /// Upper bound on the number of cached PNG thumbnails that deleteOldThumbnailCacheFile
        /// keeps.
        /// </summary>
        private readonly int THUMBNAIL_CACHE_FILES = 500;

        /// <summary>
        /// Receives the listing built by RequestFileList; while it has no handler, RequestFileList
        /// fetches nothing and returns null.
        /// </summary>
        public event EventHandler<FileListEventArgs> ResultFileInfo;

        private OnDcoLoginUIDisplay onDcoLoginUIDisplay;
        private OnDcoResponce onDcoLoginResponce;

        // retry count is changed from 2 to 3 times
        private static int RETRY_MAX = 3;

        private bool disposed = false;
        /// <summary>
        /// Outcome of the latest login attempt, starting as Failure; RequestFileList reads it to
        /// decide whether to show an error and whether a repeat makes sense.
        /// </summary>
        DcoLoginInfo.LoginResult loginResult = DcoLoginInfo.LoginResult.Failure;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DcoStorage(DcoLoginInfo loginInfo, string thumbnailSavePath, OnDcoResponce onDcoResponce = null, string venderKey = "", string deviceId = "")
        {
            /// 引数チェック
            if (loginInfo == null || thumbnailSavePath == string.Empty)
            {
                throw new ArgumentException();
            }

            // An empty thumbnail path is rejected above. The credentials are copied with
            // confirmPasswordEachTime forced to false, so SetInitialState never drops them and
            // every relogin in this mode reuses them.
            this.initalize(new DcoLoginInfo(loginInfo.tenantID, loginInfo.userID, loginInfo.passwd, false), thumbnailSavePath, null, onDcoResponce, venderKey, deviceId);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DcoStorage(OnDcoLoginUIDisplay onDcoLoginUIDisplay, string thumbnailSavePath, OnDcoResponce onDcoResponce = null, string venderKey = "", string deviceId = "")
        {
            /// 引数チェック
            if (onDcoLoginUIDisplay == null || thumbnailSavePath == string.Empty)
            {
                throw new ArgumentException();
            }

            // No credentials are stored here, so the first operation calls onDcoLoginUIDisplay
            // through login() to obtain them.
            this.initalize(null, thumbnailSavePath, onDcoLoginUIDisplay, onDcoResponce, venderKey, deviceId);
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~DcoStorage()
        {
            // Passing false skips logout and the disposal of the access object, which belong to
            // the explicit Dispose path; only the cache trim still runs here.
            Dispose(false);

            deleteOldThumbnailCacheFile();
        }

        /// <summary>
        /// オブジェクトの破棄
        /// </summary>
        public void Dispose()
        {
            // Logs out and disposes the SDK client; later calls do nothing more, because the
            // disposed flag is already set.
            Dispose(true);
        }

        /// <summary>
        /// オブジェクトの破棄(非公開)
        /// </summary>
        /// <param name="flag">trueで dispose する</param>
        protected virtual void Dispose(bool flag)
        {
            if (!this.disposed)
            {
                // Only an explicit Dispose reaches the managed cleanup. logout runs before access
                // is disposed because it still needs the client to send Logout.
                if (flag == true)
                {
                    // Managedオブジェクトの破棄
                    logout();

                    if (access != null)
                    {
                        access.Dispose();
                        access = null;
                    }
                }
            }
            // Set on both paths, so the cleanup runs at most once per instance.
            disposed = true;
        }

        /// <summary>
        /// ログイン初期化
        /// </summary>
        /// <param name="window">親ウィンドウ</param>
        public void SetInitialState(DependencyObject window = null)
        {
            // Clearing the flag makes the next login() build a new DcoAccess and sign in again;
            // the retry loops call this method after FailureDCLoginError.
            isLoginFlag = false;

            if (loginInfo != null)
            {
                // If the user wanted the password confirmed each time, the credentials are dropped
                // so that login() asks the prompt delegate again. Credentials from the first
                // constructor keep this flag false and survive.
                if (loginInfo.confirmPasswordEachTime)
                {
                    // ダイアログモード
                    loginInfo = null;
                }
            }
        }
      
        /// <summary>
        /// フォルダパスからファイル一覧の取得
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        /// <returns>ファイル一覧</returns>
        private IList<DcoAccess.Folder> GetFileList(string folderPath)
        {
            // Starts at -1, so a loop that never runs still records a non-success code.
            var result = (ResCode)(-1);

            // Same retry pattern as the other operations: FailureDCLoginError resets the login
            // state and tries again, Success returns at once, and any other code stops the loop
            // and is recorded.
            for (int retryCount = 0; retryCount < RETRY_MAX; retryCount++)
            {
                result = this.GetFileListDcoAccess(folderPath);
                if (result == ResCode.FailureDCLoginError)
                {
                    this.SetInitialState(null);
                }
                else if (result == ResCode.Success)
                {
                    /// リストのサムネイル保存フォルダ内のリストサイズが最大枚数をオーバーしていたら、古いサムネイルから削除
                    deleteOldThumbnailCacheFile();
                    // The cache is trimmed before this listing's thumbnails are fetched, so the
                    // folder can hold more than THUMBNAIL_CACHE_FILES files until the next trim.
                    return access.FolderList.ToList();
                }
                else
                {
                    break;
                }
            }

            // Reached after a non-login failure or after every attempt hit a login error; the
            // caller gets null and can read the reason through GetLastErrorMessage.
            setLastErrorMessage(result);
            return null;
        }

        /// <summary>
        /// ファイルリストの取得
        /// リトライ回数分、繰返しファイルリストの取得を実行する。
        /// </summary>
        /// <param name="folderPath"> フォルダパス</param>
        /// <param name="displayError"> エラー時の表示</param>
        /// <param name="restrictMovement">操作制限</param>
        /// <returns>ファイル一覧</returns>
        public OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement)
        {
            // Stays null on every failure path, so a non-null return always means a complete
            // listing was sent through ResultFileInfo.
            OnlineFolderInfoEx returnOnlineFolderInfo = null;
            // Runs once unless the catch block reaches continue; every other path leaves through
            // the break at the bottom.
            for (; ; )
            {
                try
                {
                    // Without a subscriber nothing is fetched; the try block ends normally and the
                    // method returns null without showing an error.
                    if (ResultFileInfo != null)
                    {

                        // The first entry describes the requested folder itself and the rest are
                        // its children; a null or empty list means the fetch failed and the
                        // recorded error explains why.
                        IList<DcoAccess.Folder> folderInfoList = GetFileList(folderPath);


                        // ファイル情報の取得チェック
                        if (folderInfoList == null || folderInfoList.Count < 1)
                        {
                            // カレントフォルダの情報取得失敗
                        }
                        else
                        {
                            // カレントフォールダパス情報
                            DcoAccess.Folder currentFolder = folderInfoList[0];
                            //カレントフォルダの親パスを取得
                            string abstractPath = folderPath;
                            abstractPath = Utility.TrimEndFilePath(abstractPath);
                            // Parent of the current folder, with forward slashes; a folder path
                            // such as docs/sub gives docs.
                            string parentDirectoryPath = GetDirectoryName(abstractPath);
                            // ファイルの属性情報を作成する
                            var attribute = MakeDcoAttribute(currentFolder.registDateTime, currentFolder.updateDateTime,
                                                             currentFolder.readOnly, GetExtention(currentFolder.name));
                            // カレントフォルダ情報
                            returnOnlineFolderInfo = new OnlineFolderInfoEx(currentFolder.name, folderPath, !currentFolder.readOnly,
                                                                                folderPath, folderPath, parentDirectoryPath, string.Empty, attribute);
                            // フォルダ一覧の取得チェック
                            if (returnOnlineFolderInfo != null)
                            {
                                List<OnlineFileBase> onlinefileBase = new List<OnlineFileBase>();
                                // Starts at 1 to skip the entry for the current folder itself.
                                for (int i = 1; i < folderInfoList.Count; i++)
                                {
                                    // A failure on one entry, for example while fetching its
                                    // thumbnail, drops only that entry; the rest of the listing is
                                    // still sent.
                                    try
                                    {
                                        currentFolder = folderInfoList[i];

                                        // サムネイルの更新時間をキャッシュキーに使用するように変更
                                        var thumnail = GetThumbnail(folderPath, currentFolder.name, currentFolder.updateDateTime.ToString("yyyyMMddhhmmssfff"),
                                                                    currentFolder.isFolder);
                                        // ファイルの属性情報を作成する
                                        var fileattribute = MakeDcoAttribute(currentFolder.registDateTime, currentFolder.updateDateTime,
                                                                             currentFolder.readOnly, GetExtention(currentFolder.name));
                                        // Folders and files go into the list as different types;
                                        // folders always get a null thumbnail, because
                                        // GetThumbnail returns null for them.
                                        if (currentFolder.isFolder)
                                        {
                                            // フォルダ情報
                                            onlinefileBase.Add(new OnlineFolderInfo(currentFolder.name, folderPath, folderPath,
                                                                                    folderPath, thumnail, fileattribute));
                                        }
                                        else
                                        {
                                            // ファイル情報
                                            onlinefileBase.Add(new OnlineFileInfo(currentFolder.name, folderPath, folderPath,
                                                                                  folderPath, thumnail, fileattribute));
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // The whole listing goes out in one event, marked as both the
                                // first item and finished, with the folder path as the sender.
                                FileListEventArgs e = new FileListEventArgs(onlinefileBase, FileListEventArgs.Status.FirstItem | FileListEventArgs.Status.Finished);
                                ResultFileInfo(folderPath, e);
                            }
                        }

                        if (returnOnlineFolderInfo == null)
                        {
                            // Sends a failed listing down the same catch path as any exception, so
                            // error display and repetition are handled in one place; exceptions
                            // thrown by the event handler land there too.
                            throw new Exception();
                        }
                    }
                }
                catch (Exception)
                {
                    // If no handler is attached any more, give up without showing an error.
                    if (ResultFileInfo == null)
                    {
                        returnOnlineFolderInfo = null;
                        break;
                    }

                    // A cancelled login prompt skips the error display. Otherwise displayError is
                    // asked; when it returns true and the last login failed, the whole request is
                    // repeated. In dialog mode this prompts for credentials again, because login()
                    // cleared them.
                    if (GetLoginResult() != DcoLoginInfo.LoginResult.Cancel)
                    {
                        if (displayError != null)
                        {
                            if (displayError())
                            {
                                if (GetLoginResult() == DcoLoginInfo.LoginResult.Failure)
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    // Every other failure returns null; the reason stays available through
                    // GetLastErrorMessage.
                    returnOnlineFolderInfo = null;
                }
                break;
            }
            return returnOnlineFolderInfo;
        }

        /// <summary>
        /// ファイルリストの取得(ディレクトリACCESS用)
        /// </summary>
        /// <param name="folderPath">ディレクトリパス</param>
        /// <returns>処理結果</returns>
        private ResCode GetFileListDcoAccess(string folderPath)
        {
            // Logs in only when no session is active. Only a zero result goes on to the folder
            // query; any other code returns to the retry loop unchanged.
            ResCode result = login();
            if (result == 0)
            {
                // On success the SDK fills access.FolderList, which GetFileList copies out.
                ResCode res = access.GetFolderInfo(folderPath);
                return res;
            }
            return result;
        }

        /// <summary>
        /// フォルダ作成処理
        /// </summary>
        /// <param name="path">上位のフォルダパス</param>
        /// <param name="name">作成する名前</param>
        /// <returns>処理結果</returns>
        public bool MakeFolder(string path, string name)
        {
            // Returns true only on success; every failure leaves its reason in the last error
            // fields.
            var result = (ResCode)(-1);

            for (int retryCount = 0; retryCount < RETRY_MAX; retryCount++)
            {
                // The name is not validated here; CheckIllegalCharactor and CheckSameFile are the
                // separate public checks for that.
                result = this.MakeFolderDcoAccess(path, name);
                if (result == ResCode.FailureDCLoginError)
                {
                    this.SetInitialState(null);
                }
                else if (result == ResCode.Success)
                {
                    return true;
                }
                else
                {
                    break;
                }
            }

            this.setLastErrorMessage(result);
            return false;
        }

        /// <summary>
        /// フォルダ作成処理
        /// </summary>
        /// <param name="path">上位のフォルダパス</param>
        /// <param name="name">作成する名前</param>
        /// <returns>処理結果</returns>
        private ResCode MakeFolderDcoAccess(string path, string name)
        {
            // Folder creation needs a session; a login failure or a cancelled prompt is returned
            // as the result without any SDK call.
            ResCode result = login();
            if (result == 0)
            {
                ResCode res = access.MakeFolder(path, name);

                return res;
            }
            return result;
        }

        /// <summary>
        /// ファイルアップロード処理
        /// </summary>
        /// <param name="uploadLocalFilePath">アップロードするファイルのローカルパス</param>
        /// <param name="onlineFolderPath">アップロード先のフォルダパス</param>
        /// <param name="onlineFileName">クラウド上でのファイル名</param>
        /// <param name="referenceLink"> リファレンスリンク取得変数</param>
        /// <param name="refLinkType">リファレンスリンク取得時に取得する権限</param>
        /// <returns>処理結果</returns>
        public bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            // A missing local file is rejected with an exception before any login or network call.
            if (!File.Exists(uploadLocalFilePath))
            {
                throw new ArgumentException();
            }

            ResCode result = (ResCode)(-1);

            // A login error triggers a relogin and another upload; any other failure ends the loop
            // after a single try.
            for (int retryCount = 0; retryCount < RETRY_MAX; retryCount++)
            {
                result = this.UploadFileDcoAccess(uploadLocalFilePath, onlineFolderPath, onlineFileName);
                if (result == ResCode.FailureDCLoginError)
                {
                    this.SetInitialState(null);
                }
                else if (result == ResCode.Success)
                {
                    return true;
                }
                else
                {
                    break;
                }
            }

            this.setLastErrorMessage(result);
            return false;
        }

        /// <summary>
        /// ファイルアップロード処理(ディレクトリACCESS用)
        /// </summary>
        /// <param name="uploadLocalFilePath">アップロードするファイルのローカルパス</param>
        /// <param name="onlineFolderPath">アップロード先のフォルダパス</param>
        /// <param name="onlineFileName">クラウド上でのファイル名</param>
        /// <returns>処理結果</returns>
        private ResCode UploadFileDcoAccess(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            ResCode result = login();
            if (result == 0)
            {
                string abstractPath = onlineFolderPath;
                // The local file is uploaded into onlineFolderPath under onlineFileName; only a
                // zero login result reaches this call.
                ResCode res = access.Upload(abstractPath, uploadLocalFilePath, onlineFileName, "True");
                return res;
            }
            return result;
        }

        /// <summary>
        /// ファイルダウンロード処理
        /// </summary>
        /// <param name="downloadLocalFilePath">ダウンロード先のローカルパス</param>
        /// <param name="onlineFolderPath">ダウンロードするファイルのフォルダパス</param>
        /// <param name="onlineFileName">ダウンロードするファイル名</param>
        /// <returns>処理結果</returns>
        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            // ダウンロード先のディレクトリ作成
            if (makeLocalFolder(Path.GetDirectoryName(downloadLocalFilePath)))
            {
                // The service path is the folder and the file name joined by a slash; for example
                // /docs and a.pdf give /docs/a.pdf. A trailing slash on the folder is not removed
                // here, unlike in CombinePath.
                string dcoPath = onlineFolderPath + "/" + onlineFileName;
                ResCode result = (ResCode)(-1);

                for (int retryCount = 0; retryCount < RETRY_MAX; retryCount++)
                {
                    // The local parent folder already exists at this point, so every attempt
                    // writes to the same local path.
                    result = this.DownloadFileDcoAccess(dcoPath, downloadLocalFilePath);
                    if (result == ResCode.FailureDCLoginError)
                    {
                        this.SetInitialState(null);
                    }
                    else if (result == ResCode.Success)
                    {
                        return true;
                    }
                    else
                    {
                        break;
                    }
                }

                this.setLastErrorMessage(result);
            }
            // Reached when the local folder could not be created, with no error recorded, or when
            // the download failed, with its code recorded.
            return false;
        }

        /// <summary>
        /// ファイルダウンロード処理(ディレクトリACCESS用)
        /// </summary>
        /// <param name="dcoPath">ダウンロードするファイルパス</param>
        /// <param name="downloadLocalFilePath">ダウンロード先のローカルパス</param>
        /// <returns>処理結果</returns>
        private ResCode DownloadFileDcoAccess(string dcoPath, string downloadLocalFilePath)
        {
            ResCode result = login();
            if (result == 0)
            {
                // Needs an active session; the service file is written to downloadLocalFilePath.
                ResCode res = access.FileDownload(dcoPath, downloadLocalFilePath);

                return res;
            }
            return result;
        }

        /// <summary>
        /// サムネイル情報の取得
        /// </summary>
        /// <param name="onlineFolderPath">ダウンロードするファイルのフォルダパス</param>
        /// <param name="onlineFileName"> ダウンロードするファイル名</param>
        /// <param name="identificationString"> 取り出すときに重複しないようになんらかの文字列</param>
        /// <param name="isFolder"> ファイルかどうか</param>
        /// <returns>サムネイル情報の取得</returns>
        private string GetThumbnail(string onlineFolderPath, string onlineFileName, string identificationString, bool isFolder)
        {
            // Folders get no thumbnail, so this returns null for them.
            if (isFolder == false)
            {
                if (makeLocalFolder(thumbnailSaveFolderPath))
                {
                    // For example, report.pdf with key K is cached as K_report.png in the cache
                    // folder; the original extension is replaced by png.
                    string localFile = Path.Combine(thumbnailSaveFolderPath, identificationString + "_" +
                                                                             Path.GetFileNameWithoutExtension(onlineFileName) + "." +
                                                                             THUMBNAIL_FILE_EXTENSION);
                    // An existing cache file is returned without contacting the service.
                    if (File.Exists(localFile) == false)
                    {
                        string dcoPath = onlineFolderPath + "/" + onlineFileName;
                        var result = (ResCode)(-1);

                        for (int retryCount = 0; retryCount < RETRY_MAX; retryCount++)
                        {

                            // Each attempt writes into the same local cache path.
                            result = GetThumbnailDcoAccess(dcoPath, localFile);
                            if (result == ResCode.FailureDCLoginError)
                            {
                                this.SetInitialState(null);
                            }
                            else if (result == ResCode.Success)
                            {
                                // A successful download is parsed as XML. If parsing fails, the
                                // file is taken as an image and its path is returned. If it
                                // parses, it is taken as a service response: its code is recorded
                                // and the loop tries again.
                                try
                                {
                                    XmlDocument xdoc = new XmlDocument();
                                    xdoc.XmlResolver = null;
                                    xdoc.Load(localFile);

                                    setLastErrorMessage(access.getResCode(xdoc));
                                }
                                catch (Exception)
                                {
                                    return localFile;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Once the loop ends without returning, the last code is recorded and the
                        // caller gets null, so the entry is listed without a thumbnail.
                        setLastErrorMessage(result);
                    }
                    else
                    {
                        return localFile;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// サムネイル情報の取得(ダウンロードAccess用)
        /// </summary>
        /// <param name="dcoPath">ダウンロードするファイルパス</param>
        /// <param name="thumbnailFilePath"> ダウンロードするファイル名</param>
        /// <returns>取得成功/失敗</returns>
        private ResCode GetThumbnailDcoAccess(string dcoPath, string thumbnailFilePath)
        {
            ResCode result = login();

            // Unlike the other helpers, this compares the login result with ResCode.Success
            // instead of zero.
            if (result == ResCode.Success)
            {
                // ThumbnailでのダウンロードAPI固定とする 横の大きさを指定 
                ResCode res = access.ThumbnailDownload(dcoPath, thumbnailFilePath, Thumbnail.THUMBNAIL);

                return res;
            }
            return result;
        }

        /// <summary>
        /// エラー時にエラーメッセージを返す 
        /// </summary>
        /// <returns></returns>
        public string GetLastErrorMessage()
        {
            // Holds the message for the last code recorded by any operation, including thumbnail
            // fetches and logout. Successful calls do not clear it.
            return lastErrorMessage;
        }

        /// <summary>
        /// パスの結合を行う
        /// </summary>
        /// <returns></returns>
        public string CombinePath(string path1,string path2)
        {
            //ディレクトリセパレータの修正
            //path1末尾の"/"を除去した状態で結合を行う

            string origPath = path1;
            // Only one trailing slash is removed: a/b/ with c gives a/b/c, and a/b with c gives
            // the same.
            if(path1.EndsWith("/"))
            {
                path1 = path1.Remove(path1.Length - 1,1);
            }

            origPath = path1 + "/" + path2;

            return origPath;
        }

        /// <summary>
        /// ディレクトリパスを返す
        /// </summary>
        /// <returns></returns>
        public string GetDirectoryName(string path)
        {
            try
            {
                // Gives the parent path with forward slashes, so docs/sub/file gives docs/sub. A
                // null or empty result is returned as it is, and a path that throws yields an
                // empty string.
                var directoryPath = System.IO.Path.GetDirectoryName(path);
                if(!string.IsNullOrEmpty(directoryPath))
                    directoryPath = directoryPath.Replace(@"\", "/");
                return directoryPath;
            }
            catch(Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// ログイン結果を取得
        /// </summary>
        /// <returns></returns>
        DcoLoginInfo.LoginResult GetLoginResult()
        {
            DcoLoginInfo.LoginResult result = loginResult;
            return result;
        }
        /// <summary>
        /// ログイン結果を保存
        /// </summary>
        /// <returns></returns>
        void SetLoginResult(DcoLoginInfo.LoginResult result)
        {
            loginResult = result;
        }

        /// <summary>
        /// ファイル名／フォルダ名の事前チェック
        /// </summary>
        /// <param name="path">確認対象</param>
        /// <returns>処理結果</returns>
        public ErrorCode CheckIllegalCharactor(string target, bool isFolderType = false)
        {
            if (!string.IsNullOrEmpty(target))
            {
                // Both half-width and full-width forms of the reserved characters are rejected.
                char[] illegalCharactor = { '\\', '￥', '/', '／', ':', '：', '*', '＊', '?', '？', '\"', '<', '＜', '>', '＞', '|', '｜', '&', '＆', '%', '％' };

                // The period rule is checked first, so .a:b reports a period error rather than a
                // character error; null or empty names pass as Error_None.
                if (target.StartsWith(".") || target.EndsWith("."))
                {
                    return ErrorCode.Error_IllegalChara_Period;
                }

                foreach (char chara in illegalCharactor)
                {
                    if (target.Contains(chara))
                    {
                        return ErrorCode.Error_IllegalChara;
                    }
                }
            }
            return ErrorCode.Error_None;
        }

        /// <summary>
        /// エラーコードから表示用メッセージを取得
        /// </summary>
        /// <param name="errorCode">エラーコード</param>
        /// <returns>エラー表示用文字列</returns>
        public string GetErrorMessage(ErrorCode errorCode)
        {
            string errorMessage = string.Empty;

            // Only the two character errors have messages, taken from the resources; any other
            // code yields an empty string.
            switch (errorCode)
            {
                case ErrorCode.Error_IllegalChara:
                    errorMessage = Property.DialogMessageCannotUseCharactersDCO;
                    break;
                case ErrorCode.Error_IllegalChara_Period:
                    errorMessage = Property.DialogMessageCannotUseStartPeriodDCO;
                    break;
                case ErrorCode.Error_None:
                default:
                    break;
            }
            return errorMessage;
        }

        /// <summary>
        /// パスの存在チェック
        /// </summary>
		/// <param name="directoryPath">対象パス</param>
        /// <returns>true:存在する/false:存在しない</returns>
        public bool ExistsDirectory(string directoryPath)
        {
            // Reports every path as present without contacting the service.
            return true;
        }

        /// <summary>
        /// フォルダやファイルの重複をチェック
        /// </summary>
        /// <param name="objectName">確認対象</param>
        /// <param name="objectNameList">保存対象</param>
        /// <returns>true:重複している/false:重複していない</returns>
        public bool CheckSameFile(string objectName, List<string> objectNameList)
        {
            // A null list means there is no duplicate.
            if (objectNameList != null)
            {
                // 全角半角、大文字小文字に関係なくチェックする
                objectName = Strings.StrConv(objectName.ToLower(), VbStrConv.Narrow, 0);
                string nameTemp = string.Empty;

                foreach (string name in objectNameList)
                {
                    nameTemp = Strings.StrConv(name.ToLower(), VbStrConv.Narrow, 0);

                    if (objectName == nameTemp)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ログイン認証エラーの確認
        /// </summary>
        /// <returns> true(ログイン認証エラー)</returns>
        public bool isLoginAuthError()
        {
            // Looks only at the last recorded code, which any later failure overwrites.
            if (lastErrorCode == ResCode.FailureAuthenticationError)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 外部アプリでのファイルオープンを許可されているかチェックします。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public bool IsEnableOpenFile(string filePath)
        {
            // Always allows opening; the path is not inspected.
            return true;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="loginInfo">データキャビネットログイン情報</param>
        /// <param name="thumbnailSavePath">サムネイル保存先パス</param>
        /// <param name="onDcoLoginUIDisplay">ログインダイアログ表示処理</param>
        /// <param name="onDcoResponce">DCO処理結果を受け取る処理</param>
        private void initalize(DcoLoginInfo loginInfo, string thumbnailSavePath,
            OnDcoLoginUIDisplay onDcoLoginUIDisplay = null, OnDcoResponce onDcoResponce = null,
            string venderKey = "", string deviceId = "")
        {
            if (loginInfo != null)
            {
                // Stores a new DcoLoginInfo with confirmPasswordEachTime false instead of the
                // caller's object.
                this.loginInfo = new DcoLoginInfo(loginInfo.tenantID, loginInfo.userID, loginInfo.passwd, false);
            }
            else
            {
                this.loginInfo = null;
            }
            // Starts logged out, so the first operation always goes through a full login.
            this.sessionID = string.Empty;
            this.isLoginFlag = false;
            // Thumbnails go into a dcoThumbnailCache subfolder of the given path; GetThumbnail
            // creates it on first use through makeLocalFolder.
            this.thumbnailSaveFolderPath = Path.Combine(thumbnailSavePath, "dcoThumbnailCache");

            this.onDcoLoginUIDisplay = onDcoLoginUIDisplay;
            this.onDcoLoginResponce = onDcoResponce;

            // A null or empty key or id falls back to the built-in default and marks the pair as
            // not supplied by the caller, which decides the access point in login().
            if (string.IsNullOrEmpty(venderKey))
            {
                venderKey = this.VENDOR_KEY;
                isSpecifiedDcoKey = false;
            }
            if (string.IsNullOrEmpty(deviceId))
            {
                deviceId = this.DEVICE_ID;
                isSpecifiedDcoKey = false;
            }

            this.VenderKey = venderKey;
            this.DeviceId = deviceId;
        }

        /// <summary>
        /// ログイン処理
        /// </summary>
        /// <returns>処理結果</returns>
        private ResCode login()
        {
            // With the flag set, nothing is sent and Success is returned, so an expired session
            // shows up only as a FailureDCLoginError from the SDK call that follows.
            if (isLogin() == false)
            {
                ResCode result;

                if (loginInfo == null)
                {
                    // Dialog mode: the user supplies credentials here. Null means the prompt was
                    // cancelled, which is recorded as code -3 and LoginResult.Cancel, so
                    // RequestFileList skips its error display.
                    var userInfo = onDcoLoginUIDisplay();
                    if (userInfo != null)
                    {
                        loginInfo = new DcoLoginInfo(userInfo.tenantID, userInfo.userID, userInfo.passwd, userInfo.confirmPasswordEachTime);
                    }
                    else
                    {
                        setLastErrorMessage((ResCode)(-3));
                        SetLoginResult(DcoLoginInfo.LoginResult.Cancel);                        
                        return ((ResCode)(-3));
                    }
                    
                }

                // ログインに必要な情報を作成
                access = new DcoAccess(new DcoUser(loginInfo.tenantID, loginInfo.userID, loginInfo.passwd,
                                                    DeviceId, VenderKey));
                // A new client is built for each login from loginInfo and the key pair; a pair
                // supplied by the caller selects TOF20 and the default pair selects Debug.
                if (isSpecifiedDcoKey)
                {
                    access.setAccessUri(ServerAccessPoint.TOF20);
                }
                else
                {
                    access.setAccessUri(ServerAccessPoint.Debug);
                }
                tenant = new DcoTenant();
                proxy = new ProxyEx();

                result = access.Login();

                // The callback sees each attempt's code before the login state below is updated.
                if (onDcoLoginResponce != null)
                {
                    onDcoLoginResponce((int)result, loginInfo);
                }

                if (result == ResCode.Success)
                {
                    isLoginFlag = true;
                    SetLoginResult(DcoLoginInfo.LoginResult.Success);
                }
                else
                {
                    // A failure records the code for GetLastErrorMessage and isLoginAuthError and
                    // leaves isLoginFlag false, so the next call tries to log in again.
                    setLastErrorMessage(result);
                    SetLoginResult(DcoLoginInfo.LoginResult.Failure);
                    // In dialog mode, dropping the credentials after a failed login makes the next
                    // attempt ask through the prompt delegate instead of repeating the rejected values.
                    if (onDcoLoginUIDisplay != null)
                    {
                        loginInfo = null;
                    }
                }

                return result;
            }
            return ResCode.Success;
        }

        /// <summary>
        /// ログアウト処理
        /// </summary>
        /// <returns>処理結果</returns>
        private bool logout()
        {
            // Only an active session is logged out on the service. When that succeeds the method
            // returns at once; otherwise the code is recorded and the local state below is
            // cleared.
            if ((access != null) && isLogin())
            {
                ResCode result = access.Logout();

                if (result == ResCode.Success)
                {
                    return true;
                }

                setLastErrorMessage(result);
            }

            tenant = null;
            proxy = null;
            // Clears the credentials too, so any later login must obtain them again through the
            // prompt delegate.
            loginInfo = null;
            sessionID = string.Empty;
            isLoginFlag = false;

            return true;
        }

        /// <summary>
        /// 引数の値からエラーメッセージを作成
        /// </summary>
        /// <param name="c">ResCode</param>
        private void setLastErrorMessage(ResCode c)
        {
            // Each recorded code updates the message and the code together, so GetLastErrorMessage
            // and isLoginAuthError always describe the same failure.
            lastErrorMessage = DcoResponse.ToMessage(c);
            lastErrorCode = c;
        }

        /// <summary>
        /// ログインフラグの値を参照
        /// セッションIDの有無は、ログイン時にのみ判別を行うようにつくりかえ。
        /// </summary>
        /// <returns>true：ログイン中</returns>
        private bool isLogin()
        {
            return isLoginFlag;
        }

        /// <summary>
        /// 引数のパスをファイルパスとみなして、
        /// 上位のディレクトリまでがなければ作成する
        /// </summary>
        /// <param name="path">作成したいローカルパス</param>
        /// <returns>処理結果</returns>
        private bool makeLocalFolder(string path)
        {
            try
            {
                // Creates every missing parent folder; any failure, such as an invalid path or
                // missing access rights, returns false instead of throwing.
                if (Directory.Exists(path) == false)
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
        /// リストアップの為にサムネイルを保存するローカルのフォルダのリストが、
        /// 最大枚数をオーバーしていたら古い方から削除
        /// </summary>
        private void deleteOldThumbnailCacheFile()
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(thumbnailSaveFolderPath);
            // Does nothing when the cache folder has not been created yet.
            if (directoryInfo.Exists)
            {
                // Only .png files count toward the limit.
                List<FileInfo> fileNames = new List<FileInfo>(directoryInfo.GetFiles("*." + THUMBNAIL_FILE_EXTENSION));

                // Sorted by last write time, oldest first, so the deletions below remove the
                // oldest thumbnails.
                fileNames.Sort(delegate (FileInfo x, FileInfo y)
                {
                    return x.LastWriteTime.CompareTo(y.LastWriteTime);
                });

                if (fileNames.Count > THUMBNAIL_CACHE_FILES)
                {
                    // Example: 503 cached files against a limit of 500 delete the three oldest.
                    int deleteFilesNumber = fileNames.Count - THUMBNAIL_CACHE_FILES;
                    // The first file that cannot be deleted stops the trim; the rest stay until
                    // the next call.
                    try
                    {
                        for (int i = 0; i < deleteFilesNumber; i++)
                        {
                            File.Delete(Path.Combine(thumbnailSaveFolderPath, fileNames[i].Name));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// 拡張子返却
        /// </summary>
        /// <param name="filename"></param>
		/// <returns></returns>
        private string GetExtention(string filename)
        {
            // The extension includes its dot, so a.pdf gives .pdf and a name without an extension
            // gives an empty string; a null result becomes empty.
            var result = Path.GetExtension(filename);
            if (result == null)
            {
                result = string.Empty;
            }
            return result;
        }

        /// <summary>
        /// データキャビネットの属性取得
        /// </summary>
        /// <param name="createData">作成日</param>
        /// <param name="updateDate">更新日</param>
        /// <param name="isReadOnly">読み取り専用</param>
        /// <param name="extension">拡張子</param>
        /// <returns>属性データ</returns>
        public OnlineAttribute MakeDcoAttribute(DateTime createData, DateTime updateDate, bool isReadOnly, string extension)
        {
            OnlineAttribute attribute = new OnlineAttribute();
            attribute.createDate = createData;
            attribute.updateDate = updateDate;
            attribute.isReadOnly = isReadOnly;
            // Entries from this service are never marked hidden.
            attribute.isHidden = false;
            attribute.extention = extension;
            return attribute;
        }
    }
}
