using System;
using System.IO;
using System.Windows;

namespace LicenseRegistration.Framework
{
    /// <summary>
    /// Settings the caller hands to the licence screens, and helpers to place them.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Culture folder name under .\eula that holds license.rtf.
        /// </summary>
        public static string LicenseRTFCultureString = "en-US";

        public static bool UseSoftKeyBoard = false;

        public static bool IsWideBoard = false;

        /// <summary>
        /// Left edge at which the caller wants its dialogs, 0 for none.
        /// </summary>
        public static double windowLeftValue = 0;

        /// <summary>
        /// Position for a view of the given size (height in X, width in Y) at the caller's left
        /// value, centred vertically on the parent. Without a left value X is 0, and the caller
        /// centres the view on its owner instead.
        /// </summary>
        public static Point GetWindowPosition(double leftValue, Point viewSize, Window parent)
        {
            if (parent == null || leftValue <= 0)
                return new Point(0, 0);

            double top = parent.Top;
            if (!double.IsNaN(viewSize.X) && parent.ActualHeight > viewSize.X)
                top += (parent.ActualHeight - viewSize.X) / 2;
            return new Point(leftValue, top);
        }

        /// <summary>
        /// Opens the Windows touch keyboard when the caller asked for a soft keyboard.
        /// </summary>
        public static void LoadOnscreenKeyBoard()
        {
            if (!UseSoftKeyBoard)
                return;
            try
            {
                string commonFiles = Environment.GetEnvironmentVariable("CommonProgramW6432");
                string processPath = string.IsNullOrEmpty(commonFiles)
                    ? @"C:\Program Files\Common Files\microsoft shared\ink\TabTip.exe"
                    : Path.Combine(commonFiles, @"microsoft shared\ink\TabTip.exe");
                System.Diagnostics.Process.Start(processPath);
            }
            catch (Exception)
            { }
        }
    }
}
