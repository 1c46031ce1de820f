namespace ConfigureTouchPanels
{
    using System;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Windows;

    /// <summary>
    /// Class that provides single instance for the application.
    /// </summary>
    public static class SingleInstance
    {
        /// <summary>
        /// If a message box is currently shown and being displayed to user then set the value to true.
        /// </summary>
        public static bool isMessageDisplayed;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Gets the owner of the given process.
        /// </summary>
        /// <param name="processID">Existing process id.</param>
        /// <returns>Returns the owner of the same process.</returns>
        public static string GetProcessOwner(int processID)
        {
            string query = "Select * from Win32_Process Where ProcessID = " + processID;
            string processOwner = "NO OWNER";
            try
            {
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string[] argList = new string[] { string.Empty, string.Empty };
                        // GetOwner fills the array in place: index 0 receives the user and index 1
                        // the domain.
                        int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                        if (returnVal == 0)
                        {
                            // return DOMAIN\user
                            processOwner = argList[1] + "\\" + argList[0];
                            return processOwner;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return processOwner;
        }

        /// <summary>
        /// Manages display of messages to the user.
        /// </summary>
        /// <param name="message">Message content.</param>
        /// <param name="messageBoxButton">The message box button to display.</param>
        /// <param name="messageBoxImage">The message box image to display.</param>
        /// <param name="parent">Parent window</param>
        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, Window parent = null)
        {
            MessageBoxResult result = MessageBoxResult.None;
            string title = Properties.Resources.Title;
            // The flag stays true while the modal box is open; if Show throws it is never reset.
            isMessageDisplayed = true;
            if (parent != null)
            {
                // Passing a parent makes the box modal to that window rather than unowned.
                result = MessageBox.Show(parent, message, title, messageBoxButton, messageBoxImage);
            }
            else
            {
                result = MessageBox.Show(message, title, messageBoxButton, messageBoxImage);
            }

            isMessageDisplayed = false;
            return result;
        }

        /// <summary>
        /// Brings the main window of the named process to the foreground.
        /// </summary>
        /// <param name="processName">Existing process name.</param>
        public static void ActivateApp(string processName)
        {
            var procs = System.Diagnostics.Process.GetProcessesByName(processName);
            // Only the first process found by name is activated; a zero handle, from a process
            // without a main window, has no effect.
            if (procs.Count() > 0)
            {
                SetForegroundWindow(procs[0].MainWindowHandle);
            }
        }
    }
}
