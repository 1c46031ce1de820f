using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace ConfigureTouchPanels
{
    [Serializable]
    public class Display
    {
        [XmlElement("DisplayLocation")]
        public System.Drawing.Point DisplayLocation { get; set; }

        [XmlElement("DisplaySize")]
        public System.Drawing.Size DisplaySize { get; set; }

        [XmlElement("IsTouchDisplay")]
        public bool IsTouchDisplay { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Display()
        {
            this.DisplayLocation = new System.Drawing.Point();
            // New entries default to a 1920x1080 touch display at the origin.
            this.DisplaySize = new System.Drawing.Size(1920, 1080);
            this.IsTouchDisplay = true;
        }

        /// <summary>
        /// Copies field by field; Point and Size are structs, so the new display shares nothing
        /// with the source.
        /// </summary>
        public Display(Display displaySettings)
        {
            this.DisplayLocation = displaySettings.DisplayLocation;
            this.DisplaySize = displaySettings.DisplaySize;
            this.IsTouchDisplay = displaySettings.IsTouchDisplay;
        }
    }

    [Serializable]
    public class ConfigureDisplay
    {
        [XmlElement("Display")]
        public System.Collections.Generic.List<Display> AllDisplays { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfigureDisplay()
        {
            AllDisplays = new System.Collections.Generic.List<Display>();
        }

        public ConfigureDisplay(ConfigureDisplay displays)
        {
            // A shallow copy: the list is new but both lists hold the same Display objects.
            this.AllDisplays = new System.Collections.Generic.List<Display>(displays.AllDisplays);
        }

        /// <summary>
        /// Get a list of Tokoroten connected displays
        /// </summary>
        /// <returns></returns>
        private System.Collections.Generic.List<Display> GetAllDisplays()
        {
            System.Collections.Generic.List<Display> allDisplays = new System.Collections.Generic.List<Display>();
            foreach (TokorotenScreen item in GetSortedScreenLayout())
            {
                allDisplays.Add(new Display()
                {
                    DisplayLocation = item.Screen.Bounds.Location,
                    DisplaySize = item.Screen.Bounds.Size,
                    IsTouchDisplay = item.IsTouchScreen,
                });
            }

            return allDisplays;
        }

        /// <summary>
        /// Gets an observable colletion of screens that are sorted based on the screen layout.
        /// </summary>
        /// <returns></returns>
        internal static ObservableCollection<TokorotenScreen> GetSortedScreenLayout()
        {
            ObservableCollection<TokorotenScreen> screens = new ObservableCollection<TokorotenScreen>();

            // Sort based on the screen layout.
            var sortedScreenLayout = System.Windows.Forms.Screen.AllScreens.OrderBy(screen => screen.WorkingArea.Left);

            for (int i = 0; i < sortedScreenLayout.Count(); i++)
            {
                // Every screen starts marked as touch, and ScreenId is the 1-based position in
                // that order.
                screens.Add(new TokorotenScreen() { IsTouchScreen = true, Screen = sortedScreenLayout.ToList()[i], ScreenId = i + 1 });
            }

            return screens;
        }
    }

    /// <summary>
    /// Utility class used to serialize and deserialize touch display settings.
    /// </summary>
    public static class TouchPanelUtilityClass
    {
        /// <summary>
        /// Serialize user specific display settings and stores in the App Data Path.
        /// </summary>
        /// <param name="settings"></param>
        public static void SerializeSettings(ConfigureDisplay settings)
        {
            string appDataFolder = TouchPanelUtilityClass.GetAppDataFolder();
            // The folder is created first because StreamWriter does not create missing
            // directories.
            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }

            appDataFolder = Path.Combine(appDataFolder, "UseTouchPanelSettings.xml");

            // Write errors are swallowed, so the caller is never told the settings were not saved.
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ConfigureDisplay));
                using (TextWriter writer = new StreamWriter(appDataFolder))
                {
                    serializer.Serialize(writer, settings);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get the serialized user specific display settings from the App Data Path.
        /// </summary>
        internal static ConfigureDisplay DeSerializeSettings()
        {
            ConfigureDisplay configureDisplay;
            string appDataFolder = TouchPanelUtilityClass.GetAppDataFolder();
            if (!Directory.Exists(appDataFolder))
            {
                Directory.CreateDirectory(appDataFolder);
            }

            appDataFolder = Path.Combine(appDataFolder, "UseTouchPanelSettings.xml");

            // Null means both no file and an unreadable or malformed file; callers treat the two
            // alike.
            if (File.Exists(appDataFolder))
            {
                try
                {
                    using (StreamReader streamReader = new StreamReader(appDataFolder))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ConfigureDisplay));
                        configureDisplay = serializer.Deserialize(streamReader) as ConfigureDisplay;
                    }
                }
                catch (Exception)
                {
                    configureDisplay = null;
                }
            }
            else
            {
                configureDisplay = null;
            }

            return configureDisplay;
        }

        /// <summary>
        /// The rule the OK button applies before saving: from two to three ticked panels.
        /// </summary>
        internal static bool IsTouchPanelCountValid(ObservableCollection<TokorotenScreen> screens)
        {
            int tokorotenCount = screens.ToList().Where(p => p.IsTouchScreen).Count();
            return !(tokorotenCount < Constants.MinNoOfBoardsInTokoroten || tokorotenCount > Constants.MaxNoOfBoardsInTokoroten);
        }

        /// <summary>
        /// Get Pensoft AppData directory by query registry.
        /// If the registry does not name the AppData type, the local application data directory is used.
        /// </summary>
        /// <returns>Pensoft AppData directory.</returns>
        internal static string GetAppDataFolder()
        {
            string appdata = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
            try
            {
                // An Embedded installation always uses a fixed path and ignores AppDataType.
                if (IsMichigan2STB())
                {
                    appdata = @"D:\user\PenSoftware";
                }
                else
                {
                    string registValue = string.Empty;
                    // On 64-bit Windows the key is read from the 32-bit registry view path.
                    if (System.Environment.Is64BitOperatingSystem)
                    {
                        registValue = GetHKLMRegistryValue(@"Software\Wow6432Node\SHARP\PenSoftware", "AppDataType");
                    }
                    else
                    {
                        registValue = GetHKLMRegistryValue(@"Software\SHARP\PenSoftware", "AppDataType");
                    }

                    if (!string.IsNullOrEmpty(registValue))
                    {
                        // Only "user" or "common", in any case, change the folder; any other value
                        // keeps the local default.
                        if (string.Compare(registValue, "user", true) == 0)
                        {
                            appdata = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
                        }
                        else if (string.Compare(registValue, "common", true) == 0)
                        {
                            appdata = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");
                        }
                    }

                    // Check directory
                    DirectoryInfo di = new DirectoryInfo(appdata);
                    // The path is returned even when the folder does not exist; callers create it
                    // where they need it.
                    if (di.Exists)
                    {
                        return appdata;
                    }
                }
            }
            catch
            {
            }

            return appdata;
        }

        /// <summary>
        /// Gets a value indicating whether the PC supports Michigan 2 STB.
        /// </summary>
        /// <returns>A value indicating whether the PC supports Michigan 2 STB</returns>
        public static bool IsMichigan2STB()
        {
            bool isMemSTB = false;

            // Always reads the Wow6432Node path, even on 32-bit Windows, where it will not be
            // found, so the result is false.
            string type = GetHKLMRegistryValue(@"Software\Wow6432Node\SHARP\PenSoftware", "Type");
            if (!string.IsNullOrEmpty(type) && string.Compare(type, "Embedded", true, CultureInfo.InvariantCulture) == 0)
            {
                isMemSTB = true;
            }

            return isMemSTB;
        }

        /// <summary>
        /// Gets the registry key value for HKLM registry with the given reg key path and the registry key name
        /// </summary>
        /// <param name="HKLMRegistryKeyPath">Registry key path</param>
        /// <param name="registryKey">Registry key name</param>
        /// <returns>Gets the registry key value</returns>
        
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            string registryKeyValue = string.Empty;
            try
            {
                // The key is opened read-only; a missing key or value yields an empty string,
                // never null.
                RegistryKey registryKeyPath = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath);
                if (registryKeyPath != null)
                {
                    object keyValue = registryKeyPath.GetValue(registryKey);

                    // Gets the value associated with the specified name.
                    if (keyValue != null)
                    {
                        registryKeyValue = keyValue.ToString();
                    }
                    registryKeyPath.Close();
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

            return registryKeyValue;
        }

        /// <summary>
        /// Manages display of messages to the user.
        /// </summary>
        /// <param name="message">Message content.</param>
        /// <param name="messageBoxButton">The message box button to display.</param>
        /// <param name="messageBoxImage">The message box image to display.</param>
        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage)
        {
            string title = "Configure touch panels";

            return MessageBox.Show(message, title, messageBoxButton, messageBoxImage);
        }
    }
}
