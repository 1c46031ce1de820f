using System;
using System.Diagnostics;
using System.IO;
using LibProgressWindow.Win32;

namespace LibProgressWindow
{
    /// <summary>
    /// The busy window that runs in its own process (LorvoRo.exe, in the program's folder), so that
    /// it keeps spinning while the caller's UI thread is blocked.
    /// </summary>
    public static class ProgressWindows
    {
        /// <summary>The message that FormProgress's message filter closes on.</summary>
        internal const int WM_CLOSEPROGRESS = 32768;

        private const string ProgramName = "LorvoRo.exe";

        private static Process m_process;

        internal static bool IsRunning
        {
            get { return m_process != null && !m_process.HasExited; }
        }

        /// <summary>
        /// Starts LorvoRo.exe with the given switches, unless a busy window is already up.
        /// </summary>
        internal static void Show(string arguments)
        {
            if (IsRunning)
            {
                return;
            }

            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ProgramName), arguments);
            info.UseShellExecute = false;
            m_process = Process.Start(info);
        }

        /// <summary>
        /// Sends the close message to every thread of the busy window's process. With waitForExit
        /// it returns once that process has ended, so that a following message box is not hidden
        /// behind the top-most busy window.
        /// </summary>
        internal static void Hide(bool waitForExit)
        {
            Process process = m_process;
            m_process = null;
            if (process == null || process.HasExited)
            {
                return;
            }

            // The filter only sees messages once the message loop runs.
            process.WaitForInputIdle(5000);
            process.Refresh();
            foreach (ProcessThread thread in process.Threads)
            {
                User32.PostThreadMessage(thread.Id, WM_CLOSEPROGRESS, IntPtr.Zero, IntPtr.Zero);
            }

            if (waitForExit)
            {
                process.WaitForExit(5000);
            }
        }
    }
}
