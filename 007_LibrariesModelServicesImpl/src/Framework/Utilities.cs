using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;

namespace Libraries.UI.Framework
{
    /// <summary>
    /// Settings the mail program takes from its command line and helpers the mail views and model
    /// services share.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Mail routes. SMTP is also the route of the address book's LDAP mode (mail always goes
        /// out by SMTP there); GOOGLE is the Gmail/OAuth2 route.
        /// </summary>
        public enum eMAILSERVER
        {
            SMTP,
            GOOGLE
        }

        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, int wParam, int lParam);

        // Kept as object so this class loads where WPF does not.
        private static object activeWindow;

        /// <summary>
        /// The window that owns the next dialog.
        /// </summary>
        public static Window ActiveWindow
        {
            get { return (Window)activeWindow; }
            set { activeWindow = value; }
        }

        public static string AppDataFolderPath { get; set; }

        public static string LocalApplicationDataFolderPath { get; set; }

        /// <summary>
        /// Name of the licence type (EnumLicenseType of LicenseRegistration); Basic until told.
        /// </summary>
        public static string LicenseType { get; set; } = "Basic";

        public static string LicenseRTFCultureString { get; set; } = "en-US";

        public static double MenuSize4K { get; set; } = 1;

        public static bool IsWideBoard { get; set; }

        public static bool UseSoftKeyBoard { get; set; }

        /// <summary>
        /// Seconds to wait for the Google sign-in.
        /// </summary>
        public static double GMAILTimeOutValue { get; set; } = 60;

        public static Point GetCurrentScalingFactorForDPI()
        {
            Point factor = new Point(1, 1);
            using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                factor.X = 96 / g.DpiX;
                factor.Y = 96 / g.DpiY;
            }
            return factor;
        }

        public static bool IsValidEmail(string email)
        {
            return !string.IsNullOrEmpty(email) && Regex.IsMatch(email, @"^[^@\s,]+@[^@\s,]+\.[^@\s,]+$");
        }

        /// <summary>
        /// A directory user name: "user", "DOMAIN\user" or "user@domain", without the characters
        /// the directory refuses in account names.
        /// </summary>
        public static bool IsValidUserID(string userID)
        {
            return !string.IsNullOrWhiteSpace(userID) && Regex.IsMatch(userID, @"^[^""/\[\]:;|=,+*?<>]+$");
        }

        public static bool IsValidPortNumber(string port)
        {
            int value;
            return int.TryParse(port, out value) && value > 0 && value <= 65535;
        }

        /// <summary>
        /// Starts the Windows touch keyboard when the pen program asked for it (-keyboard true).
        /// </summary>
        public static void LoadOnscreenKeyBoard()
        {
            if (!UseSoftKeyBoard)
                return;
            try
            {
                string commonFiles = Environment.GetEnvironmentVariable("CommonProgramW6432");
                string path = string.IsNullOrEmpty(commonFiles)
                    ? @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe"
                    : Path.Combine(commonFiles, @"microsoft shared\ink\TabTip.exe");
                Process.Start(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Closes the touch keyboard started by LoadOnscreenKeyBoard.
        /// </summary>
        public static void SoftKeyboardOff()
        {
            if (!UseSoftKeyBoard)
                return;
            try
            {
                IntPtr keyboard = FindWindow("IPTip_Main_Window", null);
                if (keyboard != IntPtr.Zero)
                    PostMessage(keyboard, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True when Google's servers answer.
        /// </summary>
        public static bool IsInternetConnectionAvailable()
        {
            if (!IsNetworkConnected())
                return false;
            try
            {
                using (var client = new WebClient())
                using (client.OpenRead("http://clients3.google.com/generate_204"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsNetworkConnected()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        /// <summary>
        /// Brings the active mail window back to the front, e.g. after the browser sign-in.
        /// </summary>
        public static void ActivateApplicationWindow()
        {
            Window window = ActiveWindow;
            if (window == null)
                return;
            window.Dispatcher.Invoke(() =>
            {
                window.Activate();
                window.Topmost = true;
                window.Topmost = false;
            });
        }

        /// <summary>
        /// Folder of the stored Gmail sign-in tokens of the mail sender.
        /// </summary>
        public static string GetMailServerCredentialpath()
        {
            return Path.Combine(LocalApplicationDataFolderPath, "credentials", "GmailMailServer");
        }
    }
}
