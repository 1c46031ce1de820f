/*
 * Client for a cloud file cabinet's REST service. It logs a user in, lists folder metadata,
 * creates, renames, moves and deletes items, uploads and downloads files and thumbnails, and reads
 * tenant capacity and a maintenance status document. Most public calls build a NameValueCollection
 * of fields and send it through the shared WebClientEx wc to baseUrl plus an endpoint name. They
 * then parse the UTF-8 XML reply and map its retCode element to a DcoResponse.ResCode, catching
 * exceptions so callers get a code. Uploads bypass wc and write a multipart body by hand through
 * HttpWebRequest, sharing the same CookieContainer. Login stores the session ID that Logout,
 * Delete, Download and Upload send. Most calls serialize on syncObject, and a failing HTTP status
 * triggers a maintenance check that records the service window in DcoResponse.MainteInfo.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Net;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace DataCabinetOnlineSDK
{
    /// <summary>
    /// Implements IDisposable because it owns the WebClientEx. One instance keeps one user, one
    /// session ID, one folder list and one set of progress counters, so separate users need
    /// separate instances.
    /// </summary>
    public class DcoAccess : IDisposable
    {
        // SDKのバージョン
        private const string SDKVer = "1.0.0.1";
        /// <summary>
        /// 契約ID
        /// </summary>
        private const string TENANT_ID = "tenantID";

        /// <summary>
        /// ログインIDのパラメタ名
        /// </summary>
        private const string LOGIN_NAME = "loginName";

        /// <summary>
        /// パスワードパラメタ名
        /// </summary>
        private const string PASSWORD = "password";

        /// <summary>
        /// バージョンパラメタ名
        /// </summary>
        private const string APPVER = "apiVersion";

        /// <summary>
        /// デバイスIDパラメタ名
        /// </summary>
        private const string DEVICE_ID = "deviceID";

        /// <summary>
        /// ベンダーキーパラメタ名
        /// </summary>
        private const string VENDOR_KEY = "vendorKey";

        //リリース・デバック用サーバー分離対応
        private const string DEF_URI_DEBUG = "https://debug.cabinet.example/sa/a/cabinet/rest/"; //デバック用
        /// <summary>
        /// Service-info document for the debug endpoint; setAccessUri switches serverInfoUri to it
        /// together with DEF_URI_DEBUG.
        /// </summary>
        private const string DEF_SRVINFO_URI_DEBUG = "https://debug.cabinet.example/service_info/service.xml";
        /// <summary>
        /// Release REST base and the default for serverUri. It ends in a slash because endpoint
        /// URLs are formed by plain string concatenation, baseUrl + "login" and so on, so each
        /// endpoint name becomes a new path segment.
        /// </summary>
        private const string DEF_URI = "https://cld01.cabinet.example:443/sa/a/cabinet/rest/"; //リリース用
        /// <summary>
        /// Release service-info document. GetMaintenanceInfo(null), and through it IsMaintenance,
        /// downloads from serverInfoUri, which starts as this value after serverAddress.
        /// </summary>
        private const string DEF_SRVINFO_URI = "https://cld01.cabinet.example:443/service_info/service.xml"; //リリース用

        /// <summary>
        /// POSTメソッド
        /// </summary>
        private const string M_POST = "POST";
        /// <summary>
        /// GETメソッド
        /// </summary>
        private const string M_GET = "GET";

        /// <summary>
        /// レスポンスパラメータ名
        /// </summary>
        private const string RESPONS = "";

        /// <summary>
        /// ログイン
        /// </summary>
        private const string LOGIN = "login";

        /// <summary>
        /// 現在のログインユーザー情報取得
        /// </summary>
        private const string LOGIN_USER = "loginUser";

        /// <summary>
        /// ログアウト
        /// </summary>
        private const string LOGOUT = "logout";


        /// <summary>
        /// パスパラメタ名
        /// </summary>
        private const string PATH = "path";

        /// <summary>
        /// ソートパラメタ名
        /// </summary>
        private const string ORDER = "order";

        /// <summary>
        /// 名前パラメタ名
        /// </summary>
        private const string NAME = "name";

        /// <summary>
        /// 更新条件パラメタ名
        /// </summary>
        private const string UPDATE = "update";

        /// <summary>
        /// メタデータ取得
        /// </summary>
        private const string METADATA = "metadata";

        /// <summary>
        /// ユーザー名要素名
        /// </summary>
        private const string USER_NAME = "userName";

        /// <summary>
        /// 印刷可要素名
        /// </summary>
        private const string PRN_INFO = "printInfo";

        /// <summary>
        /// ネット印刷可要素名
        /// </summary>
        private const string NET_PRN = "netprint";

        /// <summary>
        /// 読み取り専用要素名
        /// </summary>
        private const string READONLY = "readOnly";

        /// <summary>
        /// デリーションアベイラブル要素名
        /// </summary>
        private const string DELETEUSER = "deleteUser";

        /// <summary>
        /// 全社共有フォルダ要素名
        /// </summary>
        private const string SHARED_FOLDER = "inSharedFolder";

        /// <summary>
        /// フォルダ・ファイル最終更新日時要素名
        /// </summary>
        private const string UPDATE_TIME = "updateDateTime";

        /// <summary>
        /// フォルダ・ファイル登録日時要素名
        /// </summary>
        private const string REGIST_TIME = "registDataTime";

        /// <summary>
        /// フォルダ・ファイル登録者要素名
        /// </summary>
        private const string REGIST = "registrant";

        /// <summary>
        /// フォルダであるかの区別要素名
        /// </summary>
        private const string IS_FOLDER = "isFolder";

        /// <summary>
        /// セッションID
        /// </summary>
        private const string SESSION_ID = "sessionID";

        /// <summary>
        ///  システム管理者フラグ
        /// </summary>
        private const string CHECK_ADMIN = "isAdministrator";

        /// <summary>
        /// ファイルの時間間隔
        /// </summary>
        private const string INTERVAL = "interval";

        /// <summary>
        /// メタ情報取得の列数
        /// </summary>
        private const string MAX_QUEUE = "maxQueue";

        /// <summary>
        /// ファイルダウンロード
        /// </summary>
        private const string DL_FILE = "DownloadFile";

        /// <summary>
        /// サムネイルダウンロード
        /// </summary>
        private const string DL_THUMBNAIL = "Downloadthumbnail";

        /// <summary>
        /// サムネイルサイズパラメタ名
        /// </summary>
        private const string SIZE = "size";

        /// <summary>
        /// サムネイルサイズ(L)
        /// </summary>
        private const string SIZE_L = "L";

        /// <summary>
        /// サムネイルサイズ(M)
        /// </summary>
        private const string SIZE_M = "M";

        /// <summary>
        /// サムネイルサイズ(S)
        /// </summary>
        private const string SIZE_S = "S";

        /// <summary>
        /// 移動元・コピー元
        /// </summary>
        private const string FROM = "from";

        /// <summary>
        /// 移動先・コピー先
        /// </summary>
        private const string TO = "to";

        /// <summary>
        /// 移動/コピー要素名
        /// </summary>
        private const string MOVE = "move";

        /// <summary>
        /// メンテナンスXML取得用
        /// </summary>
        private const string MAINTENANCE = "service_info/service.xml";

        /// <summary>
        /// テナントXML取得用
        /// </summary>
        private const string CAPACITY = "capacity";

        /// <summary>
        /// data 開始タグ
        /// </summary>
        private const string USED = "used";

        /// <summary>
        /// services 開始タグ
        /// </summary>
        private const string SERVICES = "services";

        /// <summary>
        /// service 開始タグ
        /// </summary>
        private const string SERVICE = "service";

        /// <summary>
        /// type サービスの種類
        /// </summary>
        private const string TYPE = "type";

        /// <summary>
        /// office タイプのサービス
        /// </summary>
        private const string OFFICE = "office";

        /// <summary>
        /// status サービスの状態
        /// </summary>
        private const string STATUS = "status";

        /// <summary>
        /// サービスの状態メンテナンス中
        /// </summary>
        private const string ATTRIBUTE_MAINTENANCE = "maintenance";

        /// <summary>
        /// サービスの状態緊急メンテナンス中
        /// </summary>
        private const string ATTRIBUTE_EMERGENCY = "emergency";


        /// <summary>
        /// time メンテナンス時間
        /// </summary>
        private const string MAINTENANCE_SERVICE_TIME = "time";

        /// <summary>
        /// 取得用
        /// </summary>
        private const string RESULT_INFO = "/response/result/info";

        /// <summary>
        /// 取得用
        /// </summary>
        private const string CHILDINFOLIST = "childInfoList/info";

        /// <summary>
        /// 文字列定数
        /// </summary>
        private const string DOT = ".";

        /// <summary>
        /// 文字列定数
        /// </summary>
        private const string ROOT = "//";

        /// <summary>
        /// 文字列定数
        /// </summary>
        private const string XML_DIR = "/";

        /// <summary>
        /// 文字列定数
        /// </summary>
        private const string RETCODE = "//retCode";

        /// <summary>
        /// 日時フォーマット
        /// </summary>
        private const string DATETIME_FORMAT = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// メンテナンス日時フォーマット
        /// </summary>
        private const string MAINTENANCE_DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss+09:00";

        /// <summary>
        /// 境界子
        /// </summary>
        private const string BOUNDARY_CODE1 = "--";
        /// <summary>
        /// デフォルトファイル名
        /// </summary>
        private const string DEF_FILENAME = "registFile";
        /// <summary>
        /// コンテンツのタイプ
        /// </summary>
        private const string CT_OCTET = "application/octet-stream";
        
        /// <summary>
        /// WebClient
        /// </summary>
        private WebClientEx wc = new WebClientEx();
        /// <summary>
        /// フォルダリスト
        /// </summary>
        private List<Folder> folderList = new List<Folder>();
        /// <summary>
        /// cookieContainer
        /// </summary>
        private CookieContainer cookie = new CookieContainer();
        /// <summary>
        /// セッションID
        /// </summary>
        private string sessionId;
        /// <summary>
        /// syncObject
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// レスポンスボディ
        /// </summary>
        private string response_body;
        /// <summary>
        /// Order構造体
        /// </summary>
        private Order order;
        /// <summary>
        /// サーバーリソースURI
        /// </summary>
        private string serverUri = serverAddress(DEF_URI);
        /// <summary>
        /// サーバー情報取得用のURI
        /// </summary>
        private string serverInfoUri = serverAddress(DEF_SRVINFO_URI);
        /// <summary>
        /// Assigned only through setUri. Every REST call appends its endpoint name to this Uri's
        /// string form.
        /// </summary>
        private Uri baseUrl;
        /// <summary>
        /// These three progress fields are written by wcDownloadProgressChanged on each progress
        /// event of an asynchronous download, and read back through their public properties.
        /// </summary>
        private int progressPercentage;
        private long totalBytesToReceive;
        private long bytesReceived;
        /// <summary>
        /// Result handed from the download routines to their caller. restDownloadRequest sets it
        /// from the HTTP status, and the asynchronous path holds it at E_PROGRESS until
        /// wcFileCompleted replaces it.
        /// </summary>
        private DcoResponse.ResCode retCode;
        /// <summary>
        /// Credentials and login results. The constructor refuses null, and Login and LoginUser
        /// write the administrator flag, interval and queue count back into this object.
        /// </summary>
        private DcoUser user;
        /// <summary>
        /// When null, no proxy is assigned and wc and upload requests keep their defaults. When
        /// set, Login and UploadFiles use either the system proxy or this object.
        /// </summary>
        private ProxyEx proxy;
        /// <summary>
        /// No constructor assigns it, so the Tenant property must be set before Capacity, which
        /// writes Capacity and Used into it.
        /// </summary>
        private DcoTenant tenant;
        /// <summary>
        /// データロード用
        /// </summary>
        private XmlDocument mainteDoc;

        //名前空間
        const string ns = "http://service.cabinet.example/";
        //SDKのバージョン
        private string sdkVersion;
        //デフォルトログ長
        private const int LOG_LENGTH = 1024;
        ///<summary>
        ///ファイル最大値：最大[200Mbyte]
        ///</summary>
        private const long MAX_FILE_SIZE = 200 * 1024 * 1024;

        /// <summary>
        /// dispose
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        public bool CancelFlag { get; set; }
        /// <summary>
        /// 非同期関数のデリゲート
        /// </summary>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate();
        /// <summary>
        /// 非同期関数のデリゲート
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate2(string path);
        /// <summary>
        /// 非同期関数のデリゲート
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate3(string path, string name);
        /// <summary>
        /// 非同期関数のデリゲート
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="thumnails"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate4(string path, string name, Thumbnail thumnails);
        /// <summary>
        /// 非同期関数のデリゲート
        /// </summary>
        /// <param name="path"></param>
        /// <param name="name"></param>
        /// <param name="update"></param>
        /// <returns></returns>
        public delegate DcoResponse.ResCode DcoDelegate5(string path, string name, string update);
        /// <summary>
        /// HTTPメソッドEnum
        /// </summary>
        public enum Method
        {
            /// <summary>
            /// GETメソッド
            /// </summary>
            GET,
            /// <summary>
            /// POSTメソッド
            /// </summary>
            POST
        }
        /// <summary>
        /// オーダーEnum
        /// </summary>
        public enum Order
        {
            /// <summary>
            /// 名前昇順
            /// </summary>
            NU,
            /// <summary>
            /// 名前降順
            /// </summary>
            ND,
            /// <summary>
            /// サイズ昇順
            /// </summary>
            UU,
            /// <summary>
            /// サイズ降順
            /// </summary>
            UD,
            /// <summary>
            /// 登録日時昇順
            /// </summary>
            EU,
            /// <summary>
            /// 登録日時降順
            /// </summary>
            ED
        }
        /// <summary>
        /// サムネイルサイズEnum
        /// </summary>
        public enum Thumbnail
        {
            /// <summary>
            /// 小サイズ
            /// </summary>
            S,
            /// <summary>
            /// 中サイズ
            /// </summary>
            M,
            /// <summary>
            /// 大サイズ
            /// </summary>
            L,
            /// <summary>
            /// 一覧表示用のサムネイル(中サイズ)
            /// </summary>
            THUMBNAIL = M
        }

        /// <summary>
        /// サーバー接続ポイントのenum type
        /// </summary>
        public enum ServerAccessPoint
        {
            /// <summary>
            /// デバック用ポイント
            /// </summary>
            Debug,
            /// <summary>
            /// リリース用ポイント
            /// </summary>
            Release,
            /// <summary>
            /// ベンダーキーとデバイスIDを指定した接続(リリース用ポイント)
            /// </summary>
            TOF20 = Release
        }
        /// <summary>
        /// フォルダ構造体
        /// </summary>
        public struct Folder
        {
            /// <summary>
            /// ファイルの名前
            /// </summary>
            public string name;
            /// <summary>
            /// ファイルのタイプ 
            /// true フォルダ
            /// </summary>
            public bool isFolder;
            /// <summary>
            /// ファイルの登録者
            /// </summary>
            public string registant;
            /// <summary>
            /// ファイルの登録時間
            /// </summary>
            public System.DateTime registDateTime;
            /// <summary>
            /// フォルダの更新時間
            /// </summary>
            public System.DateTime updateDateTime;
            /// <summary>
            /// フォルダで共有権限があるか
            /// </summary>
            public bool inShareFolder;
            /// <summary>
            /// ファイルの削除権限
            /// </summary>
            public bool deleteUser;//権限
            /// <summary>
            /// ファイルの更新権限
            /// </summary>
            public bool readOnly;//権限
            /// <summary>
            /// ファイの印刷権
            /// </summary>
            public bool canPrint;//権限
            /// <summary>
            /// ファイルのネット印刷権
            /// </summary>
            public bool canNetPrint;//権限
            /// <summary>
            /// ファイルのサイズ
            /// </summary>
            public ulong size;
        }

        /// <summary>
        /// DcoAccess
        /// </summary>
        public DcoAccess()
            : this(new DcoUser())
        {
        }
        /// <summary>
        /// DcoAccess
        /// </summary>
        /// <param name="aTenantID"></param>
        /// <param name="aUserID"></param>
        /// <param name="aPassword"></param>
        public DcoAccess(string aTenantID, string aUserID, string aPassword)
            : this(new DcoUser(aTenantID, aUserID, aPassword))
        {
        }
        /// <summary>
        /// ユーザー情報
        /// </summary>
        public DcoUser User
        {
            // Replacing the user does not clear sessionId; the new user's credentials are only
            // sent at the next Login.
            get { return user; }
            set { user = value; }
        }

        /// <summary>
        /// レスポンスの取得
        /// </summary>
        public string Response
        {
            // Holds the raw UTF-8 reply text. Only restUploadRequest stores into it, so the other
            // calls leave the previous value in place.
            get { return response_body; }
            set { response_body = value; }
        }

        /// <summary>
        /// フォルダ情報I/F
        /// </summary>
        public List<Folder> FolderList
        {
            // Hands out the live list. GetFolderInfo clears and refills this same instance, so a
            // reference kept by a caller changes with the next listing.
            get { return folderList; }
            set { folderList = value; }
        }
        /// <summary>
        /// プロキシ情報
        /// </summary>
        public ProxyEx Proxy
        {
            get { return proxy; }
            set
            {
                if (proxy == null)
                    proxy = new ProxyEx(true);
                // The assigned value, null included, becomes the proxy used by the next Login and
                // the next upload.
                proxy = value;
            }
        }
        /// <summary>
        /// ファイルの進捗状
        /// </summary>
        public int ProgressPercentage
        {
            // Last percentage reported by a download progress event, from 0 to 100.
            get { return progressPercentage; }
            set { progressPercentage = value; }
        }
        /// <summary>
        /// ファイルの進捗状況
        /// </summary>
        public long TotalBytesToReceive
        {
            // Total size from the latest progress event; WebClient reports -1 when the reply
            // carries no length.
            get { return totalBytesToReceive; }
            set { totalBytesToReceive = value; }
        }
        /// <summary>
        /// ファイルの進捗状況
        /// </summary>
        public long BytesReceived
        {
            get { return bytesReceived; }
            set { bytesReceived = value; }
        }
        /// <summary>
        /// メンテナンス情報
        /// </summary>
        public XmlDocument MainteDoc
        {
            // Replaced by each successful GetMaintenanceInfo and set to null when fetching or
            // parsing fails. IsMaintenance reads it right after refreshing it.
            get { return mainteDoc; }
            set { mainteDoc = value; }
        }
        /// <summary>
        /// テナント情報
        /// </summary>
        public DcoTenant Tenant
        {
            get { return tenant; }
            set { tenant = value; }
        }

        /// <summary>
        /// DcoAccess
        /// </summary>
        /// <param name="user"></param>
        public DcoAccess(DcoUser user)
        {
            // Null is rejected here so later code can read user fields without its own checks.
            if (user == null)
            {
                throw new ArgumentNullException();
            }
            this.user = user;
            // serverUri already went through serverAddress in its field initializer, so a
            // DCO_SERVER override is in effect from the start. The Uri constructor in setUri
            // throws UriFormatException if that value is not an absolute URI.
            setUri(serverUri);
            mainteDoc = null;
            // SDKVer is only the fallback; setVer prefers the ProductVersion of the assembly file.
            setVer(SDKVer);
            // Hooks the completion and progress handlers before any request is made.
            setWebClientData();
        }

        /// <summary>
        /// Dispose実装
        /// </summary>
        public void Dispose()
        {
            // The class defines no finalizer, so only this explicit call releases wc.
            Dispose(true);
        }

        /// <summary>
        /// Dispose実装
        /// </summary>
        /// <param name="flag"></param>
        protected virtual void Dispose(bool flag)
        {
            //2重に呼び出しているかを調べる
            if (!this.disposed)
            {
                // flag true means managed resources may be released; wc is the only one this class
                // disposes.
                if (flag)
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                        wc = null;
                    }

                }
            }
            // Set even when flag is false, so a later Dispose(true) no longer releases wc.
            this.disposed = true;

        }


        /// <summary>
        /// 非同期通信のデータをセットする
        /// </summary>
        private void setWebClientData()
        {
            // Sharing the CookieContainer with wc keeps cookies that any reply sets for later
            // calls. UploadFiles attaches the same container to its own HttpWebRequest.
            wc.CookieContainer = cookie;
            //非同期通信設定
            wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wcFileCompleted);
            // These handlers serve the asynchronous path started by DownloadFileAsync. WebClient
            // raises these events for its async methods, not for the synchronous DownloadFile used
            // by restDownloadRequest.
            wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(wcDownloadProgressChanged);
        }

        /// <summary>
        /// アプリケーションサーバのURLを設定します。
        /// </summary>
        /// <param name="uri">設定するURLを指定する文字列</param>
        public void setUri(string uri)
        {
            // Null is rejected before baseUrl is touched, so that call keeps the previous address.
            // A malformed string throws from the Uri constructor after baseUrl has already been
            // cleared.
            if (uri == null)
            {
                throw new ArgumentNullException();
            }
            if (baseUrl != null)
            {
                baseUrl = null;
            }
            // The value should end in a slash. Endpoint URLs are built as baseUrl + name, so a
            // base ending in rest/ gives rest/login, while a base without the slash runs the name
            // into its last segment.
            baseUrl = new Uri(uri);
        }
        /// <summary>
        /// アプリケーションのバージョンを設定します
        /// </summary>
        /// <param name="ver">設定するバージョンを指定する文字列</param>
        public void setVer(string ver)
        {

            if (ver == null)
            {
                throw new ArgumentNullException();
            }
            try
            {
                //アセンブリ情報の取得
                FileVersionInfo ver2 = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                // ProductVersion comes from the file's version resource. The version sent as
                // apiVersion therefore follows the built assembly rather than the argument.
                if (ver2.ProductVersion != null)
                {
                    sdkVersion = ver2.ProductVersion;
                }
                else
                {
                    // Used when the file carries no product version.
                    sdkVersion = ver;
                }
            }
            catch (Exception)
            {                
                // Reached when reading the file version info throws; the argument then stands as
                // the version.
                sdkVersion = ver;
            }
        }

        /// <summary>
        /// ユーザー情報で再ログイン
        /// </summary>
        /// <param name="user">/ユーザー情報</param>
        /// <returns></returns>
        public DcoResponse.ResCode Login(DcoUser user)
        {
            // Stored before the request, so the new user remains in place even if the login fails.
            this.user = user;
            return Login();
        }

        #region Tenant Account


        /// <summary>
        /// ログイン
        /// </summary>
        ///  <returns>ログイン成功し場合は Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Login()
        {
            // Every path below overwrites this value, either with the request's own code or with
            // E_CONNECTION or E_SYSTEM from a caught exception.
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            //パラメタを作る
            NameValueCollection ps = new NameValueCollection();
            //<param name="tenantID" value="契約ID" />
            ps.Add(TENANT_ID, user.TenantID);
            //<param name="loginName" value="ログイン名" />
            ps.Add(LOGIN_NAME, user.UserID);
            //<param name="password" value="パスワード" />
            ps.Add(PASSWORD, user.Password);
            //<param name="apiVersion" value="version 1.0.0.0" />
            ps.Add(APPVER, sdkVersion);
            //<param name="deviceID" value="デバイスID" />
            ps.Add(DEVICE_ID, user.sDeviceID);
            //<param name="vendorKey" value="ベンダーキー" />
            ps.Add(VENDOR_KEY, user.sVendorKey);

            // Filled by restRequest with the parsed reply and read back below on success.
            XmlDocument doc = new XmlDocument();

            try
            {
                // Only Login and UploadFiles apply the proxy. With proxy null, wc keeps its
                // default.
                if (proxy != null)
                {
                    if (proxy.UseSystemProxy == true)
                    {
                        wc.Proxy = WebRequest.GetSystemWebProxy();
                    }
                    else
                    {
                        wc.Proxy = proxy;
                    }
                }

                // A POST of the six fields as a form body. No sessionID is sent, and unlike the
                // other request methods Login does not take syncObject.
                res = restRequest(Method.POST, baseUrl + LOGIN, ps, doc);
                // On any other code, sessionId and the user flags keep their earlier values.
                if (res == DcoResponse.ResCode.SUCCESS)
                {
                    // ht response
                    sessionId = getNodeInnerText(doc, ROOT, SESSION_ID);
                    // ROOT is //, so getPath yields //isAdministrator, which matches that element
                    // anywhere in the reply. Missing or non-boolean text gives false.
                    user.IsAdministrator = getNodeInnerData2bool(doc, ROOT, CHECK_ADMIN);
                    // A missing, empty, non-numeric or negative interval becomes 0, and so does
                    // maxQueue on the next line.
                    user.interval = getNodeInnerData2UInt64(doc, ROOT, INTERVAL);
                    user.queueCount = getNodeInnerData2UInt64(doc, ROOT, MAX_QUEUE);
                }
            }

            catch (WebException)
            {
                res = DcoResponse.ResCode.E_CONNECTION;
            }

            catch (Exception)
            {
                // Covers XPathException and NotSupportedException rethrown by restRequest, an
                // XmlException from an unparsable reply, and any other failure.
                res = DcoResponse.ResCode.E_SYSTEM;
            }
            finally
            {
                if (wc != null)
                {
                    wc.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// 現在ログイン中のユーザー情報の取得
        /// </summary>
        ///  <returns>取得成功し場合は Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode LoginUser()
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;


            // Serializes with the other locked calls on this instance, since they share wc, its
            // QueryString and the reply fields.
            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                XmlDocument doc = new XmlDocument();

                try
                {

                    // A GET with an empty collection. restRequest assigns it to wc.QueryString,
                    // which clears fields left by an earlier GET or download.
                    res = restRequest(Method.GET, baseUrl + LOGIN_USER, ps, doc);
                    // Unlike Login, this reads userName and leaves sessionId untouched.
                    if (res == DcoResponse.ResCode.SUCCESS)
                    {
                        // ht response
                        user.UserName = getNodeInnerText(doc, ROOT, USER_NAME);
                        user.IsAdministrator = getNodeInnerData2bool(doc, ROOT, CHECK_ADMIN);
                        user.interval = getNodeInnerData2UInt64(doc, ROOT, INTERVAL);
                        user.queueCount = getNodeInnerData2UInt64(doc, ROOT, MAX_QUEUE);

                    }
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// ログアウト
        /// </summary>
        /// <returns>ログアウト成功し場合は Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Logout()
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                ps.Add(SESSION_ID, sessionId);
                XmlDocument doc = new XmlDocument();

                try
                {
                    // The session ID from Login goes in the form body. sessionId is not cleared
                    // afterwards, so it keeps the old value even after a successful logout.
                    res = restRequest(Method.POST, baseUrl + LOGOUT, ps, doc);
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                }
            }
            return res;
        }

        #endregion Tenant Account

        #region DataCabinet API

        /// <summary>
        /// オーダーを適用してメタ情報取得
        /// </summary>
        /// <param name="path">メタ情報取得の対象となるパスを指定する文字列</param>
        /// <param name="order">メタ情報取得の際の順序を指定する</param>
        /// <returns>メタ情報取得成功し場合になるとResponse.SUCCESS　を返す</returns>
        public DcoResponse.ResCode GetFolderInfo(string path, Order order)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            if (path == null)
            {
                throw new ArgumentNullException();
            }

            // The order is kept in a field because GetFolderInfo(path) reads it when building the
            // order parameter.
            this.order = order;
            res = GetFolderInfo(path);
            // Reset to NU afterwards, so a later GetFolderInfo(path) sorts by name ascending
            // unless an order is passed again. NU is also the field's initial value as the first
            // enum member.
            this.order = Order.NU;

            return res;
        }
        /// <summary>
        /// メタ情報取得
        /// </summary>
        /// <param name="path">メタ情報取得の対象となるパスを指定する文字列</param>
        /// <returns>メタ情報取得成功し場合になるとResponse.SUCCESS　を返す</returns>
        public DcoResponse.ResCode GetFolderInfo(string path)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            if (path == null)
            {
                throw new ArgumentNullException();
            }


            lock (syncObject)
            {
                // Cleared inside the lock before the request, so a failed listing leaves the list
                // empty rather than holding entries from the previous folder.
                folderList.Clear();

                NameValueCollection ps = new NameValueCollection();
                ps.Add(PATH, path);
                // The enum member name itself is the wire value, so Order.UD sends order=UD.
                ps.Add(ORDER, order.ToString());
                XmlDocument doc = new XmlDocument();

                try
                {
                    // Sent as a GET, so path and order travel in the query string taken from
                    // wc.QueryString.
                    res = restRequest(Method.GET, baseUrl + METADATA, ps, doc);
                    if (res == DcoResponse.ResCode.SUCCESS)
                    {
                        // Only a SUCCESS reply is parsed; any other code keeps the list empty.
                        paseFolderXML(doc);
                    }
                }
                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// XML paseFolderXML
        /// </summary>
          /// <param name="doc"></param>
        private void paseFolderXML(XmlDocument doc)
        {
            // Entry 0 describes the requested item itself, read with absolute paths such as
            // /response/result/info/name. If the reply lacks that element, the entry is still
            // added with empty and default values.
            folderList.Add(addElements(doc, RESULT_INFO));
            // //childInfoList/info finds child entries anywhere in the reply. For example, a
            // folder with two children yields three list entries in total.
            XmlNodeList ResponseData = doc.SelectNodes(ROOT + CHILDINFOLIST);

            for (int i = 0; i < ResponseData.Count; i++)
            {
                // DOT makes getPath build ./name and so on, so each field is read relative to the
                // child node rather than the whole document.
                folderList.Add(addElements(ResponseData[i], DOT));
            }
        }

        /// <summary>
        /// getPath
        /// </summary>
        /// <param name="aPath"></param>
        /// <param name="aName"></param>
        /// <returns></returns>
        private string getPath(string aPath, string aName)
        {
            StringBuilder sb = new StringBuilder();
            // Only the exact string // is joined without a separator. For example, // and
            // sessionID give //sessionID, . and name give ./name, and services with service gives
            // services/service.
            if (aPath.Equals(ROOT))
            {
                sb.Append(aPath);
                sb.Append(aName);

            }
            else
            {
                sb.Append(aPath);
                sb.Append(XML_DIR);
                sb.Append(aName);
            }
            return sb.ToString();
        }
        /// <summary>
        /// getNodeInnerText
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="aPath"></param>
        /// <param name="aName"></param>
        /// <returns></returns>
        private string getNodeInnerText(XmlNode aNode, string aPath, string aName)
        {
            XmlNode node = null;
            string res = string.Empty;
            // Any null argument or a missing node yields an empty string instead of null.
            if ((aNode != null) && (aPath != null) && aName != null)
            {
                String nodePath = getPath(aPath, aName);
                // SelectSingleNode returns the first match in document order, so an element name
                // that occurs more than once is read from its first occurrence.
                node = aNode.SelectSingleNode(nodePath);
                if (node != null)
                {
                    res = node.InnerText;
                }
            }
            return res;
        }

        /// <summary>
        /// getNodeInnerText2secondVer2
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="aPath"></param>
        /// <param name="aName"></param>
        /// <returns></returns>
        private bool getNodeInnerData2bool(XmlNode aNode, string aPath, string aName)
        {
            XmlNode node = null;
            bool res = false;
            if ((aNode != null) && (aPath != null) && aName != null)
            {
                String nodePath = getPath(aPath, aName);
                node = aNode.SelectSingleNode(nodePath);
                if (node != null)
                {
                    try
                    {
                        // Convert.ToBoolean accepts True or False in any letter case, ignoring
                        // surrounding white space. Other text, such as 1 or an empty string,
                        // raises FormatException and leaves false.
                        res = Convert.ToBoolean(node.InnerText);
                    }
                    catch (FormatException)
                    {
                        //do nothing
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// getNodeInnerText2secondVer2
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="aPath"></param>
        /// <param name="aName"></param>
        /// <returns></returns>
        private System.DateTime getNodeInnerData2Datetime(XmlNode aNode, string aPath, string aName, string format)
        {
            XmlNode node = null;
            // Fallback returned when the element is missing, empty or not in the expected format.
            // It is returned as is, with no separate flag telling it apart from a parsed value.
            System.DateTime res = new System.DateTime(1983, 12, 04, 11, 11, 11);
            if ((aNode != null) && (aPath != null) && aName != null)
            {
                String nodePath = getPath(aPath, aName);
                node = aNode.SelectSingleNode(nodePath);
                // Empty text is skipped here, so it goes straight to the fallback without an
                // exception from ParseExact.
                if ((node != null) && (node.InnerText != string.Empty))
                {
                    try
                    {
                        // The "/" and ":" in "yyyy/MM/dd HH:mm:ss" are culture separators, so the
                        // invariant culture keeps them as the server writes them.
                        res = DateTime.ParseExact(node.InnerText, format, CultureInfo.InvariantCulture);
                    }
                    //無効な文字フォーマット
                    catch (FormatException)
                    {
                        //do nothing
                    }
                        //nullが渡された場合
                    catch (ArgumentNullException)
                    {
                        //do nothing
                    }
                }

            }
            return res;
        }

        /// <summary>
        /// getNodeInnerText2secondVer3
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="aPath"></param>
        /// <param name="aName"></param>
        /// <returns></returns>
        private ulong getNodeInnerData2UInt64(XmlNode aNode, string aPath, string aName)
        {
            XmlNode node = null;
            ulong res = 0;
            if ((aNode != null) && (aPath != null) && aName != null)
            {
                String nodePath = getPath(aPath, aName);
                node = aNode.SelectSingleNode(nodePath);
                if ((node != null) && (node.InnerText != string.Empty))
                {
                    try
                    {
                        // Parses with the current culture. A negative value such as -1 raises
                        // OverflowException and text such as 12a raises FormatException; both
                        // leave 0.
                        res = Convert.ToUInt64(node.InnerText);
                    }
                    //数値の形式でない
                    catch (FormatException)
                    {
                        //do nothing
                    }
             
                    catch (OverflowException)
                    {
                        //do nothing
                    }
                }

            }
            return res;
        }

        /// <summary>
        /// addElements
        /// </summary>
        /// <param name="node"></param>
        /// <param name="nodePath"></param>
        /// <returns></returns>
        private Folder addElements(XmlNode node, string nodePath)
        {
            // Each field is read independently and fails soft. A partly filled info element still
            // produces a Folder, with empty strings, false, 0 or the fallback date for the missing
            // parts.
            Folder folder = new Folder();
            //ファイル名
            folder.name = getNodeInnerText(node, nodePath, NAME);
            //ファイルタイプ
            folder.isFolder = getNodeInnerData2bool(node, nodePath, IS_FOLDER);
            //登録者
            folder.registant = getNodeInnerText(node, nodePath, REGIST);
            //登録時間
            folder.registDateTime = getNodeInnerData2Datetime(node, nodePath, REGIST_TIME, DATETIME_FORMAT);
            //更新時間
            folder.updateDateTime = getNodeInnerData2Datetime(node, nodePath, UPDATE_TIME, DATETIME_FORMAT);
            //全社共有フォルダ
            folder.inShareFolder = getNodeInnerData2bool(node, nodePath, SHARED_FOLDER);
            //サイズ
            folder.size = getNodeInnerData2UInt64(node, nodePath, SIZE);
            //権限
            //削除
            folder.deleteUser = getNodeInnerData2bool(node, nodePath, DELETEUSER);
            //読み取り
            folder.readOnly = getNodeInnerData2bool(node, nodePath, READONLY);
            //印刷可
            folder.canPrint = getNodeInnerData2bool(node, nodePath, PRN_INFO);
            //ネット印刷可
            folder.canNetPrint = getNodeInnerData2bool(node, nodePath, NET_PRN);
            return folder;
        }

        /// <summary>
        /// フォルダ作成
        /// </summary>
        /// <param name="parent">作成するフォルダの親ディレクトリのパス名を指定する文字列</param>
        /// <param name="name">作成するフォルダの名前を指定する文字列</param>
        /// <returns>フォルダ作成成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode MakeFolder(string parent, string name)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            //引数チェック
            if (parent == null || name == null)
            {
                throw new ArgumentNullException();
            }

            lock (syncObject)
            {


                NameValueCollection ps = new NameValueCollection();
                ps.Add(PATH, parent);
                ps.Add(NAME, name);
                XmlDocument doc = new XmlDocument();

                try
                {
                    // The parent goes as path and the new folder's name as name, both in a POST
                    // form body. No sessionID field is added, unlike Delete and the transfers.
                    res = restRequest(Method.POST, baseUrl + "Makefolder", ps, doc);
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// 名前変更
        /// </summary>
        /// <param name="path">名前変更対象のパスを指定する文字列</param>
        /// <param name="name">新しい名前を指定する文字列</param>
        /// <returns>名前変更成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Rename(string path, string name)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            if (path == null || name == null)
            {
                throw new ArgumentNullException();
            }
            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                ps.Add(PATH, path);
                ps.Add(NAME, name);
                XmlDocument doc = new XmlDocument();

                try
                {
                    // path names the item to rename and name carries only its new name, both sent
                    // as POST form fields.
                    res = restRequest(Method.POST, baseUrl + "rename", ps, doc);
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }
            return res;
        }

        /// <summary>
        /// 削除
        /// </summary>
        /// <param name="path">削除対象のディレクトリ、またはファイルのパスを指定する文字列</param>
        /// <returns>削除成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Delete(string path)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;
            if (path == null)
            {
                throw new ArgumentNullException();

            }

            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                // Delete, Logout, Download and Upload are the calls that add the session ID from
                // Login as an explicit field.
                ps.Add(SESSION_ID, sessionId);
                ps.Add(PATH, path);
                XmlDocument doc = new XmlDocument();

                try
                {
                    res = restRequest(Method.POST, baseUrl + "delete", ps, doc);
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    wc.Dispose();
                }
            }

            return res;
        }

        /// <summary>
        /// サムネイルダウンロード
        /// </summary>
        /// <param name="path">ダウンロードされるファイルのパスを指定する文字列</param>
        /// <param name="saveFileName">ダウンロードされたファイルを保存する場所を指定する文字列</param>
        /// <param name="thumbnail">サムネイルのサイズ</param>
        /// <returns>サムネイルダウンロード成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode ThumbnailDownload(string path, string saveFileName, Thumbnail thumbnail)
        {
            //引数チェック
            if (path == null || saveFileName == null)
            {
                throw new ArgumentNullException();
            }
            // isFile false makes Download add the size field and use the thumbnail endpoint.
            return Download(path, saveFileName, false, thumbnail);
        }
        /// <summary>
        /// ファイルダウンロード
        /// </summary>
        /// <param name="path">ダウンロードされるファイルのパスを指定する文字列</param>
        /// <param name="saveFileName">ダウンロードされたファイルを保存する場所を指定する文字列</param>
        /// <returns>ファイルダウンロード成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode FileDownload(string path, string saveFileName)
        {
            //引数チェック
            if (path == null || saveFileName == null)
            {
                throw new ArgumentNullException();
            }
            // The Thumbnail argument is ignored when isFile is true, because no size field is
            // added for whole files.
            return Download(path, saveFileName, true, Thumbnail.S);
        }
        
        /// <summary>
        /// ダウンロードを使った外部メソッド
        /// </summary>
        /// <param name="path"></param>
        /// <param name="saveFileName"></param>
        /// <param name="isFile"></param>
        /// <param name="thumbnail"></param>
        /// <returns></returns>
        private DcoResponse.ResCode Download(string path, string saveFileName, bool isFile, Thumbnail thumbnail)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            //LOCK作ることで、別の処理ができなくなる
            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                //セッションIDの要素
                ps.Add(SESSION_ID, sessionId);
                //ファイルのパス情報
                ps.Add(PATH, path);
                //サイズ取得のタイプをチェックしている
                if (!isFile)
                {
                    // Thumbnail.THUMBNAIL equals M, so it takes the M case. S and any value
                    // outside the enum fall to the default and request S.
                    switch (thumbnail)
                    {
                        case Thumbnail.M:
                            ps.Add(SIZE, SIZE_M);
                            break;
                        case Thumbnail.L:
                            ps.Add(SIZE, SIZE_L);
                            break;
                        default:
                            ps.Add(SIZE, SIZE_S);
                            break;
                    }
                }

                // The query string on wc carries sessionID, path and size, since DownloadFile
                // issues a GET without a body.
                wc.QueryString = ps;
                try
                {
                    if (isFile)
                    {
                        // DownloadFile writes the reply body to saveFileName, creating the file or
                        // overwriting an existing one.
                        restDownloadRequest(baseUrl + DL_FILE, ps, saveFileName);
                    }
                    else
                    {
                        restDownloadRequest(baseUrl + DL_THUMBNAIL, ps, saveFileName);
                    }

                    // retCode was set by restDownloadRequest from the HTTP status. If the transfer
                    // throws instead, the catch arms below decide the code.
                    res = retCode;
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                }
            }

            return res;
        }

        private void restDownloadRequest(string path, NameValueCollection ps, string saveFileName)
        {
            Uri uri = new Uri(path);
            // Synchronous: the call returns only after the whole body is saved. A transport or
            // HTTP failure surfaces as a WebException, which Download maps to E_CONNECTION.
            wc.DownloadFile(uri, saveFileName);
            HttpStatusCode statusCode = ((System.Net.HttpWebResponse)wc.Response).StatusCode;
            // Maps the response status to a result code; for example, 200 gives SUCCESS, 404 gives
            // RE_OBJECT and 412 gives RE_HTTPMETHOD. Any status not listed, including other 2xx
            // codes, gives E_CONNECTION.
            switch (statusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    retCode = DcoResponse.ResCode.SUCCESS;
                    break;
                case System.Net.HttpStatusCode.BadRequest:
                    retCode = DcoResponse.ResCode.RE_PARAM;
                    break;
                case System.Net.HttpStatusCode.Unauthorized:
                    retCode = DcoResponse.ResCode.RE_AUTH_PARAM;
                    break;
                case System.Net.HttpStatusCode.Forbidden:
                    retCode = DcoResponse.ResCode.RE_OBJECT_ADMIN;
                    break;
                case System.Net.HttpStatusCode.NotFound:
                    retCode = DcoResponse.ResCode.RE_OBJECT;
                    break;
                case System.Net.HttpStatusCode.RequestTimeout:
                    retCode = DcoResponse.ResCode.RE_SESSION_TIMEOUT;
                    break;
                //メソッドが使えないときは
                case HttpStatusCode.PreconditionFailed:
                    retCode = DcoResponse.ResCode.RE_HTTPMETHOD;
                    break;
                case System.Net.HttpStatusCode.InternalServerError:
                    retCode = DcoResponse.ResCode.RE_PUBLIC_EXCEPTION;
                    break;
                default:
                    retCode = DcoResponse.ResCode.E_CONNECTION;
                    break;
            };
        }
        private void restDownloadRequestAsync(string path, NameValueCollection ps, string saveFileName)
        {
            Uri uri = new Uri(path);
            // E_PROGRESS marks the transfer as pending. The loop below waits until wcFileCompleted
            // writes a final code.
            retCode = DcoResponse.ResCode.E_PROGRESS;
            // Cleared before starting, so a cancel request left from an earlier transfer does not
            // stop this one.
            CancelFlag = false;
            wc.DownloadFileAsync(uri, saveFileName);
            // Polls every 500 ms, so the call blocks its thread and returns up to half a second
            // after completion. The completion event has to be raised on another thread for this
            // loop to end.
            while (retCode == DcoResponse.ResCode.E_PROGRESS)
            {
                System.Threading.Thread.Sleep(500);
            }
        }
        private void wcFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            int statusCode = (int)((HttpWebResponse)wc.Response).StatusCode;

            // Checks run in order: an error gives E_SYSTEM, then cancellation gives E_CANCELLDED.
            // Only an error-free, uncancelled transfer with status 200 gives SUCCESS; any other
            // status gives E_CONNECTION.
            if (e.Error != null)
            {
                retCode = DcoResponse.ResCode.E_SYSTEM;
            }
            else if (e.Cancelled == true)
            {
                retCode = DcoResponse.ResCode.E_CANCELLDED;
            }
            else if (statusCode == 200)
            {
                retCode = DcoResponse.ResCode.SUCCESS;
            }
            else
            {
                retCode = DcoResponse.ResCode.E_CONNECTION;
            }
            wc.Dispose();
        }
        private void wcDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // The counters are copied on every progress event, so a caller on another thread can
            // poll the properties while the transfer runs.
            ProgressPercentage = e.ProgressPercentage;
            TotalBytesToReceive = e.TotalBytesToReceive;
            BytesReceived = e.BytesReceived;
            // CancelFlag is only a request. It takes effect at the next progress event, where
            // CancelAsync ends the transfer, and wcFileCompleted then reports E_CANCELLDED.
            if (CancelFlag == true)
            {
                if (wc != null)
                {
                    wc.CancelAsync();
                }
            }
        }

        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="path">ファイルの保存先</param>
        /// <param name="localFilePath">アップロードするローカルファイル</param>
        /// <param name="update">サーバに既にファイルがある時の処理</param>
        /// <returns>アップロード成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Upload(string path, string localFilePath, string update)         
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;
            //引数チェック
            if (path == null || localFilePath == null || update == null)
            {
                throw new ArgumentNullException();

            }
            // Passing null as the upload name makes the four-argument overload fall back to the
            // local file's name, so C:\docs\a.pdf is stored as a.pdf.
            try
            {
                //UPロード（wwwの方に話を渡す)：引数チャックは勝手にやってくれるので呼ぶ時にやるように変更
                res = Upload(path, localFilePath, null, update);
            }
            catch (ArgumentException)
            {
                // Argument exceptions reach the caller unchanged. The overload turns other
                // failures into codes itself.
                throw;
            }
            return res;
        }
        /// <summary>
        /// アップロード
        /// </summary>
        /// <param name="path">ファイルの保存先</param>
        /// <param name="localFilePath">アップロードするローカルファイル</param>
        /// <param name="uploadFileName">アップロードファイル名</param>
        /// <param name="update">サーバに既にファイルがある時の処理</param>
        /// <returns>アップロード成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Upload(string path, string localFilePath, string uploadFileName, string update)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;
            string fileName = string.Empty;

            //UPロード
            //引数チェック
            if (path == null || localFilePath == null || update == null)
            {
                throw new ArgumentNullException();

            }
            // A non-empty uploadFileName overrides the stored name; null or empty falls back to
            // Path.GetFileName(localFilePath).
            if (!String.IsNullOrEmpty(uploadFileName))
            {
                fileName = uploadFileName;
            }
            else
            {
                fileName = System.IO.Path.GetFileName(localFilePath);
            }

            lock (syncObject)
            {
                XmlDocument doc = new XmlDocument();
                NameValueCollection ps = new NameValueCollection();
                ps.Add(SESSION_ID, sessionId);
                ps.Add(PATH, path);
                // update is passed through unchanged as the rule for a file that already exists on
                // the server; this method does not check its value.
                ps.Add(UPDATE, update);

                try
                {
                    // Uses its own HttpWebRequest rather than wc, but still runs under syncObject.
                    // A missing local file throws from File.Open and ends as E_SYSTEM below.
                    res = restUploadRequest(baseUrl + "UploadFile", ps, localFilePath, doc, fileName);
                }
                    //リロードの例外
                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }
                //コンテンツがnull
                catch (ArgumentNullException)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                //その他
                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                }
            }
            return res;
        }
        /// <summary>
        /// アップロードリクエスト
        /// </summary>
        /// <param name="path"></param>
        /// <param name="ps"></param>
        /// <param name="localFilePath"></param>
        /// <param name="doc"></param>
        /// <param name="uploadFileName"></param>
        /// <returns></returns>
        private DcoResponse.ResCode restUploadRequest(string path, NameValueCollection ps, string localFilePath, XmlDocument doc, string uploadFileName)
        {
            // Starts at SUCCESS. UploadFiles changes it only when the file exceeds MAX_FILE_SIZE;
            // otherwise the reply's retCode decides.
            DcoResponse.ResCode res = DcoResponse.ResCode.SUCCESS;


            UploadFile[] files;
            String fileName = string.Empty;
            //uri,パラメータ,ファイル名（ローカルのフルパス）
            if (path == null || ps == null || localFilePath == null || doc == null)
            {
                throw new ArgumentNullException();
            }
            //UploadFileName
            if (!String.IsNullOrEmpty(uploadFileName))
            {
                fileName = uploadFileName;
            }
            else
            {
                fileName = Path.GetFileName(localFilePath);
            }
            // FileShare.None keeps others from opening the file while it is sent, so its length
            // stays the one counted into ContentLength. The using block closes the file on every
            // path.
            using (Stream file = File.Open(localFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                files = new[] { new UploadFile {
					Name = DEF_FILENAME,
					Filename = fileName,
					ContentType = CT_OCTET,
					Stream = file 
				} 
				};
                // On RE_FILESIZE this returns null without sending anything, and the check below
                // skips decoding.
                Byte[] responseData = UploadFiles(path, files, ps, ref res);
                
                try
                {
                    if (res == DcoResponse.ResCode.SUCCESS)
                    {
                        // The reply text is kept in response_body, readable through Response,
                        // before it is parsed.
                        response_body = Encoding.UTF8.GetString(responseData);
                        doc.LoadXml(response_body);
                        XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(doc.NameTable);
                        namespaceMgr.AddNamespace("dco", ns);
                        res = getResCode(doc);
                    }
                }
                //指定したファイルが存在しない
                catch (ArgumentException)
                {
                    // An ArgumentException while decoding or parsing ends as E_SYSTEM. An
                    // XmlException from malformed XML propagates to Upload, which also returns
                    // E_SYSTEM.
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
            }
            return res;
        }

        /// <summary>
        /// getResCode
        /// </summary>
        /// <param name="aDoc"></param>
        /// <returns></returns>
        public DcoResponse.ResCode getResCode(XmlDocument aDoc)
        {
            // Stays RE_ETC when the document is null, has no retCode element, or holds text that
            // is not an integer.
            DcoResponse.ResCode res = DcoResponse.ResCode.RE_ETC;
            if (aDoc != null)
            {
                // //retCode takes the first retCode element found anywhere in the reply.
                XmlNode RetCodeData = aDoc.SelectSingleNode(RETCODE);
                if (RetCodeData != null)
                {
                    try
                    {
                        // DcoResponse.getResCode turns the integer into an enum member.
                        res = DcoResponse.getResCode(Convert.ToInt32(RetCodeData.InnerText));
                    }
                    //返事コードが整数じゃないから
                    catch (FormatException)
                    {
                        //do nothing
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// アップロードの際の外部から呼ばれるメソッド
        /// </summary>
        /// <param name="address"></param>
        /// <param name="files"></param>
        /// <param name="values"></param>
        /// <param name="res"></param>
        /// <returns></returns>
        private byte[] UploadFiles(string address, IEnumerable<UploadFile> files, NameValueCollection values, ref DcoResponse.ResCode res)
        {
            // Built directly on HttpWebRequest so the body can be streamed with a fixed length.
            // The shared cookie container goes with it.
            var request = (HttpWebRequest)WebRequest.Create(address);
            request.Method = M_POST;
            request.CookieContainer = cookie;

            // The boundary is 27 dashes plus the current tick count in hexadecimal, so it changes
            // from call to call.
            var boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x", NumberFormatInfo.InvariantInfo);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // The header names the boundary without a prefix. In the body, each part opens with --
            // plus that boundary, and the body closes with the same line followed by another --.
            boundary = BOUNDARY_CODE1 + boundary;

            // The first pass counts the exact byte length of the body that the second pass writes.
            // With AllowWriteStreamBuffering off, ContentLength must be set before writing and
            // must match the bytes actually sent.
            long length = 0;

            foreach (string key in values.Keys)
            {
                // With a two-byte NewLine, the field path=/a costs its boundary line, 47 bytes of
                // Content-Disposition header including the blank line, and 4 bytes of value with
                // its line break.
                length += Encoding.ASCII.GetBytes(boundary + Environment.NewLine).Length;
                length += Encoding.ASCII.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", key, Environment.NewLine)).Length;
                // Values count as UTF-8 bytes, not characters, so a non-ASCII value such as é adds
                // 2 bytes. The write pass must use the same encoding for every piece it counts.
                length += Encoding.UTF8.GetBytes(values[key] + Environment.NewLine).Length;
            }
            foreach (var file in files)
            {
                length += Encoding.ASCII.GetBytes(boundary + Environment.NewLine).Length;
                // The file header is counted as UTF-8, so a non-ASCII file name is measured the
                // way it is written below.
                length += Encoding.UTF8.GetBytes(string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", file.Name, file.Filename, Environment.NewLine)).Length;
                length += Encoding.ASCII.GetBytes(string.Format("Content-Type: {0}{1}{1}", file.ContentType, Environment.NewLine)).Length;
                length += file.Stream.Length;
                // MAX_FILE_SIZE is 200 × 1024 × 1024 = 209,715,200 bytes. A file of exactly that
                // size passes, while one byte more returns null with RE_FILESIZE before the
                // request stream is opened, so nothing is sent.
                if (file.Stream.Length > MAX_FILE_SIZE)
                {
                    res = DcoResponse.ResCode.RE_FILESIZE;
                    return null;

                }
                // Each file part ends with a line break before the next boundary.
                length += Encoding.ASCII.GetBytes(Environment.NewLine).Length;
            }
            // The closing delimiter is the boundary plus --, with no trailing line break, counted
            // exactly as it is written at the end.
            length += Encoding.ASCII.GetBytes(boundary + BOUNDARY_CODE1).Length;
            request.AllowWriteStreamBuffering = false;
            // The timeout is in milliseconds, so 200000 is 200 seconds.
            request.Timeout = 200000;
            request.ContentLength = length;
            // Same proxy choice as Login: the system proxy when UseSystemProxy is set, otherwise
            // the ProxyEx itself. With no proxy, the request keeps its default.
            if (proxy != null)
            {
                if (proxy.UseSystemProxy == true)
                {
                    request.Proxy = WebRequest.GetSystemWebProxy();
                }
                else
                {
                    request.Proxy = proxy;
                }
            }
            // Writes the parts in the same order and with the same encodings as the counting pass
            // above, so the byte total matches ContentLength.
            using (Stream requestStream = request.GetRequestStream())
            {
                foreach (string key in values.Keys)
                {
                    Byte[] buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    requestStream.Write(buffer, 0, buffer.Length);
                    buffer = Encoding.ASCII.GetBytes(String.Format("Content-Disposition: form-data; name=\"{0}\"{1}{1}", key, Environment.NewLine));
                    requestStream.Write(buffer, 0, buffer.Length);
                    buffer = Encoding.UTF8.GetBytes(values[key] + Environment.NewLine);
                    requestStream.Write(buffer, 0, buffer.Length);
                }
                foreach (UploadFile file in files)
                {
                    Byte[] buffer = Encoding.ASCII.GetBytes(boundary + Environment.NewLine);
                    requestStream.Write(buffer, 0, buffer.Length);
                    buffer = Encoding.UTF8.GetBytes(String.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", file.Name, file.Filename, Environment.NewLine));
                    requestStream.Write(buffer, 0, buffer.Length);
                    buffer = Encoding.ASCII.GetBytes(String.Format("Content-Type: {0}{1}{1}", file.ContentType, Environment.NewLine));
                    requestStream.Write(buffer, 0, buffer.Length);
                    // Copies the file in 1,048,576-byte chunks, so a file up to the size limit is
                    // never held in memory whole. Read returning 0 ends the copy.
                    int bufferSize = 1048576; //1MB
                    Byte[] fileBuffer = new byte[bufferSize];
                    int count;
                    while ((count = file.Stream.Read(fileBuffer, 0, bufferSize)) > 0)
                    {
                        requestStream.Write(fileBuffer, 0, count);
                    }
                    buffer = Encoding.ASCII.GetBytes(Environment.NewLine);
                    requestStream.Write(buffer, 0, buffer.Length);

                }

                var endBoundaryBytes = Encoding.ASCII.GetBytes(boundary + BOUNDARY_CODE1);
                requestStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
            }
            // A failing HTTP status surfaces here as a WebException, which Upload turns into
            // E_CONNECTION.
            using (var response = request.GetResponse())
            {
                using (var stream = response.GetResponseStream())
                {
                    using (var ms = new MemoryStream())
                    {
                        // The reply is read into memory in 4096-byte pieces and returned whole for
                        // restUploadRequest to decode.
                        int bufferSize = 4096;
                        var buffer = new byte[bufferSize];
                        int count;
                        while ((count = stream.Read(buffer, 0, bufferSize)) > 0)
                        {
                            ms.Write(buffer, 0, count);
                        }
                        return ms.ToArray();
                    }
                }
            }
        }
        #endregion DataCabinet API

        #region Private API

        /// <summary>
        /// 移動またはコピー
        /// </summary>
        /// <param name="from">移動元／コピー元</param>
        /// <param name="to">移動先／コピー先</param>
        /// <returns>移動またはコピー成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Move(string from, string to)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            //引数チェック
            if (from == null || to == null)
            {
                throw new ArgumentNullException();

            }
            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                ps.Add(FROM, from);
                ps.Add(TO, to);
                XmlDocument doc = new XmlDocument();

                try
                {
                    // from and to are sent as POST form fields, with no sessionID field.
                    res = restRequest(Method.POST, baseUrl + MOVE, ps, doc);
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }
                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// メンテナンス情報取得
        /// </summary>
        /// <param name="URI">取得URI</param>
        /// <returns>取得成功ならば、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode GetMaintenanceInfo(string URI)
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;
            string Uri = null;

            //引数がnullならば既定のURIを使う
            if (URI != null)
            {
                Uri = URI;
            }
            else
            {
                // null selects serverInfoUri, which follows setAccessUri and the DCO_SERVER
                // override.
                Uri = serverInfoUri;
            }
            // IsMaintenance calls this method while a restRequest caller already holds syncObject.
            // A C# lock is re-entrant on the same thread, so the nested call does not block.
            lock (syncObject)
            {

                XmlDocument doc = new XmlDocument();
                try
                {
                    NameValueCollection ps = new NameValueCollection();

                    //テキトーに送ってXML受け取るからpathは渡す
                    if (!getServerInfo(Uri, ps, doc))
                    {
                        // Any failure to download or parse the document, including a WebException
                        // swallowed by getServerInfo, is reported as E_SEVER_MAINTENANCE, and
                        // MainteDoc is cleared.
                        res = DcoResponse.ResCode.E_SEVER_MAINTENANCE;
                        mainteDoc = null;
                    }
                    else
                    {
                        // The fresh document replaces MainteDoc only on success; IsMaintenance
                        // reads it right after this returns.
                        MainteDoc = doc;
                        res = DcoResponse.ResCode.SUCCESS;
                    }
                }
                    //wwwからのExceptionまとめ送る
                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }
                //メソッドは叩けなかったが通信自体は切れていない
                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
            }
            return res;
        }

        /// <summary>
        /// テナント情報を取得
        /// </summary>
        /// <returns>取得成功、又は当APIを呼び出すと同テナントの他ユーザーが影響を受ける場合に、Response.SUCCESS　を返す</returns>
        public DcoResponse.ResCode Capacity()
        {
            DcoResponse.ResCode res = DcoResponse.ResCode.E_SYSTEM;

            lock (syncObject)
            {
                NameValueCollection ps = new NameValueCollection();
                XmlDocument doc = new XmlDocument();

                try
                {
                    // A GET with no fields. The capacity and used elements are then read from
                    // anywhere in the reply.
                    res = restRequest(Method.GET, baseUrl + CAPACITY, ps, doc);
                    if (res == DcoResponse.ResCode.SUCCESS)
                    {
                        // Tenant must be set beforehand; if it is null, the NullReferenceException
                        // here is caught below as E_SYSTEM. Missing or invalid numbers store 0.
                        Tenant.Capacity = getNodeInnerData2UInt64(doc, ROOT, CAPACITY);
                        Tenant.Used = getNodeInnerData2UInt64(doc, ROOT, USED);
                    }
                }

                catch (WebException)
                {
                    res = DcoResponse.ResCode.E_CONNECTION;
                }

                catch (Exception)
                {
                    res = DcoResponse.ResCode.E_SYSTEM;
                }
                finally
                {
                    if (wc != null)
                    {
                        wc.Dispose();
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// getXmlDocument
        /// </summary>
        /// <param name="resData"></param>
        /// <param name="aDoc"></param>
        /// <returns></returns>
        private bool getXmlDocument(Byte[] resData, XmlDocument aDoc)
        {
            // Returns false for a null array or document. On success, aDoc holds the parsed reply.
            bool res = false;
            if ((resData != null) && (aDoc != null))
            {
                try
                {
                    // The bytes are decoded as UTF-8, whatever the response headers declare.
                    string body = Encoding.UTF8.GetString(resData);
                    // LoadXml replaces any earlier content of aDoc. An XmlException from malformed
                    // text is not among the catches below and propagates to the caller.
                    aDoc.LoadXml(body);
                    res = true;
                }
                //文字列が存在していない
                catch (ArgumentException)
                {
                    //do nonthing
                }
                catch (NotSupportedException)
                {
                    //do nonthing
                }
                catch (System.Xml.XPath.XPathException)
                {
                    //do nonthing
                }
            }
            return res;
        }

        /// <summary>
        /// getServerInfo
        /// </summary>
        /// <param name="path"></param>
        /// <param name="ps"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private bool getServerInfo(string path, NameValueCollection ps, XmlDocument doc)
        {
            bool res = false;
            //引数チェック
            if (path == null || ps == null || doc == null)
            {
                throw new ArgumentException();
            }

            try
            {
                // The supplied collection replaces wc's query string, so with an empty one no
                // fields from an earlier call are appended.
                wc.QueryString = ps;
                Byte[] resData = wc.DownloadData(path);
                if (resData != null)
                {
                    res = getXmlDocument(resData, doc);
                }
                
            }
            catch (WebException)
            {
                //do nothing
            }
            //URIに相対（??）で関して指定できない
            catch (NotSupportedException)
            {
                //do nothing
            }
            catch (System.Xml.XPath.XPathException)
            {
                //do nothing
            }
            // False covers a failed download, an unsupported URI, or a body that could not be
            // loaded; the result does not tell these reasons apart.
            return res;
        }

        /// <summary>
        /// restRequest
        /// </summary>
        /// <param name="method"></param>
        /// <param name="path"></param>
        /// <param name="ps"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        private DcoResponse.ResCode restRequest(Method method, string path, NameValueCollection ps, XmlDocument doc)
        {
            // Starts at E_CONNECTION. A reply that cannot be loaded as a document, or a
            // WebException other than a protocol error, ends with this code.
            DcoResponse.ResCode res = DcoResponse.ResCode.E_CONNECTION;

            //引数チェック
            if (path == null || ps == null || doc == null)
            {
                throw new ArgumentException();
            }

            try
            {
                //通信の前半部分
                Byte[] responseData;

                //分岐してダウンロード・アップロード開始
                if (method == Method.POST)
                {
                    // POST sends the parameters as a form body. GET below sends them as a query
                    // string on the shared client, so an empty one is set here first.
                    wc.QueryString = new NameValueCollection();
                    // UploadValues POSTs the fields as an application/x-www-form-urlencoded body
                    // and returns the reply bytes.
                    responseData = wc.UploadValues(path, ps);
                }
                else
                {
                    wc.QueryString = ps;
                    // DownloadData issues a GET with ps appended as the query string.
                    responseData = wc.DownloadData(path);
                }
                if (getXmlDocument(responseData, doc) == true)
                {
                    XmlNamespaceManager namespaceMgr = new XmlNamespaceManager(doc.NameTable);
                    namespaceMgr.AddNamespace("dco", ns);
                    // The code comes from the reply's retCode element, so a reply with HTTP status
                    // 200 can still carry an error code.
                    res = getResCode(doc);
                }

            }


            catch (WebException ex)
            {
                // A protocol error means the server answered with a failing HTTP status. The
                // maintenance document then decides between E_SEVER_MAINTENANCE and RE_ETC, while
                // timeouts and connection failures keep E_CONNECTION.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    //メンテナンス中かどうかを確認する
                    try
                    {
                        // Issues a second request from inside the caller's lock, and replaces
                        // DcoResponse.MainteInfo whatever the outcome.
                        if (IsMaintenance())
                        {
                            res = DcoResponse.ResCode.E_SEVER_MAINTENANCE;
                        }
                        else
                        {
                            res = DcoResponse.ResCode.RE_ETC;
                        }
                    }
                    catch
                    {
                        // Any failure during the maintenance check is treated as no maintenance.
                        res = DcoResponse.ResCode.RE_ETC;
                    }
                }
            }

                //メソッドがUploadで使われてて、nullの場合
            catch (NotSupportedException)
            {
                // The exception is rethrown, so the caller's catch arm decides the final code,
                // which is E_SYSTEM in the methods that call restRequest.
                res = DcoResponse.ResCode.RE_PUBLIC_EXCEPTION;
                throw;
            }
            catch (System.Xml.XPath.XPathException)
            {
                throw;
            }
            return res;
        }



        /// <summary>
        /// メンテナンスか調べる
        /// </summary>
        /// <returns></returns>
        private Boolean IsMaintenance()
        {
            // Refreshes MainteDoc from the default service-info address. If that fails, the method
            // reports no maintenance.
            if (GetMaintenanceInfo(null) == DcoResponse.ResCode.SUCCESS)
            {
                // services/service is relative to the document node, so it matches service
                // elements directly under a root element named services.
                string serviceXPath = getPath(SERVICES, SERVICE);
                XmlNodeList list = MainteDoc.SelectNodes(serviceXPath);
                foreach (XmlElement ele in list)
                {
                    if (ele != null)
                    {
                        string type = null;
                        string status = null;

                        type = ele.GetAttribute(TYPE);
                        // Only entries whose type attribute is office are considered. GetAttribute
                        // returns an empty string when the attribute is absent, and that never
                        // matches.
                        if (type == OFFICE)
                        {
                            status = ele.GetAttribute(STATUS);
                            // Both the maintenance and emergency statuses count. The first
                            // matching office entry wins, and the method returns there.
                            if (status == ATTRIBUTE_MAINTENANCE || status == ATTRIBUTE_EMERGENCY)
                            {
                                // MainteInfo is reached through the type name, so it is shared by
                                // every DcoAccess instance. The window comes from the time/from
                                // and time/to children. In MAINTENANCE_DATETIME_FORMAT, +09:00 is
                                // matched as literal text and not applied, so the DateTime keeps
                                // the clock time as written.
                                DcoResponse.MainteInfo = new DcoResponse.MaintenanceInfo
                                {
                                    maintenanceTimeFrom = getNodeInnerData2Datetime(ele, MAINTENANCE_SERVICE_TIME, FROM, MAINTENANCE_DATETIME_FORMAT),
                                    maintenanceTimeTo = getNodeInnerData2Datetime(ele, MAINTENANCE_SERVICE_TIME, TO, MAINTENANCE_DATETIME_FORMAT)
                                };
                                return true;
                            }
                        }
                    }
                }
            }
            // Without a match, the info is reset to a default MaintenanceInfo, so window times
            // from an earlier check do not linger.
            DcoResponse.MainteInfo = new DcoResponse.MaintenanceInfo();
            return false;
        }

        /// <summary>
        ///　サーバのURI切り替え
        /// </summary>
        /// <remarks>サーバURIは次の２種類、SDKでデバック・リリース用の切り替えが可能です</remarks>
        /// <param name="point">SDKの初期化用</param>
        /// <remarks>ServerAccessPointのpointはDebug・Releaseのタイプを参照</remarks>
        public void setAccessUri(ServerAccessPoint point)
        {
            // TOF20 equals Release and so takes that case. Any value outside the enum falls to
            // default and selects the debug endpoints.
            switch (point)
            {
                case ServerAccessPoint.Debug:
                    serverUri = DEF_URI_DEBUG;
                    serverInfoUri = DEF_SRVINFO_URI_DEBUG;
                    break;
                case ServerAccessPoint.Release:
                    serverUri = DEF_URI;
                    serverInfoUri = DEF_SRVINFO_URI;
                    break;
                default:
                    serverUri = DEF_URI_DEBUG;
                    serverInfoUri = DEF_SRVINFO_URI_DEBUG;
                    break;
            }
            // Both addresses go through serverAddress, so DCO_SERVER overrides the host for both
            // endpoints whichever point is chosen.
            serverUri = serverAddress(serverUri);
            serverInfoUri = serverAddress(serverInfoUri);
            // Only baseUrl is rebuilt here. serverInfoUri is read later, when GetMaintenanceInfo
            // is called with null.
            setUri(serverUri);
        }

        /// <summary>
        /// 環境変数 DCO_SERVER (例 "http://127.0.0.1:8080/") が設定されていれば、
        /// 既定アドレスのスキーム・ホスト・ポートをその値に置き換える。未設定なら既定アドレスのまま。
        /// </summary>
        /// <param name="uri">既定アドレス</param>
        /// <returns>接続先アドレス</returns>
        private static string serverAddress(string uri)
        {
            // Read on every call, so a change to the variable affects later setAccessUri calls.
            // The method is static because the two field initializers call it once per instance,
            // before any constructor body runs.
            string server = Environment.GetEnvironmentVariable("DCO_SERVER");
            if (string.IsNullOrEmpty(server))
            {
                return uri;
            }
            // Joining a base Uri with a path that starts with a slash keeps the override's scheme,
            // host and port and takes the whole path from the default, so the REST path stays the
            // same. The override must be an absolute URI, or the Uri constructor throws
            // UriFormatException.
            return new Uri(new Uri(server), new Uri(uri).AbsolutePath).ToString();
        }
        #endregion private API
    }
}
