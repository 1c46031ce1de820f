/*
 * Declares the user32.dll calls the busy window needs: GetWindowRect gives the owner's screen
 * rectangle for centring, and PostThreadMessage sends the close message to the busy process's
 * threads.
 */
using System;
using System.Runtime.InteropServices;

namespace LibProgressWindow.Win32
{
    public static class User32
    {
        /// <summary>
        /// Sequential layout keeps the fields in the Win32 RECT order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, out RECT lpRect, bool bErase);

        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern bool PostThreadMessage(int idThread, int Msg, IntPtr wParam, IntPtr lParam);
    }
}
