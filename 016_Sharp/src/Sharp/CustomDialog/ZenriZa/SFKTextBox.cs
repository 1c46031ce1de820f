using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// The Windows touch keyboard (TabTip).
    /// </summary>
    public static class SoftKeyboard
    {
        /// <summary>
        /// Whether text boxes open the touch keyboard when they get the focus.
        /// </summary>
        public static bool IsEnabled = false;

        private const int WM_SYSCOMMAND = 0x0112, SC_CLOSE = 0xF060;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public static void SoftKeyboardOn()
        {
            try
            {
                string commonFiles = Environment.GetEnvironmentVariable("CommonProgramW6432");
                string processPath = string.IsNullOrEmpty(commonFiles)
                    ? @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe"
                    : System.IO.Path.Combine(commonFiles, @"microsoft shared\ink\TabTip.exe");
                System.Diagnostics.Process.Start(processPath);
            }
            catch (Exception)
            { }
        }

        public static void SoftKeyboardOff()
        {
            try
            {
                IntPtr keyboard = FindWindow("IPTip_Main_Window", null);
                if (keyboard != IntPtr.Zero)
                    PostMessage(keyboard, WM_SYSCOMMAND, (IntPtr)SC_CLOSE, IntPtr.Zero);
            }
            catch (Exception)
            { }
        }
    }

    /// <summary>
    /// A text box that brings up the touch keyboard while it has the focus.
    /// </summary>
    public class SFKTextBox : TextBox
    {
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (SoftKeyboard.IsEnabled)
                SoftKeyboard.SoftKeyboardOn();
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (SoftKeyboard.IsEnabled)
                SoftKeyboard.SoftKeyboardOff();
        }
    }
}
