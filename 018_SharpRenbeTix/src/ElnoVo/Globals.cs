/*
 * Static helpers shared by the pen software: they detect an embedded installation from a registry
 * value, measure the current monitor's working area in device-independent units, choose and create
 * the application data folder, read machine-wide registry values, take a pen id out of a pressure
 * value and time operations. IsMichigan2STB is built on GetHKLMRegistryValue.
 * GetCurrentMonitorWorkSize and GetAppDataFolder both branch on it, so one registry value switches
 * screen size and storage location together. Nothing is cached, so each call reads the registry
 * again.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Sharp.RenbeTix.ElnoVo
{
    internal class Globals
    {
        /// <summary>
        /// GetCurrentMonitorWorkSize returns this fixed size instead of measuring the screen
        /// whenever IsMichigan2STB is true.
        /// </summary>
        private static Size Michigan2STBWorkSize           = new Size(1920, 1055);

        /// <summary>
        /// Total number of controls for Main canvas
        /// </summary>
        public const int MainCanvasTotalOutputControls = 10;

        public const int SubCanvasTotalOuputControls = 5;

        internal const int DigitizerPenID           = 11;
        internal const int Sapphire2mmid            = 9;
        internal const int Sapphire4mmid            = 10;

        public static byte GetAlphaValue()
        {
            return 128;
        }

        /// <summary>
        /// The pen id is the last two of six formatted decimals. For 0.500009 the text is
        /// "0.500009", so characters 6 and 7 give "09" and the id is 9. For 0.500011 they give 11,
        /// which is above 10 and becomes 0. A pressure of 10 or more has a longer integer part,
        /// which shifts the characters read.
        /// </summary>
        public static int GetPenIdinPressureFactor(float pressure)
        {
            String pressureStr = pressure.ToString("0.000000");
            pressureStr.Substring(0, 6);
            int penId = int.Parse(pressureStr.Substring(6, 2));
            if (penId > 10)
                penId = 0;

            return penId;
        }

        /// <summary>
        /// Uses the given window's handle if it has one, otherwise the process main window, to find
        /// the screen. WorkingArea is in physical pixels and is scaled by 96/DPI, so 1920x1040 at
        /// 144 DPI becomes 1280x693.33.
        /// </summary>
        public static Size GetCurrentMonitorWorkSize(Window referenceBoard = null)
        {            
            IntPtr referenceWindowHandle = IntPtr.Zero;
            if(referenceBoard != null)
            {                
                referenceWindowHandle = new WindowInteropHelper(referenceBoard).Handle;
            }

            if (!IsMichigan2STB())
            {
                Point currentScalingFactorForDPI = GetCurrentScalingFactorForDPI();
                var currentScreen = System.Windows.Forms.Screen.FromHandle(
                    (IntPtr.Zero == referenceWindowHandle)? Process.GetCurrentProcess().MainWindowHandle : referenceWindowHandle);
                return new Size(currentScreen.WorkingArea.Width * currentScalingFactorForDPI.X, currentScreen.WorkingArea.Height * currentScalingFactorForDPI.Y);
            }
            else
            {
                return Michigan2STBWorkSize;
            }
        }

        /// <summary>
        /// Divides 96 by the desktop's DPI from a screen Graphics, so 96 DPI gives 1.0 and 120 DPI
        /// gives 0.8 on each axis.
        /// </summary>
        public static Point GetCurrentScalingFactorForDPI()
        {
            var result = new Point(1, 1);
            using(var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                result.X = (double)(96f / graphics.DpiX);
                result.Y = (double)(96f / graphics.DpiY);
            }

            return result;
        }

        /// <summary>
        /// True only when the Type value reads "Embedded" in any letter case; a missing key or a
        /// failed read gives an empty string and so false.
        /// </summary>
        public static bool IsMichigan2STB()
        {
            bool hasRegistryKeyOfTypeEmbedded = false;
            string softwareType = GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "Type");

            if (!String.IsNullOrEmpty(softwareType) &&
                (0 == String.Compare(softwareType, "Embedded", true, CultureInfo.InvariantCulture)))
            {
                hasRegistryKeyOfTypeEmbedded = true;
            }

            return hasRegistryKeyOfTypeEmbedded;
        }

        /// <summary>
        /// Embedded installs get a fixed drive path that is never checked or created. Otherwise
        /// AppDataType "user" or "common", in any case, picks the per-user or all-users folder, and
        /// any other value keeps the per-user default. If anything throws, the chosen path is still
        /// returned and may not exist.
        /// </summary>
        public static string GetAppDataFolder()
        {
            string appDataFolder = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                Path.Combine("Sharp", "Pensoftware"));
            try
            {
                if (IsMichigan2STB())
                {
                    appDataFolder = "D:\\user\\PenSoftware";
                }
                else
                {
                    string appDataType = GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "AppDataType");
                    if (!string.IsNullOrEmpty(appDataType))
                    {
                        if (0 == string.Compare(appDataType, "user", true))
                        {
                            appDataFolder = System.IO.Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                Path.Combine("Sharp", "Pensoftware"));
                        }
                        else if (0 == string.Compare(appDataType, "common", true))
                        {
                            appDataFolder = System.IO.Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                Path.Combine("Sharp", "Pensoftware"));

                        }
                    }

                    var appDataFolderInfo = new System.IO.DirectoryInfo(appDataFolder);
                    if (appDataFolderInfo.Exists)
                        return appDataFolder;

                    System.IO.Directory.CreateDirectory(appDataFolder);
                }
            }
            catch { }

            return appDataFolder;
        }


        /// <summary>
        /// Returns the value as text, so a DWORD comes back as decimal digits. An empty path, a
        /// missing key or value, or any caught exception gives an empty string.
        /// </summary>
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            string registryValue = string.Empty;
            if (string.IsNullOrEmpty(HKLMRegistryKeyPath))
                return string.Empty;

            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);
                if ( null == rk)
                {
                    // Retries in the 32-bit registry view. Replace is case-sensitive, so a path
                    // spelled "SOFTWARE" is not redirected.
                    string wow6432HKLMRegistryKeyPath = HKLMRegistryKeyPath.Replace("Software", "Software\\Wow6432Node");
                    rk = Registry.LocalMachine.OpenSubKey(wow6432HKLMRegistryKeyPath);
                }

                if (rk != null)
                {
                    Object o = rk.GetValue(registryKey);
                    if (o != null)
                    {
                        registryValue = o.ToString();
                    }
                    rk.Close();
                }
            }
            catch (ArgumentNullException) { }
            catch (System.Security.SecurityException) { }
            catch (ObjectDisposedException) { }
            catch (UnauthorizedAccessException) { }
            catch (System.IO.IOException) { }
            catch (NullReferenceException) { }
            return registryValue;
        }



        /// <summary>
        /// Subtracts the input start time from the current UTC time to compute the time taken for the operation in milliseconds
        /// </summary>
        public static string GetTimeDifference(DateTime startTime)
        {
            // Subtract ignores DateTime.Kind, so startTime must be UTC or the result shifts by the
            // UTC offset. The text uses the current culture, e.g. "1500.25".
            TimeSpan Span = DateTime.UtcNow.Subtract(startTime);
            double val = Span.TotalSeconds * 1000;
            return val.ToString();
        }

    }
}
