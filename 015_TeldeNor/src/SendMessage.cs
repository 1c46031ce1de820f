/*
 * Finds a top-level window by its title and class, sends it a string inside a COPYDATASTRUCT, and
 * launches a chosen application with a file argument. FindWindow picks the title and class pair
 * for an AppTypes value, and getWindowHandle walks the top-level Z order to find the match. The
 * handle that comes back is the one Send expects. StartProcess gets the executable path from
 * RegistryAccess.GetApplicationPath.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows;

namespace TeldeNor
{
    public class SendMessage
    {
        /// <summary>
        /// キャプチャーツール動作中ウインドウクラス名
        /// </summary>
        public static string CAPTOOL_CLASSNAME = "TeldeNor";

        /// <summary>
        /// キャプチャーツール動作中ウインドウタイトル
        /// </summary>
        public static string CAPTOOL_WINDOWNAME = "TeldeNorMessageReceiver";

        /// <summary>
        /// 送信メッセージ名
        /// </summary>
        public static string SEND_MESSAGE = "CaptoolShutdown";

        /// <summary>
        /// 送信先ウィンドウのハンドルを取得する。
        /// </summary>
        /// <param name="app">送信先アプリケーション</param>
        /// <returns>ウインドウのハンドル</returns>
        public static int FindWindow(Types.AppTypes app) 
        {
            string windowName = string.Empty;
            string className = string.Empty;

            // None, or any value not listed, leaves both strings empty, so getWindowHandle returns
            // 0 without enumerating any windows.
            if (Types.AppTypes.PenSoft == app)
            {
                windowName = "SHWndMessageReceiver";
                className = "SHPenSoftware";
            }
            else if (Types.AppTypes.PenMobile == app)
            {
                windowName = "SHWndMessageReceiver";
                className = "SHPenMobile";
            }
            else if (Types.AppTypes.CaptureTool == app)
            {
                windowName = CAPTOOL_WINDOWNAME;
                className = CAPTOOL_CLASSNAME;
            }
            return getWindowHandle(className, windowName);
        }


        private static int getWindowHandle(string className, string windowName)
        {
            int iHandle = 0;
            StringBuilder wn = new StringBuilder(256);
            StringBuilder cn = new StringBuilder(256);
            // 0 is the not-found result, both here and when the walk ends without a match.
            if (string.IsNullOrEmpty(windowName) || string.IsNullOrEmpty(className))
            {
                return iHandle;
            }

            int hWnd;

            hWnd = User32.GetTopWindow(IntPtr.Zero);
            // Starts at the topmost window and moves down the Z order. GetNextWindow with 2
            // (GW_HWNDNEXT) returns the next lower window, and returns 0 after the last one.
            while (hWnd != 0)
            {
                User32.GetClassName((IntPtr)hWnd, cn, cn.Capacity);
                User32.GetWindowText((IntPtr)hWnd, wn, wn.Capacity);

                // The title must match exactly (ordinal comparison), but the class only has to
                // contain className, so extra text around it still matches. The first match in Z
                // order wins.
                if (wn.ToString().Equals(windowName) && cn.ToString().Contains(className))
                {
                    iHandle = hWnd;
                    break;
                }
                hWnd = User32.GetNextWindow((IntPtr)hWnd, 2);
            }
            return iHandle;
        }


        /// <summary>
        /// PenSoftwareを起動する
        /// </summary>
        /// <param name="type">起動するアプリケーション</param>
        /// <param name="filePath">canvasファイルパス</param>
        /// <returns>結果</returns>
        public static void StartProcess(Types.AppTypes type, string filePath)
        {
            // Builds the argument string -C "filePath". The quotes keep a path that contains
            // spaces together as one argument.
            StringBuilder args = new StringBuilder();
            try
            {
                //起動オプションをくっつける
                args.Append("\u002d");//"-"
                args.Append("C ");
                args.Append("\"" + filePath + "\"");// "path"

                System.Diagnostics.Process.Start(RegistryAccess.GetApplicationPath(type), args.ToString());
            }
            catch
            {
                // Any exception from building the arguments or starting the process shows a
                // message box instead of propagating.
                MessageBox.Show(Properties.Resources.strErrRunningPensoft);
            }
        }

        /// <summary>
        /// 送信先ウィンドウにメッセージを送信する
        /// </summary>
        /// <param name="hWnd">送信先ウィンドウのハンドル</param>
        /// <param name="message">メッセージ</param>
        /// <returns>送信したか</returns>
        public static bool Send(int hWnd ,string message)
        {
            // A null or empty message sends nothing and returns false. Otherwise the method
            // returns true no matter what the receiver returns.
            if (!string.IsNullOrEmpty(message))
            {
                //編集中のページ情報を送る
                int messagelen = System.Text.Encoding.Default.GetBytes(message).Length;
                User32.COPYDATASTRUCT cds;
                cds.dwData = (IntPtr)6;
                cds.lpData = Marshal.StringToHGlobalUni(message);
                // lpData holds the message as null-terminated UTF-16. cbData is the byte length of
                // the message in the system default encoding, plus one, times two. For "abc" in a
                // single-byte code page that is (3+1)×2 = 8.
                cds.cbData = (messagelen + 1) * 2;

                // The shutdown text goes out as the private WM_SHUTDOWM message instead of
                // WM_COPYDATA, but carries the same structure. SendMessage blocks until the
                // receiving window has handled it.
                if (message == SEND_MESSAGE)
                {
                    // シャットダウンメッセージを送信
                    User32.SendMessage(hWnd, User32.WM_SHUTDOWM, 0, ref cds);
                }
                else
                {
                    // メッセージを送信
                    User32.SendMessage(hWnd, User32.WM_COPYDATA, 0, ref cds);
                }

                return true;

            }
            else { return false; }
        }
    }
}
