using System;
using System.Runtime.InteropServices;
using System.Text;

namespace PenSoft
{
    /// <summary>
    /// Finds the message receiver window of a running copy and sends it a path by WM_COPYDATA.
    /// </summary>
    public class WindowsMessageHelper
    {
        private const int WM_COPYDATA = 0x004A;
        private const uint GW_HWNDNEXT = 2;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetTopWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The top-level window titled windowName whose class name contains className (any class
        /// when null); 0 when there is none. A WPF window's class name holds its program's name.
        /// </summary>
        public int GetWindowHandlerID(string className, string windowName)
        {
            for (IntPtr hWnd = GetTopWindow(IntPtr.Zero); hWnd != IntPtr.Zero; hWnd = GetWindow(hWnd, GW_HWNDNEXT))
            {
                var title = new StringBuilder(256);
                GetWindowText(hWnd, title, title.Capacity);
                if (title.ToString() != windowName)
                    continue;
                if (className != null)
                {
                    var windowClass = new StringBuilder(256);
                    GetClassName(hWnd, windowClass, windowClass.Capacity);
                    if (!windowClass.ToString().Contains(className))
                        continue;
                }
                return hWnd.ToInt32();
            }
            return 0;
        }

        /// <summary>
        /// Sends the text (null-terminated UTF-16) with the command number dwData; returns what
        /// the receiver answered (0 when there is no window).
        /// </summary>
        public IntPtr SendWindowsStringMessage(int hWnd, int wParam, int dwData, string message)
        {
            if (hWnd == 0)
                return IntPtr.Zero;
            IntPtr text = Marshal.StringToHGlobalUni(message ?? string.Empty);
            try
            {
                var data = new COPYDATASTRUCT
                {
                    dwData = new IntPtr(dwData),
                    cbData = ((message ?? string.Empty).Length + 1) * 2,
                    lpData = text,
                };
                return SendMessage(new IntPtr(hWnd), WM_COPYDATA, new IntPtr(wParam), ref data);
            }
            finally
            {
                Marshal.FreeHGlobal(text);
            }
        }
    }
}
