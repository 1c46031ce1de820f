using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Serialization;
using Microsoft.Win32;
using Sharp.RenbeTix.SHPenData;
using Forms = System.Windows.Forms;

namespace PenSoft
{
    /// <summary>
    /// The program's shared helpers: data folders, registry, monitors and scaling, settings files,
    /// helper processes and message boxes.
    /// </summary>
    public static partial class Globals
    {
        private const string PensoftRegistryPath = @"Software\SHARP\PenSoftware";
        private const string SettingsFileName = "PenSoftwareSettings.xml";
        private const string SearchEngineFileName = "SearchEngine.xml";

        // 4K means a primary screen of at least 3840 x 2160 physical pixels, either way round.
        private const int UHD_WIDTH = 3840;
        private const int UHD_HEIGHT = 2160;

        /// <summary>
        /// Work area used on the embedded (Michigan 2 STB) model; App sets it at start-up.
        /// </summary>
        public static Size Michigan2STBWorkSize = Constants.Michigan2STBWorkSize;

        /// <summary>
        /// True when the settings file was missing at start-up and the defaults were written.
        /// </summary>
        public static bool NewlyCreatedSettingFile = false;

        /// <summary>
        /// Position of the settings panel, kept for the next time it opens.
        /// </summary>
        public static Point settingsLocation = new Point(double.MinValue, double.MinValue);

        /// <summary>
        /// Sheets edited when the last save was asked for.
        /// </summary>
        public static int modifiedSheetCount = 0;

        /// <summary>
        /// The sheet copied by "copy sheet", pasted by "paste sheet".
        /// </summary>
        public static PageData CopiedPageData = null;

        /// <summary>
        /// True while a ShowPensoftMessage box is open.
        /// </summary>
        public static bool isMessageDisplayed = false;

        /// <summary>
        /// True while the custom file dialog is open.
        /// </summary>
        public static bool customFileDialogFlag = false;

        public static bool IsSharpMailRunning = false;

        public static readonly string[] SUPPORT_IMPORT_EXTENSION_WHITEBOARD = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".pdf", ".swsx", ".sws" };
        public static readonly string[] SUPPORT_IMPORT_EXTENSION_TRANSPARENTBOARD = { ".bmp", ".jpg", ".jpeg", ".png", ".gif", ".tif", ".tiff", ".swso" };

        #region Folders

        /// <summary>
        /// The data folder: local app data by default, the all-users folder when HKLM AppDataType
        /// is "common", and a fixed folder on the embedded model.
        /// </summary>
        public static string GetAppDataFolder()
        {
            string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sharp", "Pensoftware");
            try
            {
                if (IsMichigan2STB())
                {
                    return "D:\\user\\PenSoftware";
                }
                string appDataType = GetHKLMRegistryValue(PensoftRegistryPath, "AppDataType");
                if (string.Compare(appDataType, "common", true) == 0)
                {
                    appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Sharp", "Pensoftware");
                }
            }
            catch (Exception)
            {
            }
            return appDataFolder;
        }

        /// <summary>
        /// Creates the data folder and its Temp folder when they are missing.
        /// </summary>
        public static void CreatePensoftFolder()
        {
            try
            {
                Directory.CreateDirectory(GetAppDataFolder());
                Directory.CreateDirectory(Path.Combine(GetAppDataFolder(), "Temp"));
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// The program's temporary folder, ending with a separator (callers append file names).
        /// </summary>
        public static string GetTemporaryFolder()
        {
            string folder = Path.Combine(GetAppDataFolder(), "Temp");
            Directory.CreateDirectory(folder);
            return folder + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// A folder for one operation's temporary files; a new empty one when <paramref name="createNew"/>.
        /// </summary>
        public static string GetTempFolder(bool createNew)
        {
            string folder = Path.Combine(GetTemporaryFolder(), createNew ? Guid.NewGuid().ToString("N") : "Work");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static void DeleteFile(string filePath)
        {
            try
            {
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Deletes the files directly in a folder, keeping the folder.
        /// </summary>
        public static void DeleteAllFiles(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
                return;
            foreach (string file in Directory.GetFiles(folderPath))
            {
                DeleteFile(file);
            }
        }

        public static void DeleteFolder(string folderPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderPath) && Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// The path as a null-terminated UTF-16 string, as the Win32 security calls take it.
        /// </summary>
        public static string ConvertUnicode(string text)
        {
            if (text == null)
                return null;
            return Encoding.Unicode.GetString(Encoding.Unicode.GetBytes(text + "\0"));
        }

        #endregion

        #region Registry

        /// <summary>
        /// A value under HKLM (native view first, then Wow6432Node); empty when missing.
        /// </summary>
        public static string GetHKLMRegistryValue(string HKLMRegistryKeyPath, string registryKey)
        {
            string value = string.Empty;
            if (string.IsNullOrEmpty(HKLMRegistryKeyPath))
                return value;
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath)
                    ?? Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath.Replace("Software", @"Software\Wow6432Node"));
                if (key != null)
                {
                    object data = key.GetValue(registryKey);
                    if (data != null)
                        value = data.ToString();
                    key.Close();
                }
            }
            catch (Exception)
            {
            }
            return value;
        }

        /// <summary>
        /// Full paths (base\name) of the sub keys of an HKLM key.
        /// </summary>
        public static List<string> GetHKLMRegistrySubKeyEntry(string HKLMRegistryKeyPath)
        {
            var subKeys = new List<string>();
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath)
                    ?? Registry.LocalMachine.OpenSubKey(HKLMRegistryKeyPath.Replace("Software", @"Software\Wow6432Node"));
                if (key != null)
                {
                    subKeys.AddRange(key.GetSubKeyNames().Select(name => HKLMRegistryKeyPath + "\\" + name));
                    key.Close();
                }
            }
            catch (Exception)
            {
            }
            return subKeys;
        }

        /// <summary>
        /// The default value of an HKCU key; empty when missing.
        /// </summary>
        public static string GetHKCURegistryValue(string HKCURegistryKeyPath)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(HKCURegistryKeyPath))
                {
                    object data = key == null ? null : key.GetValue(string.Empty);
                    return data == null ? string.Empty : data.ToString();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void CreateHKCURegistryValue(string HKCURegistryKeyPath)
        {
            try
            {
                Registry.CurrentUser.CreateSubKey(HKCURegistryKeyPath).Close();
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Sets the default value of an HKCU key (the key is made when missing).
        /// </summary>
        public static void SetHKCURegistryValue(string HKCURegistryKeyPath, string value)
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(HKCURegistryKeyPath))
                {
                    key.SetValue(string.Empty, value ?? string.Empty);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        public static void DeleteHKCURegistryValue(string HKCURegistryKeyPath)
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(HKCURegistryKeyPath, false);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        #endregion

        #region Model and edition

        /// <summary>
        /// The embedded model: HKLM PenSoftware Type is "Embedded".
        /// </summary>
        public static bool IsMichigan2STB()
        {
            string softwareType = GetHKLMRegistryValue(PensoftRegistryPath, "Type");
            return 0 == string.Compare(softwareType, "Embedded", true, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// HKLM PenSoftware Education: "1" when the educational functions are installed.
        /// </summary>
        public static string CheckEducationFeature()
        {
            return GetHKLMRegistryValue(PensoftRegistryPath, "Education");
        }

        /// <summary>
        /// Colour-universal-design colours: on for Japanese (set from the settings' CUD flag).
        /// </summary>
        public static bool IsCUD()
        {
            var app = Application.Current as App;
            if (app != null && App.DefaultSettings != null && App.DefaultSettings.PensoftAppSettings != null)
                return App.DefaultSettings.PensoftAppSettings.CUD;
            return ExternalCultureSetting.GetCultureInfo() == "ja-JP";
        }

        /// <summary>
        /// The square menu (not the classic menu) is the current menu style.
        /// </summary>
        public static bool IsSquaremenu()
        {
            return App.DefaultSettings != null
                && App.DefaultSettings.PensoftAppSettings.getMenuStyle() == MenuStyle.SquareMenu;
        }

        /// <summary>
        /// Sheet expansion by gesture works when gestures are on.
        /// </summary>
        public static bool ISSheetExpansionGestureOn()
        {
            return App.DefaultSettings != null && App.DefaultSettings.PensoftAppSettings.IsGestureOn;
        }

        /// <summary>
        /// True when a layout holds an external-interface button (group or custom item) whose
        /// definition under HKLM PenSoftwareEx (its CommandID) is gone; the layout must then be reset.
        /// </summary>
        public static bool DoesExtInterfaceItemsExists(List<Squaremenu.SubSquareMenu> dynamicSettingsList)
        {
            if (dynamicSettingsList == null)
                return false;
            foreach (Squaremenu.SubSquareMenu item in dynamicSettingsList)
            {
                if (item >= Squaremenu.SubSquareMenu.Group00 && item <= Squaremenu.SubSquareMenu.Custom04
                    && string.IsNullOrEmpty(GetHKLMRegistryValue(@"Software\SHARP\PenSoftwareEx\" + item, "CommandID")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An insert-image item of a group is shown unless its Hide value asks otherwise: "1" hides
        /// it everywhere, "2" on the overlay board only.
        /// </summary>
        public static bool IsCustomInsertImageItemAllowed(string itemRegistryPath, bool isTransparent)
        {
            string hide = GetHKLMRegistryValue(itemRegistryPath, "Hide");
            if (string.IsNullOrEmpty(hide) || hide == "0")
                return true;
            return hide == "2" && !isTransparent;
        }

        #endregion

        #region Settings files

        private static string SettingsFilePath
        {
            get { return Path.Combine(GetAppDataFolder(), SettingsFileName); }
        }

        /// <summary>
        /// Reads the settings file. When it is missing or unreadable the given defaults are written
        /// to it (NewlyCreatedSettingFile tells which) and returned.
        /// </summary>
        public static SettingsManager DeSerializeSettings(SettingsManager defaultSettings)
        {
            string filePath = SettingsFilePath;
            NewlyCreatedSettingFile = false;
            if (File.Exists(filePath))
            {
                try
                {
                    using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        var settings = (SettingsManager)new XmlSerializer(typeof(SettingsManager)).Deserialize(stream);
                        if (settings != null && settings.PensoftAppSettings != null)
                            return settings;
                    }
                }
                catch (Exception ex)
                {
                    Log(ex);
                }
            }
            NewlyCreatedSettingFile = true;
            SerializeSettings(defaultSettings);
            return defaultSettings;
        }

        public static void SerializeSettings(SettingsManager settings)
        {
            string filePath = SettingsFilePath;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    new XmlSerializer(typeof(SettingsManager)).Serialize(stream, settings);
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// The web search engines from SearchEngine.xml in the data folder; empty when none.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<SearchEngine> DeSerializeSearchEngine()
        {
            string filePath = Path.Combine(GetAppDataFolder(), SearchEngineFileName);
            if (!File.Exists(filePath))
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SearchEngineFileName);
            try
            {
                if (File.Exists(filePath))
                {
                    using (var stream = File.OpenRead(filePath))
                    {
                        return (System.Collections.ObjectModel.ObservableCollection<SearchEngine>)new XmlSerializer(
                            typeof(System.Collections.ObjectModel.ObservableCollection<SearchEngine>)).Deserialize(stream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(ex);
            }
            return new System.Collections.ObjectModel.ObservableCollection<SearchEngine>();
        }

        /// <summary>
        /// Protects a password for the settings file (per user, base64).
        /// </summary>
        public static string EncryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password))
                return string.Empty;
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string DecryptPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword))
                return string.Empty;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encryptedPassword), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        #endregion

        #region Logging and messages

        /// <summary>
        /// Appends the exception to PenSoftware.log in the data folder.
        /// </summary>
        public static void Log(Exception ex)
        {
            if (ex == null)
                return;
            try
            {
                string folder = GetAppDataFolder();
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "PenSoftware.log"),
                    DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture) + " " + ex + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Logs the exception and tells the user with the given message.
        /// </summary>
        public static void HandleException(string message, Exception ex)
        {
            Log(ex);
            Window owner = Application.Current is App ? ((App)Application.Current).ActiveWindow : null;
            ShowPensoftMessage(message, MessageBoxButton.OK, MessageBoxImage.Error, owner);
        }

        /// <summary>
        /// The program's message box, owned by the given window when it is shown. A left position
        /// of -1 (or below) keeps the box centred on its owner.
        /// </summary>
        public static MessageBoxResult ShowPensoftMessage(string message, MessageBoxButton button, MessageBoxImage image, Window owner = null, double left = -1)
        {
            isMessageDisplayed = true;
            try
            {
                string caption = PenSoft.Properties.Resources.ApplicationTitle;
                if (owner != null && owner.IsLoaded && owner.IsVisible)
                    return MessageBox.Show(owner, message, caption, button, image);
                return MessageBox.Show(message, caption, button, image);
            }
            finally
            {
                isMessageDisplayed = false;
            }
        }

        public static void SetCustomFileDialogFlag(bool isOpen)
        {
            customFileDialogFlag = isOpen;
        }

        #endregion

        #region Monitors and scaling

        /// <summary>
        /// 96/DPI of the system: the factor that turns physical pixels into WPF units.
        /// </summary>
        public static Point GetCurrentScalingFactorForDPI()
        {
            var factor = new Point(1.0, 1.0);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                factor.X = 96 / graphics.DpiX;
                factor.Y = 96 / graphics.DpiY;
            }
            return factor;
        }

        /// <summary>
        /// The DPI factor times the menu enlargement chosen for 4K screens (Large 2, Medium 1.5).
        /// </summary>
        public static Point GetCurrentScalingFactor()
        {
            Point factor = GetCurrentScalingFactorForDPI();
            var app = Application.Current as App;
            MenuSize4K size = app != null ? app.ActualMenuSize4k : MenuSize4K.None;
            double scale = size == MenuSize4K.Large ? 2.0 : size == MenuSize4K.Medium ? 1.5 : 1.0;
            factor.X *= scale;
            factor.Y *= scale;
            return factor;
        }

        /// <summary>
        /// The primary screen has at least 3840 x 2160 physical pixels (either orientation).
        /// </summary>
        public static bool Is4KResolution()
        {
            Point factor = GetCurrentScalingFactorForDPI();
            double width = SystemParameters.PrimaryScreenWidth / factor.X;
            double height = SystemParameters.PrimaryScreenHeight / factor.Y;
            return (UHD_WIDTH <= width && UHD_HEIGHT <= height) || (UHD_HEIGHT <= width && UHD_WIDTH <= height);
        }

        /// <summary>
        /// 4K screen with the menu enlargement in use.
        /// </summary>
        public static bool CheckIs4KResolution()
        {
            var app = Application.Current as App;
            return Is4KResolution() && app != null && app.ActualMenuSize4k != MenuSize4K.None;
        }

        private static IntPtr GetHandle(Window window)
        {
            if (window != null)
            {
                IntPtr handle = new WindowInteropHelper(window).Handle;
                if (handle != IntPtr.Zero)
                    return handle;
            }
            return Process.GetCurrentProcess().MainWindowHandle;
        }

        private static Rect ToWpf(System.Drawing.Rectangle rectangle)
        {
            Point factor = GetCurrentScalingFactorForDPI();
            return new Rect(rectangle.X * factor.X, rectangle.Y * factor.Y, rectangle.Width * factor.X, rectangle.Height * factor.Y);
        }

        /// <summary>
        /// The monitor that shows the window (the main window when none is given).
        /// </summary>
        public static Forms.Screen GetMonitor(Window window)
        {
            IntPtr handle = GetHandle(window);
            return handle == IntPtr.Zero ? Forms.Screen.PrimaryScreen : Forms.Screen.FromHandle(handle);
        }

        /// <summary>
        /// The monitor that holds a point given in WPF units; the window's monitor when none does.
        /// </summary>
        public static Forms.Screen GetMonitor(double left, double top, Window window)
        {
            Point factor = GetCurrentScalingFactorForDPI();
            var point = new System.Drawing.Point((int)(left / factor.X), (int)(top / factor.Y));
            Forms.Screen screen = Forms.Screen.AllScreens.FirstOrDefault(s => s.Bounds.Contains(point));
            return screen ?? GetMonitor(window);
        }

        public static Size GetCurrentMonitorWorkSize(Window window = null)
        {
            if (IsMichigan2STB())
                return Michigan2STBWorkSize;
            return GetCurrentMonitorWorkArea(window).Size;
        }

        /// <summary>
        /// The work size of the window's monitor whatever the model.
        /// </summary>
        public static Size GetActualCurrentMonitorWorkSize()
        {
            return GetCurrentMonitorWorkArea(null).Size;
        }

        public static Rect GetCurrentMonitorWorkArea(Window window = null)
        {
            return ToWpf(GetMonitor(window).WorkingArea);
        }

        public static Rect GetCurrentMonitorWorkAreaForLocation(double left, double top, Window window)
        {
            return ToWpf(GetMonitor(left, top, window).WorkingArea);
        }

        public static Size GetCurrentMonitorTotalSize(Window window)
        {
            return ToWpf(GetMonitor(window).Bounds).Size;
        }

        public static Point GetCurrentMonitorLocation(Window window)
        {
            return ToWpf(GetMonitor(window).Bounds).Location;
        }

        /// <summary>
        /// Whether a point (WPF units) lies on some monitor.
        /// </summary>
        public static bool CheckIfMonitorPresentAtLocation(double left, double top, Window window = null)
        {
            Point factor = GetCurrentScalingFactorForDPI();
            var point = new System.Drawing.Point((int)(left / factor.X), (int)(top / factor.Y));
            return Forms.Screen.AllScreens.Any(s => s.Bounds.Contains(point));
        }

        /// <summary>
        /// Whether the window placed at (left, top) runs over the edge of the monitor it starts on.
        /// </summary>
        public static bool CheckIfMonitorIsIntersecting(double left, double top, Window window)
        {
            Rect monitor = ToWpf(GetMonitor(left, top, window).Bounds);
            var windowRect = new Rect(left, top, window.ActualWidth, window.ActualHeight);
            return !monitor.Contains(windowRect) && monitor.IntersectsWith(windowRect);
        }

        /// <summary>
        /// The sheet size: the monitor work size, at least the minimum sheet size.
        /// </summary>
        public static Size GetSheetSize()
        {
            Size size = GetCurrentMonitorWorkSize();
            if (size.Width < Constants.MinimumSheetWidth)
                size.Width = Constants.MinimumSheetWidth;
            if (size.Height < Constants.MinimumSheetHeight)
                size.Height = Constants.MinimumSheetHeight;
            return size;
        }

        /// <summary>
        /// The mouse position on the screen, in WPF units.
        /// </summary>
        public static Point GetMousePosition()
        {
            Point factor = GetCurrentScalingFactorForDPI();
            System.Drawing.Point position = Forms.Control.MousePosition;
            return new Point(position.X * factor.X, position.Y * factor.Y);
        }

        /// <summary>
        /// A point moved so that an item of the given size, placed offset from it, stays inside the control.
        /// </summary>
        public static Point MovePointInsideControl(Point point, FrameworkElement control, double offset, double size)
        {
            double maxX = control.ActualWidth - size - offset;
            double maxY = control.ActualHeight - size - offset;
            point.X = Math.Max(offset, Math.Min(point.X, maxX));
            point.Y = Math.Max(offset, Math.Min(point.Y, maxY));
            return point;
        }

        /// <summary>
        /// The 104 command carries the window's X position in wParam; a value that no monitor
        /// holds means "no position".
        /// </summary>
        public static bool IsValid104WparamValue(double x)
        {
            Point factor = GetCurrentScalingFactorForDPI();
            return Forms.Screen.AllScreens.Any(s => s.Bounds.Left <= x / factor.X && x / factor.X < s.Bounds.Right);
        }

        public static bool IsDoubleValuesSame(double first, double second)
        {
            return Math.Abs(first - second) < 0.0001;
        }

        #endregion

        #region Windows

        [DllImport("user32.dll")]
        private static extern bool InvalidateRect(IntPtr hWnd, IntPtr lpRect, bool bErase);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

        /// <summary>
        /// The handle of the window titled windowName whose class name contains className (a WPF
        /// window's class name holds its program's name); 0 when none.
        /// </summary>
        public static int GetWindowHandle(string className, string windowName)
        {
            return new WindowsMessageHelper().GetWindowHandlerID(className, windowName);
        }

        /// <summary>
        /// Repaints the window (after a layered window was shown over it).
        /// </summary>
        public static void WindowInvalidate(Window window)
        {
            if (window == null)
                return;
            window.InvalidateVisual();
            IntPtr handle = new WindowInteropHelper(window).Handle;
            if (handle != IntPtr.Zero)
                InvalidateRect(handle, IntPtr.Zero, true);
        }

        /// <summary>
        /// Closes the program's windows that carry the given title.
        /// </summary>
        public static void CloseWpfWindow(string title)
        {
            foreach (Window window in Application.Current.Windows.OfType<Window>().Where(w => w.Title == title).ToList())
            {
                window.Close();
            }
        }

        /// <summary>
        /// Gives a menu button its UI-automation name and id.
        /// </summary>
        public static void SetAutomationValues(DependencyObject element, string name)
        {
            System.Windows.Automation.AutomationProperties.SetName(element, name ?? string.Empty);
            System.Windows.Automation.AutomationProperties.SetAutomationId(element, name ?? string.Empty);
        }

        /// <summary>
        /// Closes the program's context menu (while an object under it is being moved).
        /// </summary>
        public static void UnloadContextmenuHelper(PensoftAllMenusBase contextMenu)
        {
            if (contextMenu != null && contextMenu.Visibility == Visibility.Visible)
                contextMenu.UnloadSubmenu();
        }

        /// <summary>
        /// Whether a keyboard event for the window is to be dropped: the event came from another
        /// window, or a message box or the file dialog is open.
        /// </summary>
        public static bool ValidateKeyBoardEvents(Window window, object sender, object source)
        {
            if (isMessageDisplayed || customFileDialogFlag)
                return true;
            var element = source as DependencyObject;
            return element != null && !(element is Window) && Window.GetWindow(element) != window;
        }

        /// <summary>
        /// Shows the touch keyboard (TabTip.exe) on Windows 8 and later.
        /// </summary>
        public static void LoadOnscreenKeyBoard()
        {
            try
            {
                if (App.DefaultSettings != null && !App.DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard)
                    return;
                string tabTip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
                if (File.Exists(tabTip))
                    Process.Start(tabTip);
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Windows 10 or later (CurrentMajorVersionNumber 10).
        /// </summary>
        public static bool ISWindows10Version()
        {
            string major = GetHKLMRegistryValue(@"Software\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber");
            int version;
            return int.TryParse(major, out version) && version >= 10;
        }

        /// <summary>
        /// Windows 10 tablet mode is on (HKCU ImmersiveShell TabletMode = 1).
        /// </summary>
        public static bool IsWindows10TabletModeOn()
        {
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\ImmersiveShell"))
                {
                    object value = key == null ? null : key.GetValue("TabletMode");
                    return value != null && Convert.ToInt32(value) == 1;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion

        #region Processes

        /// <summary>
        /// The user (DOMAIN\name) running a process, "NO OWNER" when it cannot be told.
        /// </summary>
        public static string GetProcessOwner(int processId)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ProcessID = " + processId))
                {
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var owner = new string[2];
                        if (Convert.ToInt32(process.InvokeMethod("GetOwner", owner)) == 0)
                            return owner[1] + "\\" + owner[0];
                    }
                }
            }
            catch (Exception)
            {
            }
            return "NO OWNER";
        }

        public static bool IsPrintSpoolerRunning()
        {
            try
            {
                using (var spooler = new ServiceController("Spooler"))
                {
                    return spooler.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The folder of the information display updater (HKLM PenSoftware UpdaterFolder).
        /// </summary>
        public static string GetUpdaterInstalledLocation()
        {
            return GetHKLMRegistryValue(PensoftRegistryPath, "UpdaterFolder");
        }

        /// <summary>
        /// The updater is configured and its program is there.
        /// </summary>
        public static bool UpdaterAvailableCheck()
        {
            string folder = GetUpdaterInstalledLocation();
            return !string.IsNullOrEmpty(folder) && File.Exists(Path.Combine(folder, "SharpInformationDisplayDownloader.exe"));
        }

        /// <summary>
        /// Starts a helper program. waitCommand "1" waits for it and returns its exit code; the
        /// source names what started it (for the log). Returns -1 when it could not start.
        /// </summary>
        public static int RunExternalAppProcess(string fileName, string arguments, string waitCommand, string source, bool useShellExecute)
        {
            try
            {
                var startInfo = new ProcessStartInfo(fileName, arguments ?? string.Empty)
                {
                    UseShellExecute = useShellExecute,
                    WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(fileName)),
                };
                using (Process process = Process.Start(startInfo))
                {
                    if (process != null && waitCommand == "1")
                    {
                        process.WaitForExit();
                        return process.ExitCode;
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Log(new InvalidOperationException(source + ": " + fileName, ex));
                return -1;
            }
        }

        private static string ScreenShadePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreenShade.exe"); }
        }

        /// <summary>
        /// Starts the screen shade (or spotlight, by argument) over the window's monitor.
        /// </summary>
        public static void RunScreenShade(string argument, Window window)
        {
            Forms.Screen screen = GetMonitor(window);
            string arguments = string.Format(CultureInfo.InvariantCulture, "{0} -x {1} -y {2} -width {3} -height {4}",
                argument, screen.Bounds.X, screen.Bounds.Y, screen.Bounds.Width, screen.Bounds.Height);
            Process.Start(ScreenShadePath, arguments);
        }

        public static bool IsScreenShadeRunning()
        {
            return Process.GetProcessesByName(Path.GetFileNameWithoutExtension(ScreenShadePath)).Length > 0;
        }

        public static void StopScreenShade()
        {
            StopProcesses(Path.GetFileNameWithoutExtension(ScreenShadePath));
        }

        /// <summary>
        /// Ends the mail program this one started.
        /// </summary>
        public static void StopSharpMail()
        {
            if (IsSharpMailRunning)
            {
                StopProcesses("SharpMail");
                IsSharpMailRunning = false;
            }
        }

        private static void StopProcesses(string processName)
        {
            foreach (Process process in Process.GetProcessesByName(processName))
            {
                try
                {
                    if (process.CloseMainWindow() == false || !process.WaitForExit(2000))
                        process.Kill();
                }
                catch (Exception)
                {
                }
                finally
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Scans with the TWAIN helper program into the folder; the window handle parents its dialog.
        /// </summary>
        public static void RunTwainApp(string outputFolder, IntPtr ownerHandle)
        {
            string twainApp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PenSoftTwain.exe");
            RunExternalAppProcess(twainApp, string.Format("\"{0}\" {1}", outputFolder, ownerHandle.ToInt64()), "1", "Twain", false);
        }

        #endregion
    }
}
