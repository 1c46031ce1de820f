/*
 * Finds the pen software's app data folder and reads string values from the local machine registry
 * for the rest of the tool. GetAppDataFolder asks GetHKLMRegistryValue for the AppDataType setting
 * to choose between the per-user data folder and the all-users data folder. Both methods swallow
 * the errors they catch and fall back to a default instead of throwing.
 */
using System;
using System.IO;

namespace PensoftCLITool
{
    public static class Globals
    {
        /// <summary>
        /// Passed to the controller as its sheet limit when it is initialized.
        /// </summary>
        public static int MaxNumberOfSheets = 1000;
        internal static string GetAppDataFolder()
        {
            // The default is the per-user local application data folder. It is used when the value
            // is missing or is neither user nor common, compared case-insensitively.
            string AppDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
            try
            {
                string registryValue = GetHKLMRegistryValue(@"Software\SHARP\PenSoftware", "AppDataType");

                if (!string.IsNullOrEmpty(registryValue))
                {
                    if (string.Compare(registryValue, "user", true) == 0)
                    {
                        AppDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
                    }
                    else if (string.Compare(registryValue, "common", true) == 0)
                    {
                        // A value of common selects the all-users program data folder instead.
                        AppDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");
                    }
                }

                // The chosen path is returned whether or not the folder exists; it is not created
                // here.
                if (new DirectoryInfo(AppDataFolderPath).Exists)
                {
                    return AppDataFolderPath;
                }
            }
            catch
            {
            }
            return AppDataFolderPath;
        }
        internal static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            string oRetVal = string.Empty;
            try
            {
                // An empty key path returns an empty string without touching the registry.
                if (string.IsNullOrEmpty(HKLMRegistryKeyPath))
                {
                    return string.Empty;
                }
                Microsoft.Win32.RegistryKey oRKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);
                if (oRKey == null)
                {
                    // If the key is absent, it is looked up again with every occurrence of
                    // Software in the path replaced by Software\Wow6432Node.
                    string key = HKLMRegistryKeyPath.Replace("Software", @"Software\Wow6432Node");
                    oRKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
                }
                if (oRKey != null)
                {
                    object value = oRKey.GetValue(registryKey);
                    if (value != null)
                    {
                        // Any value type is converted with ToString, and a missing value leaves
                        // the result empty.
                        oRetVal = value.ToString();
                    }
                    oRKey.Close();
                }

            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            catch (NullReferenceException)
            {
            }
            // The listed exceptions yield an empty string; any other exception type reaches the
            // caller.
            return oRetVal;
        }
    }
}
