using System;
using System.Windows.Forms;

namespace LibProgressWindow
{
    /// <summary>
    /// Lets a window handle (e.g. of a WPF window) serve as the owner of a WinForms dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private IntPtr m_hwnd;

        public WindowWrapper(IntPtr handle)
        {
            m_hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return m_hwnd; }
        }
    }
}
