using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace LibSHSplashWindow
{
    /// <summary>
    /// The start-up splash: the SHSplashWindow program shown over the board's area while the
    /// program starts, and ended once a board is up.
    /// </summary>
    public static class LibSHSplashWindow
    {
        private const string SplashProcessName = "SHSplashWindow";

        private static string SplashPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SplashProcessName + ".exe"); }
        }

        /// <summary>
        /// Shows the splash centred on the primary screen.
        /// </summary>
        public static void ShowSplashWindow()
        {
            StartSplash(string.Empty);
        }

        /// <summary>
        /// Shows the splash centred on the given area (the board about to open).
        /// </summary>
        public static void ShowSplashWindow(int left, int top, int width, int height)
        {
            StartSplash(string.Format("{0} {1} {2} {3}", left, top, width, height));
        }

        /// <summary>
        /// Shows the splash over a wide board: monitorCount boards side by side, width and height
        /// being the whole board's size.
        /// </summary>
        public static void ShowSplashWindow(int monitorCount, int width, int height)
        {
            StartSplash(string.Format("0 0 {0} {1} {2}", width, height, monitorCount));
        }

        private static void StartSplash(string arguments)
        {
            if (Process.GetProcessesByName(SplashProcessName).Any() || !File.Exists(SplashPath))
                return;
            try
            {
                Process.Start(new ProcessStartInfo(SplashPath, arguments) { UseShellExecute = false });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Ends the splash (closing its window, else ending its process).
        /// </summary>
        public static void HideSplashWindow()
        {
            foreach (Process splash in Process.GetProcessesByName(SplashProcessName))
            {
                try
                {
                    if (!splash.CloseMainWindow() || !splash.WaitForExit(1000))
                        splash.Kill();
                }
                catch (Exception)
                {
                }
                finally
                {
                    splash.Dispose();
                }
            }
        }

        /// <summary>
        /// Whether a splash is still running; splashWindow gets its window handle.
        /// </summary>
        public static bool IsSplashWindowRunning(ref IntPtr splashWindow)
        {
            Process splash = Process.GetProcessesByName(SplashProcessName).FirstOrDefault();
            if (splash == null)
            {
                splashWindow = IntPtr.Zero;
                return false;
            }
            using (splash)
            {
                splashWindow = splash.MainWindowHandle;
                return !splash.HasExited;
            }
        }
    }
}
