using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows;

namespace Applications.MailMemberUI
{
    public class SettingsUtilities
    {
        internal static string GetAppDataFolder()
        {
            // This is the fallback path, used when no registry setting applies or when any
            // exception is swallowed below.
            string appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");

            // Context appDataFolderPath
            try
            {
                // An Embedded install uses a fixed folder on drive D and skips the registry lookup
                // and the existence check.
                if (IsMichigan2STB())
                {
                    appDataFolderPath = @"D:\user\PenSoftware";
                }
                else
                {
                    string AppDataFeatureType = String.Empty;

                    // If the OS is 64 bits
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // Get the Okf appdata type from registry
                        AppDataFeatureType = SettingsUtilities.GetHKLMRegistryValue("Software\\Wow6432Node\\SHARP\\PenSoftware", "AppDataType");
                    }
                    else
                    {
                        // Get the Okf appdata type from registry
                        AppDataFeatureType = SettingsUtilities.GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "AppDataType");
                    }

                    // If the appDataFeature type is not 'user' or 'common' Or if its not null
                    if (string.IsNullOrEmpty(AppDataFeatureType) == false)
                    {
                        // If it is 'user'
                        if ((string.Compare(AppDataFeatureType, "user", true) == 0))
                        {
                            // Set appDataFolder as path of Local AppData 
                            appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");                            
                        }
                        // If it is 'common'
                        else if ((string.Compare(AppDataFeatureType, "common", true) == 0))
                        {
                            // Set appDataFolder as path of Comman AppData
                            appDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");                           
                        }

                    }

                    // Check if the directory - 'appDataFolderPath' exists in the system
                    DirectoryInfo FolderInfo = new DirectoryInfo(appDataFolderPath);

                    // If the directory is already exists.
                    if (FolderInfo.Exists == true)
                    {
                        // Returns the same path whether or not the folder exists; this check does
                        // not change the result.
                        return appDataFolderPath;
                    }
                }
            }
            catch
            {
                // Any Exception
            }
            // Context appDataFolderPath - END

            return appDataFolderPath;
        }

        internal static string GetLocalApplicationDataFolder()
        {
            // Unlike GetAppDataFolder, this always uses LocalApplicationData and creates the
            // folder if it is missing.
            string localAppDataFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
            if (!System.IO.Directory.Exists(localAppDataFolderPath))
            {
                System.IO.Directory.CreateDirectory(localAppDataFolderPath);
            }
            return localAppDataFolderPath;            
        }

        public static bool IsMichigan2STB()
        {
            bool isValid = false;
            // Reads only the Wow6432Node path, whatever the OS bitness.
            string pensoftwareType = GetHKLMRegistryValue("Software\\Wow6432Node\\SHARP\\PenSoftware", "Type");
            if (pensoftwareType != null)
            {
                // if the key exists and value is "Embedded"
                if (string.IsNullOrEmpty(pensoftwareType) == false && string.Compare(pensoftwareType, "Embedded", true, CultureInfo.InvariantCulture) == 0)
                {
                    isValid = true;
                }
            }
          
            return isValid;
        }

        /// <summary>
        /// Gets the value fromy the registry key under localmachine.
        /// </summary>
        /// <param name="HKLMRegistryKeyPath">The path where in the value exists</param>
        /// <param name="registryKey">The registry key</param>
        /// <returns>Value from Registry Key</returns>
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            // Returns an empty string, never null, when the key or value is missing or access
            // fails. Callers test with IsNullOrEmpty.
            string value = string.Empty;

            try
            {
                // Get the Registry key from RegistryKeyPath
                RegistryKey Key = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);
                
                // If the Key Returns a valid value
                if (Key != null)
                {
                    // Get the corresponsing Value for the Key
                    object _value = Key.GetValue(registryKey);

                    // If Key returns valid value
                    if (_value != null)
                    {
                        // Set the value valuem
                        value = _value.ToString();
                    }

                    // The key is closed only when the value has been read without an exception.
                    Key.Close();
                }
            }
            catch (ArgumentNullException argumentNullException)
            {
                // Null Exception handling
            }
            catch (SecurityException securityException)
            {
                // Security Exception handling
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                // ObjectDisposedException handling
            }
            catch (UnauthorizedAccessException objectDisposedException)
            {
                // UnauthorizedAccessException handling
            }
            catch (IOException IOException)
            {
                // IO Exception handling
            }
            catch (NullReferenceException nullreferenceException)
            {
                // Null Reference Exception handling
            }

            return value;
        }

        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage)
        {
            string messageBoxTitle = "Customize setting tool";
            return MessageBox.Show(message, messageBoxTitle, messageBoxButton, messageBoxImage);
        }
    }
}
