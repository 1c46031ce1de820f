/*
 * Declares the user32.dll imports used to enumerate top-level windows and read their title and
 * class. It also declares the SendMessage overloads used to deliver data, plus the message
 * constants and the COPYDATASTRUCT layout that SendMessage.Send fills in.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TeldeNor
{
    internal class User32
    {
        /// <summary>
        /// TOPレベルのウィンドウの列Ｚオーダーにおいて、最も前面にあるウィンドウのハンドルを取得します
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetTopWindow(
            IntPtr hWnd
            );

        /// <summary>
        /// Imports the Win32 GetWindow function under a different name. SendMessage.getWindowHandle
        /// passes 2 to step to the next window down the Z order.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "GetWindow")]
        internal static extern int GetNextWindow(
            IntPtr hWnd,
            uint wCmd
            );

        /// <summary>
        /// ウィンドウのタイトルを取得します
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowText(
            IntPtr hWnd,
            StringBuilder lpString,
            int nMaxCount
            );

        /// <summary>
        /// ウィンドウのクラス名を取得します
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(
            IntPtr hWnd,
            StringBuilder s,
            int nMaxCount
            );


        /// <summary>
        /// Sequential layout keeps dwData, cbData and lpData in the order the Win32 COPYDATASTRUCT
        /// expects, so the struct can be passed by ref as lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        public const int WM_COPYDATA = 74;
        public const int WM_USER = 1024;
        public const int WM_APP = 32768;
        /// <summary>
        /// WM_APP + 101 = 32869, a message number in the application-defined range.
        /// </summary>
        public const int WM_SHUTDOWM = WM_APP + 101;

        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref User32.COPYDATASTRUCT lParam);

        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        internal static extern bool IsWindow(IntPtr hWnd); //  ウィンドウの有効性判定
    }
}
