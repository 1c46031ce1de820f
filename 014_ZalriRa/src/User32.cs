/*
 * Declares the user32.dll functions used to walk top-level windows, read their class names and
 * titles, and send messages, plus the COPYDATASTRUCT that WM_COPYDATA carries.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalriRa
{
    class User32
    {
        /// <summary>
        /// Fields stay in Win32 order dwData, cbData, lpData, as a struct's default sequential
        /// layout keeps declaration order.
        /// </summary>
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("User32.dll")]
        internal static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        [DllImport("User32.dll")]
        internal static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);

        /// <summary>
        /// CharSet.Unicode fills the StringBuilder with UTF-16 text; nMaxCount is counted in
        /// characters.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        internal static extern int GetClassName(IntPtr hWnd, StringBuilder s, int nMaxCount);


        [DllImport("User32.dll")]
        internal static extern int GetTopWindow(IntPtr hWnd);

        /// <summary>
        /// EntryPoint binds this name to the Win32 GetWindow function.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "GetWindow")]
        internal static extern int GetNextWindow(IntPtr hWnd, uint wCmd);

        internal const int WM_COPYDATA = 0x4a;
        internal const int WM_USER = 0x400;
    }
}
