/*
 * Wraps User32 calls for reaching another process: FindWindow scans top-level windows for a
 * matching title and class, Send hands a file's full path to a window through WM_COPYDATA, and
 * StartProcess launches an executable with a -background argument. Globals.SendMessageToApp calls
 * FindWindow first and picks Send or StartProcess by its result.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;

namespace ZalriRa
{
    /// <summary>
    /// プロセス間、メッセージ通達用のクラスです。
    /// </summary>
    public class SendMessage
    {
        /// <summary>
        /// ウィンドウハンドルを探して返す。定数はVCからのいただきです。  
        /// </summary>
        /// <param name="className">クラス名</param>
        /// <param name="windowName">Windowタイトル  </param>
        /// <returns>Windowハンドル</returns>
        public static int FindWindow(string className, string windowName)
        {
            // GW_HWNDNEXT is the GetWindow command for the next window in Z order, which drives
            // the loop below.
            const uint GW_HWNDNEXT = 2;

            // 戻り値用の変数
            int windowHandle = 0;

            // 引数がなければ
            if (string.IsNullOrEmpty(windowName) || string.IsNullOrEmpty(className))
            {
                // Empty arguments give 0, the same as no match.
                return windowHandle;
            }

            // 最上位親からの全子フォームにアクセスして取得する  
            for (int hWnd = User32.GetTopWindow(IntPtr.Zero); hWnd != 0; hWnd = User32.GetNextWindow((IntPtr)hWnd, GW_HWNDNEXT))
            {
                // ウィンドウタイトル・クラス名取得用  
                StringBuilder csClassName = new StringBuilder(256);
                StringBuilder csWindowName = new StringBuilder(256);

                // クラス名・ウィンドウタイトル取得
                User32.GetClassName((IntPtr)hWnd, csClassName, csClassName.Capacity);
                // The title must equal windowName exactly and case-sensitively, while the class
                // name only has to contain className; both are read into 256-character buffers.
                User32.GetWindowText((IntPtr)hWnd, csWindowName, csWindowName.Capacity);

                // 引数で渡されたウィンドウタイトルと合致するかどうかを判別する  
                if (csWindowName.ToString().Equals(windowName) && csClassName.ToString().Contains(className))
                {
                    // 見つけたら戻り値にウィンドウハンドルを入れる  
                    windowHandle = hWnd;
                }
            }

            // The loop does not stop on a match, so the last matching window in Z order is
            // returned.
            return windowHandle;
        }

        /// <summary>
        /// 指定のアプリケーションを起動します。 
        /// アプリケーション側が受け付ける引数を自動で追加して起動します。
        /// </summary>
        /// <param name="appPath">起動したいアプリケーションパス</param>
        /// <param name="argvFilePath">開きたいファイル</param>
        /// <returns>true:正常動作終了, false:異常動作終了</returns>
        public static bool StartProcess(string appPath, string argvFilePath)
        {
            // false means a null or missing appPath or a throwing Process.Start; true only means
            // the start call returned.
            bool returnStat = true;
            if (appPath != null)
            {
                if (File.Exists(appPath))
                {
                    try
                    {
                        // プロセスを実行して引数を渡す  
                        string argList = "-background " + "\"" + argvFilePath + "\"";
                        // The path is quoted so spaces stay in one argument, e.g. -background
                        // "C:\my pics\a.png".
                        System.Diagnostics.Process.Start(appPath, argList);
                    }
                    catch (Exception)
                    {
                        returnStat = false;
                    }
                }
                else
                {
                    returnStat = false;
                }
            }
            else
            {
                returnStat = false;
            }
            return returnStat;
        }

        /// <summary>
        /// 引数で指定したウィンドウにメッセージを送る
        /// </summary>
        /// <param name="hWnd">送り先のウィンドウハンドル</param>
        /// <param name="message">送りたいメッセージ</param>
        public static bool Send(int hWnd, string message)
        {
            if (!String.IsNullOrEmpty(message))
            {
                FileInfo fi = new FileInfo(message);

                // 送るメッセージ
                User32.COPYDATASTRUCT cds = default(User32.COPYDATASTRUCT);
                cds.dwData = (IntPtr)14;
                cds.lpData = Marshal.StringToHGlobalUni(fi.FullName);
                // cbData counts bytes of UTF-16 text plus its terminating null: a path of 8
                // characters gives (8 + 1) * 2 = 18.
                cds.cbData = (fi.FullName.Length + 1) * 2;

                User32.SendMessage(hWnd, User32.WM_COPYDATA, 0, ref cds);
                // SendMessage blocks until the receiver handles the message; its result is not
                // checked, so any non-empty message yields true.
                return true;
            }

            return false;
        }
    }
}
