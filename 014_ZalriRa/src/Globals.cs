/*
 * Finds a target application's data and install folders from HKLM registry values and delivers
 * image files to it. CopyImageToApplicationDataFolder copies a file into the data folder's JPEG
 * subfolder under a time-stamped name. CopyImageFileToApplicationDataFolder goes through
 * SendMessageToApp: if the receiver window exists, the file path is sent over WM_COPYDATA;
 * otherwise the file is copied over the default background image and the installed executable is
 * launched with -background. Most errors are caught and dropped, so callers learn little about
 * failure.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace ZalriRa
{
    public enum AppTypes
    {
        None,
        PenSoft,
    }

    public class Globals
    {
        // 操作対象のアプリを判別する
        private static AppTypes sendAppType;

        // レジストリキー
        // 以下HKLM/
        private const string RegKeyPenSoft = @"SOFTWARE\SHARP\PenSoftware";

        // 既定の背景画像ファイル名
        private const string DEFAULT_BACKGROUND_FILENAME = "DefaultBackgroundImage.png";


        // アプリケーションのパスを返します。
        private static string GetApplicationPath(string regKey, string pathKey)
        {
            // Yields "" when the key is missing, but null when the key exists and the value is
            // absent or not a string, because of the as cast.
            string retPath = "";

            RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
            if (key != null)
            {
                retPath = key.GetValue(pathKey) as string;
            }

            return retPath;
        }

        /// <summary>
        /// 指定のアプリケーションのデータフォルダのJPEGフォルダに画像ファイルをコピーする
        /// </summary>
        /// <param name="filePath"></param>
        public static string CopyImageToApplicationDataFolder(string filePath)
        {
            // コピーしたいファイルのパス
            string sourceFilePath = Path.Combine(filePath);

            // 保存ファイル名
            string saveFileName = Path.GetFileName(filePath);

            // コピー先のパス
            string saveFilePath = Path.Combine(GetPensoftDataFolderJPEG(), GetDefaultFileName(saveFileName));

            // コピー先に同名ファイルがあった場合は削除
            if (File.Exists(saveFilePath))
            {
                // File.Copy below does not overwrite, so an existing target is removed first; this
                // delete sits outside the try, so its exceptions reach the caller.
                File.Delete(saveFilePath);
            }

            // ファイルをコピーする
            try
            {
                // CreateDirectory does nothing when the JPEG folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
                File.Copy(sourceFilePath, saveFilePath);
            }
            catch (Exception)
            {

            }

            // Returns the source path, not the copy's path, whether or not the copy succeeded.
            return sourceFilePath;
        }

        /// <summary>
        /// 画像ファイルのデフォルトファイル名を返します。
        /// フォーマットは以下になります。
        /// {日付(8文字) + _ + 時間（６文字) + _  + OrgFileName}
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultFileName(string file)
        {
            // 日付の取得(yyyyMMdd);  ex 20180615   8文字
            string date = DateTime.Now.ToString("yyyyMMdd");

            // 時間の取得(HHmmss);    ex 124806     6文字
            string time = DateTime.Now.ToString("HHmmss");
            
            // For file a.png the result has the form yyyyMMdd_HHmmss_a.png, so two copies of one
            // file name within the same second map to the same target name.
            return date + "_" + time + "_" + file;
        }

        /// <summary>
        /// PenSoftwareのJPEGフォルダを取得します。
        /// </summary>
        /// <returns></returns>
        public static string GetPensoftDataFolderJPEG()
        {
            string dataFolderJPEG = null;

            try
            {
                dataFolderJPEG = GetPensoftDataFolder();
                // If GetPensoftDataFolder gives null, Path.Combine throws ArgumentNullException
                // and the catch returns null.
                dataFolderJPEG = Path.Combine(dataFolderJPEG, "JPEG");

                return dataFolderJPEG;
            }
            catch (Exception)
            {

            }

            return dataFolderJPEG;
        }

        /// <summary>
        /// PenSoftwareデータフォルダを取得します。
        /// </summary>
        /// <returns></returns>
        public static string GetPensoftDataFolder()
        {
            string penSoftwareDataFolder = null;
            try
            {
                // PenSoftのレジストリからフォルダを取得
                RegistryKey hklm = Registry.LocalMachine;
                RegistryKey rkPensoft = hklm.OpenSubKey(RegKeyPenSoft);
                if (rkPensoft != null)
                {
                    // The as cast turns a non-string value into null, which the fallback below
                    // then replaces.
                    penSoftwareDataFolder = rkPensoft.GetValue("DataFolder") as String;
                }

                // penSoftwareDataFolder == nullだったときは対処する
                if (string.IsNullOrEmpty(penSoftwareDataFolder))
                {
                    // The fallback is a fixed subfolder under CommonApplicationData.
                    penSoftwareDataFolder = System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "PenSoftware");
                }

                // PenSoftの保存ディレクトリがなければ作成する
                if (!Directory.Exists(penSoftwareDataFolder))
                {
                    // If creating the folder throws, the catch still returns the chosen path,
                    // which then may not exist.
                    Directory.CreateDirectory(penSoftwareDataFolder);
                }

                return penSoftwareDataFolder;
            }
            catch (Exception)
            {
            }
            
            return penSoftwareDataFolder;
        }

        #region メッセージの送信

        private string ImageXmlFile = String.Empty;

        /// <summary>
        /// 引数で指定した画像ファイルを背景画像として送信する
        /// </summary>
        /// <param name="filePath"></param>
        public static void CopyImageFileToApplicationDataFolder(string filePath)
        {
            SendMessageToApp(filePath);
        }

        private static void xmlSendToApp(string filePath)
        {
            //  DefaultBackgroundImage.png
            //  ファイル名は目的ファイルとする

            try
            {
                // The copy always goes to one fixed file name in the data folder and overwrites
                // the previous one.
                string backgroundDefaultFileName = Path.Combine(GetPensoftDataFolder(), DEFAULT_BACKGROUND_FILENAME);

                // A missing source file is skipped without notice.
                if (File.Exists(filePath))
                {
                    // Overwrites any existing file.
                    File.Copy(filePath, backgroundDefaultFileName, true);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 引数で指定したメッセージをウィンドウハンドルを探して送る
        /// </summary>
        /// <param name="message">送りたいメッセージ</param>
        public static void SendMessageToApp(string message)
        {
            if (String.IsNullOrEmpty(message))
            {
                
            }

            // FileInfo resolves a relative path against the current directory, so the checks and
            // messages below use an absolute path.
            FileInfo pathFi = new FileInfo(message);
            if (!File.Exists(pathFi.FullName))
            {
                return;
            }

            // ウィンドウハンドルを探す
            int hWnd = SendMessage.FindWindow("SHPenSoftware", "SHWndMessageReceiver");

            // ウィンドウハンドルがない場合
            // 既定の背景画像としてファイルをコピーする
            // そのあと、アプリケーションを起動する。
            // 引数は-backgroundがアプリに反映されるように、
            // ただし双方向のやり取りが発生しないように設計する。
            if (hWnd == 0)
            {
                // The file becomes the default background before any launch is tried, so it is in
                // place even if the launch fails.
                xmlSendToApp(pathFi.FullName);

                // ペンソフトが無い場合

                var processName = string.Empty;
                var appPath = string.Empty;
                
                // PenSoftのインストールパスを探す。。
                    appPath = GetApplicationPath(RegKeyPenSoft, "InstallFolder");
                    processName = "SHPenSoftware.exe";

                // 対象アプリケーションとパスを取得
                if (!String.IsNullOrEmpty(processName) && !String.IsNullOrEmpty(appPath)) 
                {
                    FileInfo fi = new FileInfo(processName);

                    if (String.IsNullOrEmpty(appPath))
                    {
                        appPath = fi.DirectoryName;
                    }

                    // フルパスで指定されたならそれを代入する
                    string execFullPath = Path.Combine(appPath, fi.Name);
                    // The executable path is InstallFolder joined with processName; without an
                    // install folder value or the file there, nothing is launched, and
                    // StartProcess's result is ignored.
                    if (File.Exists(execFullPath))
                    {
                        // 起動して
                        SendMessage.StartProcess(execFullPath, pathFi.FullName);
                    }
                }
            }
            else
            {
                // ウィンドウハンドルがある場合のみ送る
                SendMessage.Send(hWnd, pathFi.FullName);
            }
        }

        #endregion
    }
}
