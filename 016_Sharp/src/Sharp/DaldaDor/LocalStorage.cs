/*
 * Gives local and network folders the IOnlineStorage interface. RequestFileList resolves a folder
 * path through FileObject, following shortcuts, and gets its folder info. It then hands the
 * listing to ListManager, whose callback raises ResultFileInfo with the entries. When resolving
 * throws a logon failure, or access denied on a UNC path, it asks for credentials on the UI
 * thread, connects through WNetAddConnection2 and tries again. SetInitialState supplies the owner
 * window for that dialog, and Dispose calls ListManager.Finish. Upload and download return false;
 * the other members check names, join paths and test whether items exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using Sharp.CustomDialog.SHDialog;
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.DaldaDor.Data;

/// <summary>
/// ローカルストレージが使用する。
/// </summary>
/// <remarks>
/// 参照の設定で、COMの追加からMicrosoft Shell Controls and Automationを追加する必要がある。
/// </remarks>
namespace Sharp.DaldaDor
{
    public class LocalStorage : IOnlineStorage, System.IDisposable
    {
        private const string LOG_TAG = "LocalStorage";
        // Held by its WindowsBase type (see IOnlineStorage.SetInitialState).
        private DependencyObject window;

        /// <summary>
        /// The listed path is sent as the sender of this event. The event also decides whether
        /// RequestFileList prompts for credentials: with no subscriber, the prompt is skipped and
        /// the request ends as cancelled.
        /// </summary>
        public event System.EventHandler<FileListEventArgs> ResultFileInfo;

        /// <summary>
        /// 初期状態をセット
        /// </summary>
        public void SetInitialState(DependencyObject window)
        {
            // The stored object becomes the owner of the credential dialog; if it is not a Window,
            // the owner is set to null.
            this.window = window;
        }

        /// <summary>
        /// ネットワーク認証情報入力（ユーザー名、パスワードの入力UI)
        /// </summary>
        /// <param name="userId">入力されたユーザーID</param>
        /// <param name="password">入力されたパスワード</param>
        /// <returns>OKボタン　→　true、Cancelボタン　→　false</returns>
        private bool? GetNetworkAccess(ref string userId, ref string password)
        {
            // OKを押されていないとき（初期値）をFalse、押されたときをTrueで返却する用の変数を宣言
            bool? bDialogReturn = false;

            try
            {
                // 入力ダイアログのインスタンスを作成し、オーナーをセット
                // オーナーをセットしないとダイアログが隠れたり出てこない状態になるため、必須。
                var inputPasswordDlg = new SHInputPasswordDialog();
                if (this.window != null)
                {
                    inputPasswordDlg.Owner = this.window as Window;
                }
                // ShowDialog blocks until the dialog closes, so the DialogResult read below is
                // final.
                inputPasswordDlg.ShowDialog();

                // ユーザーID、パスワードの初期化
                password = string.Empty;
                // Both outputs are cleared after the dialog closes, so a cancel returns empty
                // credentials.
                userId = string.Empty;

                // OKが押されたかどうかを判定
                if (inputPasswordDlg.DialogResult == true)
                {
                    // OKが押されたならば、返り値を格納
                    userId = inputPasswordDlg.InputUserName.Text;
                    password = inputPasswordDlg.InputPassword.Password;

                }
                // DialogResult can be null if the dialog closed without setting it; callers treat
                // anything except true as a cancel. If an exception occurs, the method returns its
                // initial false.
                bDialogReturn = inputPasswordDlg.DialogResult;
            }
            catch (Exception ex)
            {
            }

            return bDialogReturn;
        }

        /// <summary>
        /// ユーザーが入力したユーザーID及びパスワードを使用したネットワーク認証
        /// </summary>
        /// <param name="folderPath">認証対象のパス</param>
        /// <param name="userId">入力ダイアログで入力されたユーザーID</param>
        /// <param name="password">入力ダイアログで入力されたパスワード</param>
        /// <returns>成功：0をエラー：それ以外を返す</returns>
        private int SetNetworkAccess(string folderPath, string userId, string password)
        {
            // リソース構造体の初期化
            Win32.NETRESOURCE nrEntity = default(Win32.NETRESOURCE);
            nrEntity.dwScope = 0;
            nrEntity.dwType = 1;
            nrEntity.dwDisplayType = 0;
            nrEntity.dwUsage = 0;
            // An empty local name asks WNetAddConnection2 to connect to the remote share without
            // mapping a drive letter.
            nrEntity.lpLocalName = "";
            nrEntity.lpRemoteName = folderPath;
            nrEntity.lpProvider = "";

            // ネットワーク認証の実施とエラーコード格納用の変数宣言
            int nErrcode = 0;
            try
            {
                // The password comes before the user name in this argument order. RequestFileList
                // treats a return of 0 as success and any other value as a reason to show the
                // dialog again.
                nErrcode = Win32.WNetAddConnection2(ref nrEntity, password, userId, 0);
            }
            catch (Exception e)
            {
                // -1 marks an exception raised by the call itself, as opposed to a code returned
                // by it.
                nErrcode = -1;
            }
            return nErrcode;
        }

        /// <summary>
        /// ファイル一覧要求
        /// </summary>
        /// <param name="folderPath">フルパス</param>
        public OnlineFolderInfoEx RequestFileList(string folderPath, Func<bool> displayError, Func<string, bool> restrictMovement)
        {
            OnlineFolderInfoEx folderInfo = null;
            FileObject fileDir = null;
            var path_valid = folderPath;

            // Each pass tries to resolve and list the folder. The trailing break ends the loop
            // unless an exception led to a successful authentication, and then the continue starts
            // another attempt.
            while (true)
            {
                // フォルダ情報取得
                try
                {
                    // Once constructed, fileDir is reused by the retries that follow
                    // authentication; if its constructor threw, it is built again on the next
                    // pass.
                    if (fileDir == null)
                    {
                        fileDir = new FileObject(folderPath);
                    }

                    // ファイル（フォルダ）の情報取得（ショートカットファイルならターゲットのファイル情報取得）
                    path_valid = fileDir.GetClickedFileTargetPath();
                    // An empty resolved path leaves folderInfo null, so the error callback below
                    // runs.
                    if (string.IsNullOrEmpty(path_valid)) break;

                    // フォルダ走査抑止処理
                    if (restrictMovement != null)
                    {
                        // When the predicate returns true, listing is skipped, folderInfo stays
                        // null and displayError is called.
                        if (restrictMovement(path_valid) == true)
                        {
                            break;
                        }
                    }

                    folderInfo = fileDir.GetFolderInfoEx();

                    // フォルダ取得成功したらフォルダ一覧要求
                    if (folderInfo != null)
                    {
                        // The entries are not returned here; ListManager delivers them through
                        // ListResultCallback, which raises ResultFileInfo.
                        ListManager.Request(fileDir, ListResultCallback);
                    }
                }
                catch (Exception exception)
                {
                    // path_valid is the last path resolved; if the FileObject constructor threw,
                    // it still holds the original folderPath, and that path is what gets
                    // authenticated.
                    bool? resultDialog = false;

                    var userId = string.Empty;
                    var password = string.Empty;

                    // do authentication ?
                    if (CheckAuthenticationNetwork(path_valid, exception))
                    {
                        while (true)
                        {
                            // With no subscriber, nothing would receive the listing, so no prompt
                            // is shown and the request counts as cancelled.
                            if (ResultFileInfo == null)
                            {
                                resultDialog = false;
                                break;
                            }

                            // UI経由でダイアログを表示するケースの場合、メインスレッドで実行
                            if (!Application.Current.CheckAccess())
                            {
                                // The dialog is a WPF window, so it is shown on the dispatcher
                                // thread. Invoke blocks until it closes, so resultDialog and the
                                // captured credentials are filled before the check below.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    resultDialog = this.GetNetworkAccess(ref userId, ref password);
                                }));
                            }
                            else
                            {
                                resultDialog = this.GetNetworkAccess(ref userId, ref password);
                            }


                            // 入力ダイアログでOKボタンを押された場合
                            if (resultDialog == true)
                            {
                                int success = SetNetworkAccess(path_valid, userId, password);

                                if (success != 0)
                                {
                                    // A failed connection shows the dialog again; this repeats
                                    // until the connection returns 0 or the user does not press
                                    // OK.
                                    continue;  // failed retry
                                }
                            }
                            break;
                        }
                    }

                    // キャンセルボタンを押された場合
                    if (resultDialog != true)
                    {
                        // This is reached on cancel, on a dialog closed without a result, on an
                        // exception that is not an authentication case, or when there is no
                        // subscriber.
                        folderInfo = null;
                        break;
                    }

                    // 認証成功後、フォルダ情報を再取得
                    continue;
                }
                break;

            }

            // This covers every failure path above: an empty resolved path, a restricted path,
            // GetFolderInfoEx returning null, and a cancelled or skipped authentication.
            if (folderInfo == null)
            {
                // 接続エラー
                if (displayError != null)
                {
                    displayError();
                }
            }

            return folderInfo;
        }


        /// <summary>
        /// First tests the original exception. If that is not an authentication case, reading the
        /// directory attributes directly lets the path raise its own exception, and that
        /// exception's code is tested instead. If the attribute read succeeds, the result stays
        /// false.
        /// </summary>
        private bool CheckAuthenticationNetwork(string path, Exception exception)
        {
            bool check = false;

            try
            {
                check = this.CheckAuthResultCode(path, exception);

                if (!check)
                {
                    // 存在しない共有パスの場合、Shell Controlsでディレクトリの属性の取得を試みて reparse エラーが発生することがあります。
                    // エラーが発生しないため、直接 .NET Framework で取得し、ディレクトリかチェックする。
                    var di = new DirectoryInfo(path);
                    var isDir = (di.Attributes & FileAttributes.Directory) == FileAttributes.Directory;  // throws exceptin
                }
            }
            catch (Exception other)
            {
                // The exception from the attribute read, or from DirectoryInfo on a malformed
                // path, now decides the result in place of the first one.
                check = this.CheckAuthResultCode(path, other);
            }

            return check;
        }

        private bool CheckAuthResultCode(string path, Exception ex)
        {
            bool check = false;

            // The HRESULT is cast to uint so it can be compared with the unsigned hex constants
            // below.
            uint hr = (uint)System.Runtime.InteropServices.Marshal.GetHRForException(ex);

            // ログオン失敗の場合
            if (hr == 0x8007052Eu)
            {
                check = true;
            }
            // アクセス拒否の場合
            else if (hr == 0x80070005u)
            {
                // Access denied counts as an authentication case only for UNC paths such as
                // \\server\share; a local path, or one that fails to parse and leaves uri null,
                // returns false.
                Uri uri = null;
                Uri.TryCreate(path, UriKind.Absolute, out uri);

                if (uri != null && uri.IsUnc)
                {
                    check = true;
                }
            }

            return check;
        }

        private void ListResultCallback(string path, ListManager.ResultParam param)
        {
            if (ResultFileInfo != null)
            {
                System.Collections.Generic.IList<OnlineFileBase> list = null;
                var status = FileListEventArgs.Status.Finished;

                // When param is null, subscribers still get an event, with a null list and
                // Finished status.
                if (param != null)
                {
                    list = param.list;
                    status = param.status;
                }

                var args = new FileListEventArgs(list, status);
                ResultFileInfo(path, args);
            }
        }

        /// <summary>
        /// フォルダ作成要求
        /// </summary>
        /// <param name="path">作成先親ディレクトリ</param>
        /// <param name="name">作成先ディレクトリ名</param>
        /// <returns>要求結果</returns>
        public bool MakeFolder(string path, string name)
        {
            // Returns true only when CreateDirectory completes. That call also creates any missing
            // intermediate folders and succeeds if the folder already exists; any exception gives
            // false.
            var result = false;

            try
            {
                // 取得したパスのディレクトリを作成する
                Directory.CreateDirectory(CombinePath(path, name));
                result = true;
            }
            catch (Exception e)
            {
            }

            return result;
        }

        /// <summary>
        /// ファイルアップロード要求
        /// </summary>
        /// <param name="uploadLocalFilePath">アップロードするファイルのローカルパス</param>
        /// <param name="onlineFolderPath">サーバーフォルダパス</param>
        /// <param name="onlineFileName">サーバーファイル名</param>
        /// <param name="refLinkType">参照リンクタイプ</param>
        /// <param name="referenceLink">参照リンク</param>
        /// <returns>ファイルアップロード要求の成功不成功</returns>
        public bool UploadFile(string uploadLocalFilePath, string onlineFolderPath, string onlineFileName, int refLinkType, ref string referenceLink)
        {
            return false;
        }

        /// <summary>
        /// ファイルダウンロード要求
        /// </summary>
        /// <param name="downloadLocalFilePath">ダウンロード先のローカルパス</param>
        /// <param name="onlineFolderPath">サーバーフォルダパス</param>
        /// <param name="onlineFileName">サーバーファイル名</param>
        /// <returns>ファイルダウンロード要求の成功不成功</returns>
        public bool DownloadFile(string downloadLocalFilePath, string onlineFolderPath, string onlineFileName)
        {
            return false;
        }

        /// <summary>
        /// 直近の一連の処理で最後に発生したエラーの文言を取得
        /// </summary>
        /// <returns>直近の一連の処理で最後に発生したエラーの文言</returns>
        public string GetLastErrorMessage()
        {
            // ローカルストレージの一覧取得とクローズの処理時にエラーになることはない。
            // サーバー側が使用する処理なので、空白で返す。
            return "";
        }

        /// <summary>
        /// path1にpath2を結合して返す。
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public string CombinePath(string path1, string path2)
        {
            // null回避
            if (path1 == null)
            {
                // Null is treated as empty, so CombinePath(null, "a") returns "a".
                path1 = String.Empty;
            }

            // ドライブ名のみ指定なるよう対応
            if (path1.EndsWith(System.IO.Path.VolumeSeparatorChar.ToString()))
            {
                // ドライブ名のpathの場合はドライブの先頭に\を付加してSystem.IO.Path.Combine()に渡す
                path1 = path1 + @"\";
            }

            // If path2 is rooted, Combine returns path2 and ignores path1.
            return System.IO.Path.Combine(path1, path2);
        }


        /// <summary>
        /// 対象のパス（表示されている名前）から、親ディレクトリのパスを返す。
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetDirectoryName(string path)
        {
            return FileObject.GetDirectoryName(path);
        }

        /// <summary>
        /// 使用不可文字列チェック
        /// </summary>
        /// <param name="target">検査文字列</param>
        /// <param name="isFolderType">ファイル名に"."がついているか</param>
        /// <returns>いずれかの判定結果</returns>
        public ErrorCode CheckIllegalCharactor(string target, bool isFolderType = false)
        {
            // A null or empty target passes as Error_None.
            if (!string.IsNullOrEmpty(target))
            {
                //使用不可文字 \/:*?"<>|
                char[] exceptions = new char[] { '\\', '/', ':', '*', '?', '\"', '<', '>', '|' };

                // The leading period is tested before the character list, so ".a*b" reports the
                // period error and not the illegal character error.
                if (target.StartsWith("."))
                {
                    return ErrorCode.Error_IllegalChara_Period;

                }
                else
                {
                    foreach (char exception in exceptions)
                    {
                        if (target.Contains(exception))
                        {
                            return ErrorCode.Error_IllegalChara;
                        }
                    }
                }
            }
            return ErrorCode.Error_None;
        }

        /// <summary>
        /// エラーメッセージを返す
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns>エラーメッセージ</returns>
        public string GetErrorMessage(ErrorCode errorCode)
        {
            string errorMessage = string.Empty;

            // Error_None and any other code give an empty message.
            switch (errorCode)
            {
                case ErrorCode.Error_IllegalChara:
                    errorMessage = GallaVan.Properties.Resources.DialogMessageCannotUseCharacters;
                    break;
                case ErrorCode.Error_IllegalChara_Period:
                    errorMessage = GallaVan.Properties.Resources.DialogMessageCannotUseStartPeriod;
                    break;
                case ErrorCode.Error_None:
                default:
                    break;
            }

            return errorMessage;
        }

        /// <summary>
        /// ディレクトリ存在をチェック
        /// </summary>
        /// <param name="directoryPath">ディレクトリのパス</param>
        /// <returns>存在判定結果</returns>
        public bool ExistsDirectory(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        /// <summary>
        /// 同一の名前[大文字小文字は区別しない]のアイテムが存在するかをチェックする。
        /// </summary>
        /// <param name="objectName">存在チェック対象の名称</param>
        /// <param name="objectNameList">一覧</param>
        /// <returns>重複判定結果</returns>
        public bool CheckSameFile(string objectName, List<string> objectNameList)
        {
            if (objectNameList != null)
            {
                // Both sides are lowercased with the current culture before comparing, so
                // "Report.TXT" matches "report.txt". A null list returns false, and a null entry
                // or a null objectName throws once the list is enumerated.
                List<string> listCheck = objectNameList.Where(x => x.ToLower() == objectName.ToLower()).ToList();
                if (listCheck != null)
                {
                    if (listCheck.Count() > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 認証エラー判定
        /// </summary>
        /// <returns>false:OK、true:NG</returns>
        public bool isLoginAuthError()
        {
            return false;
        }

        /// <summary>
        /// ファイルオープン有無
        /// </summary>
        /// <param name="filePath">ファイルのパス</param>
        /// <returns>オープンする場合はtrue</returns>
        public bool IsEnableOpenFile(string filePath)
        {
            return !FileObject.IsOffLineAttribute(filePath);
        }

        /// <summary>
        /// Paths that contain a CLSID are rebuilt segment by segment with each segment's display
        /// name; any other path is returned unchanged.
        /// </summary>
        private string getDisplayPath(string path)
        {
            string path_display = string.Empty;

            if (FileObject.IsIncludeCLSID(path) == true)
            {
                var split_paths = path.Split(new string[] { "\\" }, StringSplitOptions.None);
                // For "A\B\C", the prefixes "A", "A\B" and "A\B\C" are rebuilt in turn, and the
                // display name of each one is appended to the result. Going through CombinePath
                // keeps a drive segment such as "C:" rooted.
                for (int i = 0; split_paths.Count() > i; i++)
                {
                    var complete_path = split_paths[0];
                    for (int j = 1; j <= i; j++)
                    {
                        complete_path = this.CombinePath(complete_path, split_paths[j]);
                    }

                    path_display = this.CombinePath(path_display, Utility.GetDisplayName(complete_path));
                }
            }
            else
            {
                path_display = path;
            }

            return path_display;
        }

        ~LocalStorage()
        {
            // ListManager is shared, so only an explicit Dispose stops the background listing.
        }
        
        public void Dispose()
        {
            // Finish is called on ListManager itself rather than on an instance field.
            ListManager.Finish();
            // Dispose has already done the cleanup, so the finalizer does not need to run.
            GC.SuppressFinalize(this);
        }
    }
}
