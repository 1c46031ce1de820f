using CustomizeSettingsTool.Properties;
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows;

namespace CustomizeSettingsTool.ViewModelService
{
    /// <summary>
    /// Single Instance Handler Class
    /// </summary>
    public static class SingleInstance
    {
        /// <summary>
        /// Win32 function that is used to fetch the focus on the existing window
        /// </summary>
        /// <param name="hWnd">HWND returned by the Win32 GetWindow Function</param>
        /// <returns>Bool value true of false</returns>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        public static bool isMessageDisplayed = false;

        /// <summary>
        /// Get the owner of the process based on Process ID 
        /// </summary>
        /// <param name="processID">the ID of the process</param>
        /// <returns>process owner</returns>
        public static string GetProcessOwner(int processID)
        {
            // WMI query on the numeric process id; the id is an int, so the query text holds only
            // digits.
            string query = "Select * from Win32_Process Where ProcessID = " + processID;
            string processOwner = "NO OWNER";
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        string[] argList = new string[] { string.Empty, string.Empty };
                        // GetOwner fills the array with user then domain and returns 0 on success.
                        int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                        if (returnVal == 0)
                        {
                            // return DOMAIN\user
                            processOwner = argList[1] + "\\" + argList[0];
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // "NO OWNER" is kept when the process is gone, WMI fails, or GetOwner returns a
            // non-zero code.
            return processOwner;
        }

        /// <summary>
        /// To display messages in a pensoft custom window instead of plain Message box.
        /// </summary>
        /// <param name="message">message to be displayed</param>
        /// <param name="messageBoxButton">messageBoxButton select how many buttons should be there in messages</param>
        /// <param name="messageBoxImage">messageBoxImage defines the image to be displayed in custom message box</param>
        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, Window parent = null)
        {
            MessageBoxResult result = MessageBoxResult.None;
            string title = Resources.Title;
            // The flag is set only while the message box is open and cleared when it returns.
            isMessageDisplayed = true;

            if (parent != null)
            {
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
        /// The method used to bring the existing instance of programs.
        /// </summary>
        public static void ActivateApp(string processName)
        {
            //Get the Process Handle using the process name
            Process[] processes = Process.GetProcessesByName(processName);

            //if running process exists
            if (processes.Count() > 0)
            {
                //Set the handle of the existing instance of the program to the foreground.
                SetForegroundWindow(processes[0].MainWindowHandle);
            }

        }
    }
}
