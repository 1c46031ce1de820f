/*
 * Reads and writes the tool's settings as CustomizeSettings.xml in a data folder chosen from the
 * machine registry, and offers registry and message-box helpers. GetAppDataFolder uses a fixed
 * path when IsMichigan2STB finds the registry Type set to Embedded. Otherwise it uses the per-user
 * or common application data folder, as the AppDataType value says, with per-user as the fallback.
 * DeSerializeSettings returns null when an existing file cannot be parsed and writes a default
 * file when none exists. SerializeSettings lets write errors reach its caller, and
 * GetHKLMRegistryValue returns an empty string for a missing key or value and for the caught
 * errors.
 */
using CustomizeSettingsTool.Models;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.IO;
using System.Security;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace CustomizeSettingsTool.ViewModelService
{
    public class SettingsUtilities
    {
        #region public methods

        /// <summary>
        /// Serialize customize setting
        /// </summary>
        /// <param name="settings"> settings data</param>
        public static void SerializeSettings(CustomSettings settings)
        {
            string appDataFolder = GetAppDataFolder();

            // The folder is created first so StreamWriter can open the file. A failure here sits
            // outside the try and also reaches the caller.
            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }

            appDataFolder = Path.Combine(appDataFolder, "CustomizeSettings.xml");
            // Write failures reach the caller, so it can tell whether the settings were
            // saved.
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(CustomSettings));
                // Overwrites any existing file, and the writer is disposed before the exception is
                // rethrown.
                using (TextWriter textWriter = new StreamWriter(appDataFolder))
                {
                    xs.Serialize(textWriter, settings);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deserialize customize setting
        /// </summary>
        /// <returns> customize setting return type</returns>
        public static CustomSettings DeSerializeSettings()
        {
            CustomSettings deserializedCustomSettings;

            string appDataFolder = GetAppDataFolder();

            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }

            appDataFolder = Path.Combine(appDataFolder, "CustomizeSettings.xml");

            // When the file exists but cannot be read or parsed, the catch returns null rather
            // than defaults, leaving the fallback to the caller.
            if (File.Exists(appDataFolder))
            {
                try
                {
                    // DTD processing is prohibited and no resolver is set, so a file containing a
                    // DOCTYPE fails to load and yields null.
                    using (StreamReader streamReader = new StreamReader(appDataFolder))
                    using (XmlReader xmlReader = XmlReader.Create(streamReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                    {
                        var deSerializeData = new XmlSerializer(typeof(CustomSettings));
                        deserializedCustomSettings = (deSerializeData.Deserialize(xmlReader) as CustomSettings);
                    }
                }
                catch (Exception)
                {
                    deserializedCustomSettings = null;
                }
            }
            else
            {
                //Create New
                CustomSettings settings = new CustomSettings();
                // A missing file is created from the defaults so later loads find it. A write
                // error here is not caught and reaches the caller.
                XmlSerializer xs = new XmlSerializer(typeof(CustomSettings));
                using (TextWriter textWriter = new StreamWriter(appDataFolder))
                {
                    xs.Serialize(textWriter, settings);
                }

                deserializedCustomSettings = settings;
            }

            return deserializedCustomSettings;
        }

        /// <summary>
        /// Used to get local appdata folder path.
        /// </summary>
        internal static string GetAppDataFolder()
        {
            // The per-user default is kept when the registry value is missing, empty, or neither
            // "user" nor "common".
            string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");

            try
            {
                //Read the data from user folder for michigan2 STBs                
 if (IsMichigan2STB())
                {
                    // Embedded machines use this fixed folder without checking whether it exists.
                    appDataFolder = "D:\\user\\PenSoftware";
                }
                else
                {
                    string appdataTypeRegistryValue = String.Empty;

                    // On a 64-bit OS, the 32-bit registry view is read through the Wow6432Node
                    // path.
                    if (Environment.Is64BitOperatingSystem)
                    {
                        appdataTypeRegistryValue = GetHKLMRegistryValue("Software\\Wow6432Node\\SHARP\\PenSoftware", "AppDataType");
                    }
                    else
                    {
                        appdataTypeRegistryValue = GetHKLMRegistryValue("Software\\SHARP\\PenSoftware", "AppDataType");
                    }

                    if (!string.IsNullOrEmpty(appdataTypeRegistryValue))
                    {
                        // The comparisons ignore case, so "USER" or "Common" also match.
                        if (string.Compare(appdataTypeRegistryValue, "user", true) == 0)
                        {
                            appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
                        }
                        else if (string.Compare(appdataTypeRegistryValue, "common", true) == 0)
                        {
                            appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");
                        }
                    }

                    if (new DirectoryInfo(appDataFolder).Exists)
                    {
                        return appDataFolder;
                    }
                }                
            }
            catch { }
            // Any exception while choosing the folder leaves whatever path was set before it
            // occurred.
            return appDataFolder;
        }

        /// <summary>
        /// Use to check whether application has been installed in STB
        /// </summary>
        /// <returns>true if success false otherwise</returns>
        public static bool IsMichigan2STB()
        {
            bool isInSTB = false;
            // Reads the Wow6432Node path whatever the OS bitness; "Embedded" matches in any letter
            // case.
            string type = GetHKLMRegistryValue("Software\\Wow6432Node\\SHARP\\PenSoftware", "Type");

            if (!string.IsNullOrEmpty(type) && (string.Compare(type, "Embedded", true, CultureInfo.InvariantCulture) == 0))
            {
                isInSTB = true;
            }

            return isInSTB;
        }

        /// <summary>
        /// Gets the HKLM registry key value.
        /// </summary>
        /// <param name="HKLMRegistryKeyPath">The registry key path under HKLM.</param> 
        /// <param name="registryKey">The value name.</param> 
        /// <returns>Value of the key.</returns>
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            string strValue = string.Empty;
            try
            {
                // OpenSubKey opens the key read-only and returns null when it is absent, which
                // leaves the empty-string result.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);

                if (rk != null)
                {
                    object value = rk.GetValue(registryKey);
                    if (value != null)
                    {
                        // Non-string values are converted with ToString; for example, a DWORD of 1
                        // becomes "1".
                        strValue = value.ToString();
                    }

                    rk.Close();
                }
            }
            catch (ArgumentNullException) { }
            catch (SecurityException) { }
            catch (ObjectDisposedException) { }
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
            catch (NullReferenceException) { }
            return strValue;
        }

        /// <summary>
        /// Used to show pensoft message box.
        /// </summary>
        /// <param name="message"> Message content</param>
        /// <param name="messageBoxButton">MessageBox buttons</param>
        /// <param name="messageBoxImage">MessageBox Image type</param>
        /// <returns>Message box result</returns>
        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage)
        {
            // The title is fixed text here, whereas SingleInstance.ShowPensoftMessage reads its
            // title from resources.
            string title = "Customize setting tool";

            return MessageBox.Show(message, title, messageBoxButton, messageBoxImage);
        }
        #endregion
    }
}
