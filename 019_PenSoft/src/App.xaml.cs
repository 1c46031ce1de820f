/*
 * Starts and stops the pen whiteboard application. OnStartup runs a fixed sequence: it loads
 * culture and settings, hands off to an earlier running instance if there is one, checks for or
 * asks for a serial number, picks the startup screen rectangle, initializes the pen core database,
 * detects touch panels and adjusts pen settings, offers to restore backup notes, and then creates
 * the boards through CommandLineArgumentHandler. Around each modal prompt, ShutdownMode is
 * switched to OnExplicitShutdown so that closing a dialog does not end the process. Other code
 * reads the static flags and instance lists through Application.Current. Application_Exit releases
 * pen I/O and finishes the core only when this process is the last one with its name.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Windows.Interop;
using System.Diagnostics;
using Sharp.RenbeTix;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.ElnoVo.Note;
using Sharp.RenbeTix.PenPressureLib;
using System.Windows.Threading;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ComponentModel;
using PenSoft.Properties;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.DirectoryServices;
using System.Text.RegularExpressions;
using System.Drawing.Printing;
using Sharp.RenbeTix.SHPenData.Types;
using System.Security.Policy;
using LicenseRegistration;
using Screen = System.Windows.Forms.Screen;
using DisplaySelector;

namespace PenSoft
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Native export that takes a directory path. It is called only when the HKLM value
        /// AppDataType equals "common" (case-insensitive): on the app-data folder, and on the
        /// database and core-data folders when they are first created.
        /// </summary>
        [DllImport("SecurityDescriptor.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetSecurityInfo(string path);
        /// <summary>
        /// Wide board width in pixels. If the first entry of Screen.AllScreens is taller than 1620
        /// pixels, the width is 3840, otherwise 1920, multiplied by the current DPI X factor.
        /// Example: a 2160-high first screen at factor 1.5 gives (int)(3840 * 1.5) = 5760. The
        /// first entry in AllScreens is not necessarily the primary screen.
        /// </summary>
        public static int WIDEBOARDWIDTH
        {
            get
            {
                if (Screen.AllScreens[0].Bounds.Height > 1620)
                {
                    return (int)(3840 * Globals.GetCurrentScalingFactorForDPI().X);
                }
                else
                {
                    return (int)(1920 * Globals.GetCurrentScalingFactorForDPI().X);
                }
            }
        }
        /// <summary>
        /// Wide board height, chosen by the same 1620-pixel test as the width. It is 2160 or 1080
        /// times a DPI factor. Example: a 1080-high first screen with Y factor 1.25 gives
        /// (int)(1080 * 1.25) = 1350.
        /// </summary>
        public static int WIDEBOARDHEIGHT
        {
            get
            {
                if (Screen.AllScreens[0].Bounds.Height > 1620)
                {
                    return (int)(2160 * Globals.GetCurrentScalingFactorForDPI().X);
                }
                else
                {
                    return (int)(1080 * Globals.GetCurrentScalingFactorForDPI().Y);
                }
            }

        }

        /// <summary>
        /// Startup board mode. Normal is explicitly 1, so Tokoroten is 2 and WideBoard is 3. The
        /// backing field applicationMode starts at Normal.
        /// </summary>
        public enum AppMode
        {
            Normal = 1,
            Tokoroten,
            WideBoard
        };

        /// <summary>
        /// Filled in OnStartup by the customize-settings deserializer. Several of its flags steer
        /// startup: ConfirmToDisableHardwareAccelaration, DisableToOpenBackUpData,
        /// IsBackUpDataDiscarded and IsBackUpDataOpened.
        /// </summary>
        private CustomizeSettingsTool.Models.CustomSettings customSettingsData;

        public CustomizeSettingsTool.Models.CustomSettings CustomSettingsData
        {
            get { return customSettingsData; }
            set { customSettingsData = value; }
        }

        /// <summary>
        /// Maps a printer name to its PrinterSettings. InitPrinterSettings creates the map on first
        /// use and clears and refills it on every call.
        /// </summary>
        public IDictionary<string, PrinterSettings> printerList;
        private PrinterSettings printSettings = null;
        /// <summary>
        /// Set back to false in the constructor and again after settings load, whenever the BigPad2
        /// pen is on and the BigPad1 pen is off.
        /// </summary>
        public bool OnlyOneSquareMenu = false;
        private bool isPinned = false;
        /// <summary>
        /// Static access to the instance field of the running App. The usage log records a Pin
        /// feature entry only when the value actually changes, so assigning the same value twice
        /// logs once. Example: at startup the field is false; if the saved setting is true, the
        /// assignment logs "ON".
        /// </summary>
        public static bool IsPinned
        {
            get { return ((App)Application.Current).isPinned; }
            set
            {
                if (((App)Application.Current).isPinned != value)
                {
                    ((App)Application.Current).isPinned = value;
                    UsageLog.TrackFeature(PensoftFeature.Pin, value ? "ON" : "OFF");
                }
            }
        }
        /// <summary>
        /// Plain flag behind IsDigitizerPen. Nothing in this file sets it.
        /// </summary>
        private bool isDigitizerPen = false;
        public bool IsDigitizerPen
        {
            get { return isDigitizerPen; }
            set { isDigitizerPen = value; }
        }
        /// <summary>
        /// Copied from the saved settings during OnStartup.
        /// </summary>
        public bool CUD = false;

        /// <summary>
        /// Set to true by CheckForTouchPanelMode when the detected panel reports digitizer input,
        /// or when one is assumed.
        /// </summary>
        public bool isDigitizerMode = false;

        /// <summary>
        /// Borderless transparent window created by ShowMesasgeBoxAnchorWindow to own the
        /// backup-restore question. OnStartup closes it and sets the field back to null once the
        /// question has been answered.
        /// </summary>
        private Window transperancyWin;

        public int MOUSE_ID;

        public bool isLargesquaremenu;

        /// <summary>
        /// License controller obtained in OnStartup. It receives the menu scale and the
        /// on-screen-keyboard setting, and is then given the current culture string.
        /// </summary>
        public ILicenseController licenseContoller;

        /// <summary>
        /// Becomes true when notes remain from an earlier session that are to be restored. It is
        /// cleared whenever the backup is discarded or fails to open.
        /// </summary>
        public bool isBackUpFile = false;
        public bool IsSquareMenuControlAlreadyCreated = false;
        public int firstRegisteredSqmenuId = 0;

        /// <summary>
        /// Square menus keyed by int; the companion dictionary on the next line keys them by Guid.
        /// </summary>
        public IDictionary<int, Squaremenu> squareMenuList = new Dictionary<int, Squaremenu>();
        public IDictionary<Guid, Squaremenu> squareMenuWindowList = new Dictionary<Guid, Squaremenu>();
        /// <summary>
        /// Board windows keyed by int. The observable dictionaries let other code react when boards
        /// are added or removed.
        /// </summary>
        public ObservableDictionary<int, MainWindow> whiteBoardList = new ObservableDictionary<int, MainWindow>();
        public ObservableDictionary<int, MainWindow> transparentBoardList = new ObservableDictionary<int, MainWindow>();
        public int noOfTransparentBoards = 1;
        public MainWindow LastActiveWhiteBoardWindow;
        public MainWindow ActiveWindow;
        /// <summary>
        /// Receives the 4K menu size, menu style and touch pen mode during startup, after the
        /// hardware checks have adjusted those settings.
        /// </summary>
        public PostApplySettings postApplySettings = new PostApplySettings();
        public AppMode ApplicationMode
        {
            get
            {
                return applicationMode;
            }
            set
            {
                applicationMode = value;
            }
        }
        public bool showTransparent = false;
        public bool showWhiteBoard = false;

        /// <summary>
        /// Screen area used for the splash screen and for the anchor window. Rect.Empty means it
        /// has not been computed yet. The first caller of ShowSplashScreen or
        /// ShowMesasgeBoxAnchorWindow computes it, and every later call reuses it, even if the
        /// later call passes a different overlay flag.
        /// </summary>
        private System.Windows.Rect startupBoardArea = System.Windows.Rect.Empty;

        /// <summary>
        /// The input toggles from here to MultiTouch are copied from saved settings in OnStartup,
        /// after hardware detection and pen-mode adjustment.
        /// </summary>
        public bool IsBigPad2PenOn;
        public bool IsBigPad1PenOn;
        public bool IsDigitizerOn;
        public bool IsMouseOn;
        public bool IsDualTouchOn;
        public bool IsGestureOn;
        public bool DualTouch;
        public bool MultiTouch;
        /// <summary>
        /// Copy of the saved selection type, taken after SelectMode.None has been replaced by
        /// RectSelect.
        /// </summary>
        public SelectMode DefaultSelectedSelectionType;

        public bool isDefaultIndicatorRemoved = false;
        public System.Windows.Point defaultIndicatorPosition;

        public CustomCursor customCursor = new CustomCursor();
        private AppMode applicationMode = AppMode.Normal;

        /// <summary>
        /// Starts as a fresh SettingsManager. OnStartup replaces it with the deserialized copy
        /// before anything else reads it.
        /// </summary>
        public static SettingsManager DefaultSettings = new SettingsManager();

        /// <summary>
        /// Notes left in the core database by an earlier session, sorted by update date ascending.
        /// OnStartup removes empty notes and discarded ones from this list.
        /// </summary>
        public Collection<NoteId> BackUpNotes = new Collection<NoteId>();

        /// <summary>
        /// Filled through ref by PenIODllAPI.GetInputMode. If that call fails while a Sapphire
        /// panel is connected, it is set to the digitizer value instead.
        /// </summary>
        public static uint inputMode = 0;

        /// <summary>
        /// Hardware flags from detection routines. Each of them can be forced to true by a marker
        /// .cnf file in the app-data folder.
        /// </summary>
        public static bool IsBigPad1Connected = false;
        public static bool IsBigPad2Connected = false;
        public static bool IsPenDigitizerConnected = false;
        public static bool IsAreaEraserTouchPanelConnected = false;
        /// <summary>
        /// Area-eraser defaults. IsAreaEraserTouchPanelConnected overwrites these five values
        /// through ref parameters.
        /// </summary>
        public static double AreaEraserRatioX = 0.7;
        public static double AreaEraserRatioY = 0.7;
        public static double AreaEraserThresh = 170;
        public static int AreaEraserPanelWidth = 1920;
        public static int AreaEraserPanelHeight = 1080;
        public static bool UseAreaEraserBIGPAD1 = false;
        public static bool IsSapphireConnected = false;

        public int dynamicinterval = 0;
        public int staticinterval = 0;

        /// <summary>
        /// Shared logs. OnStartup calls Initialize on both right after the settings are loaded.
        /// </summary>
        public static UsageLog UsageLog = new UsageLog();
        public static TraceLog TraceLog = new TraceLog();
        public MenuSize4K ActualMenuSize4k { get; set; }
        public string CurrentCultureString;

        private string windowState = string.Empty;

        public string cmdLineFilePath = string.Empty;

        /// <summary>
        /// External applications keyed by their settings slot number, 1 to 5. Empty or missing
        /// slots leave gaps in the keys.
        /// </summary>
        public IDictionary<int, ExternalApplication> externalApplicationList = new Dictionary<int, ExternalApplication>();

        /// <summary>
        /// Screen selection view model. It is created in OnStartup and disposed in the finally
        /// block that follows window creation, so it is released on both the success and the
        /// failure path.
        /// </summary>
        ScreenCaptureViewModel scrnCaptureVM;

        const int kMaxRetries = 10;

        /// <summary>
        /// Hooks the dispatcher exception handler and the session-ending event. It then sets the
        /// working directory to the executable's folder, so that relative paths resolve there
        /// rather than in the folder the process was launched from.
        /// </summary>
        public App()
        {
            if (IsBigPad2PenOn && !IsBigPad1PenOn)
            {
                OnlyOneSquareMenu = false;
            }
            this.Dispatcher.UnhandledException += OnDispatcherUnhandledException;
            SessionEnding += App_SessionEnding;

            //Run from the folder of the executable
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            // Assembly.GetEntryAssembly can return null when managed code is hosted from unmanaged
            // code. In that case the working directory is left as it was.
            if (entryAssembly != null && Path.GetDirectoryName(entryAssembly.Location) != null)
            {
                Environment.CurrentDirectory = Path.GetDirectoryName(entryAssembly.Location);
            }
        }

        private void App_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
        }

        /// <summary>
        /// Builds externalApplicationList from the five external-application settings. A slot is
        /// added only when its path is non-empty and the file exists. Its icon is taken from the
        /// file, and the key is its position plus one. Example: if only slots 2 and 5 point to
        /// existing files, the keys are 2 and 5.
        /// </summary>
        private void InitExtAppList()
        {
            var externalApps = new[]
            {
                DefaultSettings.PensoftAppSettings.ExternalApp1,
                DefaultSettings.PensoftAppSettings.ExternalApp2,
                DefaultSettings.PensoftAppSettings.ExternalApp3,
                DefaultSettings.PensoftAppSettings.ExternalApp4,
                DefaultSettings.PensoftAppSettings.ExternalApp5
            };

            for (int index = 0; index < externalApps.Length; index++)
            {
                string appPath = externalApps[index].ApplicationPath;
                if (!String.IsNullOrEmpty(appPath) && File.Exists(appPath))
                {
                    ExternalApplication externalApp = new ExternalApplication(appPath,
                                                                              Icon.ExtractAssociatedIcon(appPath),
                                                                              externalApps[index].Name,
                                                                              externalApps[index].Parameters);
                    // Dictionary.Add throws on an existing key, so this method relies on being
                    // called once against an empty list, as OnStartup does.
                    externalApplicationList.Add(index + 1, externalApp);
                }
            }
        }

        /// <summary>
        /// Every path through this handler sets Handled, so no dispatcher exception ends the
        /// process. Exceptions from PresentationCore or WindowsBase with no inner exception are
        /// only logged. An SHPenException with the RecognitionInitialize code shows the
        /// tablet-not-available message. Everything else goes to Globals.HandleException with the
        /// default error text.
        /// </summary>
        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception.Source == "PresentationCore" && e.Exception.InnerException == null)
            {
                Globals.Log(e.Exception);
                e.Handled = true;
                return;
            }

            if (e.Exception.Source == "WindowsBase" && e.Exception.InnerException == null)
            {
                Globals.Log(e.Exception);
                e.Handled = true;
                return;
            }

            // The as-cast yields null for any other exception type, which skips this branch.
            SHPenException penException = e.Exception as SHPenException;
            if (penException != null && penException.ErrorCode == SHPenException.Errors.RecognitionInitialize)
            {
                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.TabletPCNotAvailable, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                e.Handled = true;
                return;
            }

            Globals.HandleException(PenSoft.Properties.Resources.DefaultErrorMessage, e.Exception);
            e.Handled = true;
        }

        /// <summary>
        /// Snaps the saved capture interval to fixed steps. 16 to 750 becomes 500, 751 to 1500
        /// becomes 1000, 1501 to 3000 becomes 2000, and 3001 to 4000 becomes 4000. Values below 16
        /// or above 4000 are kept. Example: 1200 becomes 1000 and 3500 becomes 4000. The result is
        /// written to both DefaultSettings and MainTab.currentSettings.
        /// </summary>
        private void InitializeCapturedInvterval()
        {
            int interval = DefaultSettings.PensoftAppSettings.CaptureInterval;
            if (interval >= 16 && interval <= 750)
            {
                interval = 500;
            }
            else if (interval >= 751 && interval <= 1500)
            {
                interval = 1000;
            }
            else if (interval >= 1501 && interval <= 3000)
            {
                interval = 2000;
            }
            else if (interval >= 3001 && interval <= 4000)
            {
                interval = 4000;
            }
            DefaultSettings.PensoftAppSettings.CaptureInterval = MainTab.currentSettings.PensoftAppSettings.CaptureInterval = interval;
        }

        /// <summary>
        /// The serial-number forms accepted from Clog.txt and the serial dialog; the patterns are
        /// in SerialNumberPattern, which loads without WPF.
        /// </summary>
        public static bool CheckSerialPattern(string SerialFileContents)
        {
            // OnStartup strips CR and LF before calling this, so a file that ends in a newline
            // still matches.
            return SerialNumberPattern.IsMatch(SerialFileContents);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Base startup runs first. Culture is set next, because CurrentCultureString feeds the
            // settings language, the core's CultureInfo and the license text.
            base.OnStartup(e);
            //Set culture subdirectory from HKLM
            ExternalCultureSetting.SetCultureInfo();
            //app's language as described in HKLM
            CurrentCultureString = ExternalCultureSetting.GetCultureInfo();
            // Chooses the work size: a fixed constant when IsMichigan2STB is true, otherwise the
            // measured work size of the current monitor.
            if (Globals.IsMichigan2STB())
            {
                Globals.Michigan2STBWorkSize = Constants.Michigan2STBWorkSize;
            }
            else
            {
                Globals.Michigan2STBWorkSize = Globals.GetActualCurrentMonitorWorkSize();
            }

            // Replaces the static default settings with the deserialized copy. Every later read in
            // OnStartup sees the saved values.
            DefaultSettings = Globals.DeSerializeSettings(DefaultSettings);
            // application wide culture store to local application settings 
            DefaultSettings.PensoftAppSettings.Language = CurrentCultureString;
            customSettingsData = CustomizeSettingsTool.ViewModelService.SettingsUtilities.DeSerializeSettings();
            if (DefaultSettings.PensoftAppSettings.SelectType == SelectMode.None)
            {
                DefaultSettings.PensoftAppSettings.SelectType = SelectMode.RectSelect;
            }
            DefaultSelectedSelectionType = DefaultSettings.PensoftAppSettings.SelectType;
            // Only 0.5 and 0.25 are accepted. Any other saved value, such as 0.3 or 0, is reset to
            // 0.5.
            if (DefaultSettings.PensoftAppSettings.SheetDragLimit != 0.5 && DefaultSettings.PensoftAppSettings.SheetDragLimit != 0.25)
            {
                DefaultSettings.PensoftAppSettings.SheetDragLimit = 0.5;                
            }
                
            UsageLog.Initialize();
            TraceLog.Initialize();

            CommandLineArgumentHandler cmdHandler = new CommandLineArgumentHandler(e.Args);
            var proc = Process.GetCurrentProcess();

            // The process render mode is switched to software here, before any window is created.
            if (customSettingsData.ConfirmToDisableHardwareAccelaration)
            {
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
            }

            try
            {
                // Earlier instances are processes with the same name and a different id that
                // started before this one. Reading StartTime of a process owned by another user
                // can throw Win32Exception, which the catch below turns into the instance message.
                var processesList = Process.GetProcesses().Where(p => (p.ProcessName == proc.ProcessName && proc.Id != p.Id) && proc.StartTime > p.StartTime);
                string currentUserName = (Environment.UserDomainName + "\\" + Environment.UserName);
                // With IsNoConfirmation set, the instance check is skipped entirely and this
                // process goes on to start as another instance.
                if (!cmdHandler.IsNoConfirmation)
                {
                    if (processesList.Count() > 0)
                    {
                        // If the arguments are handled as a file merge, nothing else is done here
                        // and this process exits.
                        if (cmdHandler.MergeFileCmdLine(e.Args))
                        {
                            // Merge file command line is executed
                            Current.Shutdown();
                            return;
                        }

                        // After sorting ascending, the last element is the most recently started
                        // earlier instance. Example: if that instance started 3 seconds before
                        // this one, the gap is under 4 seconds and this process exits quietly.
                        processesList = processesList.OrderBy(p => p.StartTime);
                        DateTime latestTime = processesList.ElementAt(processesList.Count() - 1).StartTime;
                        if ((proc.StartTime - latestTime) < TimeSpan.FromSeconds(4))
                        {
                            Current.Shutdown();
                            return;
                        }

                        WindowsMessageHelper msgHelper = new WindowsMessageHelper();
                        // A zero handle means the message-receiver window of the running instance
                        // was not found.
                        int hWnd = msgHelper.GetWindowHandlerID(null, "SHWndMessageReceiver");
                        if (hWnd == 0)  //Instance is shutting down at the moment
                        {
                            Current.Shutdown();
                            return;
                        }

                        isBackUpFile = false;
                        BackUpNotes.Clear();
                        // Owner of the oldest earlier instance. If it is "NO OWNER", neither the
                        // forward nor the message happens, but the process still shuts down below.
                        string mainInstanceOwner = Globals.GetProcessOwner(processesList.ElementAt(0).Id);
                        if (mainInstanceOwner != "NO OWNER")
                        {
                            if (String.Compare(currentUserName, mainInstanceOwner, true) == 0)
                            {
                                OpenNewBoard(cmdHandler.IsOverlayMode, cmdHandler);
                            }
                            else
                            {
                                Globals.ShowPensoftMessage(PenSoft.Properties.Resources.PensoftInstance, MessageBoxButton.OK, MessageBoxImage.Information, ((App)Application.Current).ActiveWindow);
                            }
                        }

                        // Once an earlier instance exists, every path through this block ends this
                        // process.
                        Current.Shutdown();
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Only Win32Exception shows the instance message. Any other exception is reported
                // as an error. Either way the application shuts down.
                if (ex is Win32Exception)
                {
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.PensoftInstance, MessageBoxButton.OK, MessageBoxImage.Information, ((App)Application.Current).ActiveWindow);
                }
                else
                {
                    Globals.HandleException(PenSoft.Properties.Resources.DefaultErrorMessage, ex);
                }
                Current.Shutdown();

                return;
            }

            // Created before the serial check because the screen selection step below uses it.
            scrnCaptureVM = new DisplaySelector.ScreenCaptureViewModel();
            Rectangle bounds = new Rectangle();
            bool serialNumberFromFile = false;
            // The serial file and its folder sit under the common application-data folder in a Log
            // subfolder. The two paths are built separately so that the folder can be created when
            // it is missing.
            string serialNumberFilePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Sharp\Pensoftware") + @"\Log\Clog.txt";
            string serialNumberFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Sharp\Pensoftware") + @"\Log";

            #region Serial Number Check
            // The same fs variable is reused later by the writer when a newly entered serial is
            // saved.
            FileStream fs = null;
            if (File.Exists(serialNumberFilePath))
            {
                StreamReader sr = null;
                try
                {
                    fs = new FileStream(serialNumberFilePath, FileMode.Open);
                    sr = new StreamReader(fs);
                    // The file contents are read with CR and LF removed. Example: "ABC\r\n" is
                    // tested as "ABC". A failed match deletes the file so that the serial dialog
                    // is shown, and an error during deletion is ignored.
                    if (CheckSerialPattern((sr.ReadToEnd()).Replace("\r", "").Replace("\n", "")))
                    {
                        serialNumberFromFile = true;
                    }
                    else
                    {
                        serialNumberFromFile = false;
                        try
                        {
                            File.Delete(serialNumberFilePath);
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
                catch (Exception ex)
                {
                }
                finally
                {
                    // Closes the reader and then the stream on every path, including when the read
                    // itself threw.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }
            }
            else
            {
                serialNumberFromFile = false;
            }
            #endregion

            // The serial dialog is the only window at this point. Explicit shutdown mode stops its
            // closing from ending the application.
            if (!serialNumberFromFile)
            {
                App.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
                SerialNumberCheckDialog serialNumberCheckDialog = new SerialNumberCheckDialog();
                serialNumberCheckDialog.Background = System.Windows.Media.Brushes.LightGray;
                serialNumberCheckDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                serialNumberCheckDialog.ShowInTaskbar = true;
                serialNumberCheckDialog.WindowStyle = WindowStyle.SingleBorderWindow;
                serialNumberCheckDialog.Title = PenSoft.Properties.Resources.EducationFolderName;
                serialNumberCheckDialog.ResizeMode = ResizeMode.NoResize;
                // Input is capped at 20 characters.
                serialNumberCheckDialog.TextBoxForSerialNumber.MaxLength = 20;
                serialNumberCheckDialog.TextBoxForSerialNumber.FontSize = 18;
                serialNumberCheckDialog.TextBoxForSerialNumber.VerticalContentAlignment = VerticalAlignment.Center;
                serialNumberCheckDialog.LabelForSerialNumber.Content = PenSoft.Properties.Resources.SerialNumberInputMessage;
                serialNumberCheckDialog.ButtonSerialNumberCancel.Content = PenSoft.Properties.Resources.Cancel;
                serialNumberCheckDialog.ButtonSerialNumberOK.Content = PenSoft.Properties.Resources.Ok;
                Globals.GetCurrentScalingFactorForDPI();
                // ShowDialog blocks until the dialog closes. The dialog's static
                // ReturnDialogResult and SerialNumberString carry the outcome.
                serialNumberCheckDialog.ShowDialog();
                //Attach login window as owner for sending windows handle to splash window.
                this.MainWindow = serialNumberCheckDialog;

                if (SerialNumberCheckDialog.ReturnDialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    // Creates the folder and an empty file when they are missing. The file is then
                    // opened with FileMode.Create, which truncates it, so only the new serial
                    // remains.
                    if (!File.Exists(serialNumberFilePath))
                    {
                        if (!Directory.Exists(serialNumberFolderPath))
                        {
                            Directory.CreateDirectory(serialNumberFolderPath);
                        }
                        File.Create(serialNumberFilePath).Close();
                    }
                    string s1 = SerialNumberCheckDialog.SerialNumberString;
                    if (!Directory.Exists(serialNumberFolderPath))
                    {
                        Directory.CreateDirectory(serialNumberFolderPath);
                    }

                    StreamWriter sw = null;
                    try
                    {
                        fs = new FileStream(serialNumberFilePath, FileMode.Create, FileAccess.ReadWrite);
                        sw = new StreamWriter(fs);
                        // WriteLine appends a line break, which the reader strips on the next
                        // start before matching.
                        sw.WriteLine(s1);
                    }
                    catch (System.Exception ex)
                    {
                    }

                    finally
                    {
                        if (sw != null)
                        {
                            sw.Close();
                            sw.Dispose();
                        }
                        if (fs != null)
                        {
                            fs.Close();
                            fs.Dispose();
                        }
                    }
                }
                // Cancel exits. Any result other than OK or Cancel continues startup without
                // saving a serial.
                if (SerialNumberCheckDialog.ReturnDialogResult == System.Windows.Forms.DialogResult.Cancel)
                {
                    Current.Shutdown();
                    return;
                }

                //return to default value, so that next time App:OnStartup function can be executed to preload 
                //settings and display the pen toolbar 
                App.Current.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
            }
            // The screen prompt is skipped when any argument exactly matches one of these
            // switches. Intersect uses case-sensitive string equality, so "-NoConfirmation" would
            // not count as a match.
            List<string> excludecmplist = new List<string>() { "-noconfirmation", "-tokoroten", "-wideboard", "-displayX" , "-displayY" };
            if (((from item in e.Args.ToList() select item).ToList().Intersect(excludecmplist).ToList()).Count == 0
                 && DefaultSettings.PensoftAppSettings.DisplayBoardType == EnumDisplayBoardType.ShowSelectDialog)
            {
                //Do not start the app unless the screen is selected for FullScreen display board
                scrnCaptureVM.ChooseScreen();
                // An empty selection means the user made no choice, and startup stops.
                if (scrnCaptureVM.ScreenCaptureInfo.SelectedScreenSize.IsEmpty)
                {
                    Current.Shutdown();
                    return;
                }

                // The chosen screen becomes a full-screen board. Its position and size overwrite
                // the last saved state.
                bounds = scrnCaptureVM.ScreenCaptureInfo.SelectedScreenSize;
                // Overwrte last state rect with selected rect
                DefaultSettings.PensoftAppSettings.WhiteBoardSize = "FullScreen";
                DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = new System.Windows.Point(bounds.X, bounds.Y);
                DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize = new System.Windows.Size(bounds.Width, bounds.Height);
            }
            else
            {
                Screen primryscreen = Screen.PrimaryScreen;
                System.Windows.Point actuallocation = new System.Windows.Point(DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.X, DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition.Y);
                // Finds the first screen whose left and top edges are at or before the saved
                // position and which is at least as large as the saved size. Example: a saved size
                // of 3840x2160 on a setup with only 1920x1080 screens matches nothing, so the
                // primary screen bounds are used.
                Screen screen = Screen.AllScreens.ToList().Find(scrnItm => scrnItm.Bounds.Left <= actuallocation.X && scrnItm.Bounds.Top <= actuallocation.Y && scrnItm.Bounds.Width >= DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize.Width && scrnItm.Bounds.Height >= DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize.Height);
                if (screen == null)
                {
                    bounds = new Rectangle(primryscreen.Bounds.Left, primryscreen.Bounds.Top, primryscreen.Bounds.Width, primryscreen.Bounds.Height);
                }
                else
                {
                    // With a matching screen, the saved rectangle is kept unchanged, truncated to
                    // whole pixels.
                    System.Windows.Size actualsaveddpisize = DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize;
                    bounds = new Rectangle((int)(actuallocation.X), (int)(actuallocation.Y), (int)(actualsaveddpisize.Width), (int)(actualsaveddpisize.Height));

                }
                // Writes the chosen rectangle back so that the splash screen and the boards all
                // start from it.
                DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition = new System.Windows.Point(bounds.X, bounds.Y);
                DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize = new System.Windows.Size(bounds.Width, bounds.Height);
            }
            // No splash screen is shown for tokoroten or wide-board starts, here or after the
            // backup check.
            if (!cmdHandler.IsTokorotenMode && !cmdHandler.IsWideBoard)
            {
                ShowSplashScreen(cmdHandler.IsOverlayMode);
            }
            #region Canvas Initialization and Setting DB Paths

            var core = SHPenController.GetInstance();
            var appData = Globals.GetAppDataFolder();
            // Each mode has its own database folder. When both flags are set, the wide-board
            // folder wins because its assignment comes last.
            string dbPath = Path.Combine(appData, @"tempDB");
            if (cmdHandler.IsTokorotenMode)
            {
                dbPath = Path.Combine(appData, @"tempDBMultiBoard");
            }
            if (cmdHandler.IsWideBoard)
            {
                dbPath = Path.Combine(appData, @"tempDBWideBoard");
            }
            string dataPath = Path.Combine(appData, @"tempForCore");
            var appdatainfo = Globals.GetHKLMRegistryValue(@"Software\SHARP\PenSoftware", "AppDataType");
            bool bDefineApp = false;
            // When the HKLM AppDataType value is "common" (any case), the existing app-data folder
            // and any newly created folders are passed to SetSecurityInfo. Folders that already
            // exist, other than app-data itself, are not passed again.
            if (!String.IsNullOrEmpty(appdatainfo) && String.Compare(appdatainfo, "common", true) == 0)
            {
                bDefineApp = true;
                //execute win32 api to set enabled all users for current app and included folders
                if (Directory.Exists(appData))
                {
                    SetSecurityInfo(Globals.ConvertUnicode(appData));
                }
            }

            if (!Directory.Exists(dbPath))
            {
                Directory.CreateDirectory(dbPath);
                if (bDefineApp)
                {
                    SetSecurityInfo(Globals.ConvertUnicode(dbPath));
                }
            }

            if (!Directory.Exists(dataPath))
            {
                Directory.CreateDirectory(dataPath);
                if (bDefineApp)
                {
                    SetSecurityInfo(Globals.ConvertUnicode(dataPath));
                }
            }
            System.Windows.Size _HiDPIImageMinSize = new System.Windows.Size(20, 20);
            #region Sticky Release Code :For Max notes in Library 
            // Positional arguments for the core: the database and data folders, the sheet and
            // sticky-note limits from settings, the UI dispatcher, image size limits and the
            // current culture.
            BasicInfoData basicData = new BasicInfoData(dbPath, dataPath, 
                dbPath, false,
                                                        Constants.MaxNumberOfSheets,
                                                        DefaultSettings.PensoftAppSettings.MaximumStickyNotesPerSheet,
                                                        2000,
                                                        50,
                                                        50,
                                                        false, App.Current.Dispatcher,
                                                        new System.Drawing.Size(260, 260), _HiDPIImageMinSize,
                                                        new System.Windows.Size(3840, 2160),
                                                        8,
                                                        new CultureInfo( CurrentCultureString),
                                                        false);
            #endregion

                                                       
                // If the core fails to initialize, both database files in the database folder are
                // deleted. The failure is then logged, a system error message is shown, and
                // startup ends.
                try
                {
                    core.Initialize(basicData);
                }
                catch (Exception ex)
                {
                    File.Delete(dbPath + "\\PenSearch.db");
                    File.Delete(dbPath + "\\PenSoftware.db");
                    Globals.Log(ex);
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.SystemError, MessageBoxButton.OK, MessageBoxImage.Information, ((App)Application.Current).ActiveWindow);
                    Current.Shutdown();
                    return;
                }

                // Notes still in the core database from the last session, oldest update first.
                BackUpNotes = core.GetSortedNotes(NoteSortTypes.UpdateDateAscending);

                #endregion

                #region Settings Initialization

                IsBigPad1Connected = Globals.CheckTouchPanel.IsBIGPAD1Connected();
                // BigPad2 also counts as connected whenever IsMichigan2STB is true.
                IsBigPad2Connected = Globals.CheckTouchPanel.IsBIGPAD2Connected() || Globals.IsMichigan2STB();
                IsPenDigitizerConnected = Globals.CheckTouchPanel.IsPenDigitizerTouchPanelConnected();
                IsAreaEraserTouchPanelConnected = Globals.CheckTouchPanel.IsAreaEraserTouchPanelConnected(ref AreaEraserRatioX,
                                                                                               ref AreaEraserRatioY,
                                                                                               ref AreaEraserThresh,
                                                                                               ref AreaEraserPanelWidth,
                                                                                               ref AreaEraserPanelHeight);
                UseAreaEraserBIGPAD1 = Globals.CheckTouchPanel.CheckUsingBIGPAD1AreaEraser() ||DefaultSettings.PensoftAppSettings.ForceAreaEraserBIGPAD1Mode;

                IsSapphireConnected = Globals.CheckTouchPanel.IsSapphireConnected();

                // Marker files in app-data force the matching connected flag to true, even when
                // detection found nothing.
                if (System.IO.File.Exists(Path.Combine(appData, @"bigpad1.cnf")))
                {
                    IsBigPad1Connected = true;
                }

                if (System.IO.File.Exists(Path.Combine(appData, @"bigpad2.cnf")))
                {
                    IsBigPad2Connected = true;
                }

                if (System.IO.File.Exists(Path.Combine(appData, @"Thames.cnf")))
                {
                    IsPenDigitizerConnected = true;
                }
                //BBG2 Fix, even thoug the hardware is not connected, set the flag. The hardare install kind of delayed
                if (System.IO.File.Exists(Path.Combine(appData, @"sapphire.cnf")))
                {
                    IsSapphireConnected = true;
                }

                // Active pen A or B is downgraded to touch pen. The next check can lower it
                // further. Example: with pen A saved and no BigPad or digitizer detected, the mode
                // becomes UseTouchPen and then DonotUseActivePen.
                if (DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseActivePenA 
                    || DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseActivePenB)
                {
                    DefaultSettings.PensoftAppSettings.ActivePenMode = UseActivePen.UseTouchPen;
                }

                // Active Pen should be off if there is no pen digitzer and big pads
                if (DefaultSettings.PensoftAppSettings.ActivePenMode == UseActivePen.UseTouchPen 
                    && !IsBigPad1Connected && !IsBigPad2Connected && !IsPenDigitizerConnected )
                {
                    DefaultSettings.PensoftAppSettings.ActivePenMode = UseActivePen.DonotUseActivePen;
                }

                // Auto Pen/Eraser mode will be false by default if there is no Area Eraser/Big Pads connected. 
                if (!IsAreaEraserTouchPanelConnected && !IsBigPad1Connected && !IsBigPad2Connected)
                {
                    DefaultSettings.PensoftAppSettings.AutoPenEraserMode = false;
                }

                postApplySettings.Menusize4K = DefaultSettings.PensoftAppSettings.MenuSize4K;

                ActualMenuSize4k = DefaultSettings.PensoftAppSettings.MenuSize4K;

                // On screens that are not 4K, the effective menu size is None. The saved setting
                // is left as it is.
                if (!Globals.Is4KResolution())
                    ActualMenuSize4k = MenuSize4K.None;

                // On a 4K screen, Small is stored and used as Large.
                if (Globals.Is4KResolution() && ActualMenuSize4k == MenuSize4K.Small)
                {
                    DefaultSettings.PensoftAppSettings.MenuSize4K = MenuSize4K.Large;
                    ActualMenuSize4k = MenuSize4K.Large;
                }
                // The scale passed is 1.0 for Small and otherwise the integer value of the
                // MenuSize4K enum.
                licenseContoller = LicenseRegistration.LicenseContoller.GetInstance(true,
                                                                                    ActualMenuSize4k == MenuSize4K.Small ? 1.0 : (int)ActualMenuSize4k,
                                                                                    DefaultSettings.PensoftAppSettings.ShowOnScreenKeyboard);
                licenseContoller.LicenseRTFCultureString = CurrentCultureString;

                #region
                /* 
                 * Updater for GCI path
                */
                if (Globals.UpdaterAvailableCheck())
                {
                    // When the updater is available, None becomes On and any other state is kept.
                    // When it is not available, the state is always reset to None.
                    DefaultSettings.PensoftAppSettings.CheckUpdater = DefaultSettings.PensoftAppSettings.CheckUpdater == DownloaderState.None ? DownloaderState.On : DefaultSettings.PensoftAppSettings.CheckUpdater;
                }
                else
                {
                    // Update directory configured but update exe is not present
                    DefaultSettings.PensoftAppSettings.CheckUpdater = DownloaderState.None;
                }
            #endregion

                // MainTab receives the pen mode and multi-touch values after the downgrades above,
                // so it sees the adjusted values.
                MainTab.SetBigPadVariableValues(DefaultSettings.PensoftAppSettings.ActivePenMode,
                                                DefaultSettings.PensoftAppSettings.MultiTouch);
                postApplySettings.MenuStyle = DefaultSettings.PensoftAppSettings.getMenuStyle(false);
                postApplySettings.TouchPenMode = DefaultSettings.PensoftAppSettings.ActivePenMode;

                IsBigPad2PenOn = DefaultSettings.PensoftAppSettings.IsBigPad2PenOn;
                IsBigPad1PenOn = DefaultSettings.PensoftAppSettings.IsBigPad1PenOn;
                IsDigitizerOn = DefaultSettings.PensoftAppSettings.IsDigitizerOn;
                IsMouseOn = DefaultSettings.PensoftAppSettings.IsMouseOn;
                IsDualTouchOn = DefaultSettings.PensoftAppSettings.IsDualTouchOn;
                IsGestureOn = DefaultSettings.PensoftAppSettings.IsGestureOn;
                MultiTouch = DefaultSettings.PensoftAppSettings.MultiTouch;
                DualTouch = DefaultSettings.PensoftAppSettings.DualTouch;

                #region
                if (IsBigPad2PenOn == true && IsBigPad1PenOn == false)
                {
                    OnlyOneSquareMenu = false;
                }
                #endregion

                #region External Application initialization
                InitExtAppList();
                #endregion
                // Assigned through the property, so a saved true value is recorded in the usage
                // log.
                IsPinned = DefaultSettings.PensoftAppSettings.IsPinned;
                CUD = DefaultSettings.PensoftAppSettings.CUD;

                // Backups are discarded without asking when both DisableToOpenBackUpData and
                // IsBackUpDataDiscarded are set. DeleteNote is then called with null.
                if (BackUpNotes.Count > 0 && customSettingsData.DisableToOpenBackUpData && customSettingsData.IsBackUpDataDiscarded)
                {
                    BackUpNotes.Clear();
                    core.DeleteNote(null);
                }
                if (BackUpNotes.Count > 0)
                {
                    isBackUpFile = true;
                    // The loop runs over a copy made by ToList, because notes are removed from
                    // BackUpNotes inside it. IsNoConfirmation stops the loop before any note is
                    // opened.
                    foreach (var item in BackUpNotes.ToList())
                    {
                        if (cmdHandler.IsNoConfirmation)
                            break;

                        Sharp.RenbeTix.ElnoVo.Note.SHPenNoteController oldNote = core.CreateNoteController();

                        try
                        {
                            // A backup note that cannot be opened aborts startup. The list is
                            // cleared, DeleteNote(null) is called, and that note's folder under
                            // the database path is deleted recursively. The error is then logged,
                            // the system error message is shown, and the process shuts down.
                            oldNote.OpenNote(item);
                        }
                        catch(Exception ex)
                        {
                            BackUpNotes.Clear();
                            SHPenController.GetInstance().DeleteNote(null);
                            new System.IO.DirectoryInfo(dbPath+ @"\" + ((ID)item).Value.ToString()).Delete(true);
                            isBackUpFile = false;
                            Globals.Log(ex);
                            Globals.ShowPensoftMessage(PenSoft.Properties.Resources.SystemError, MessageBoxButton.OK, MessageBoxImage.Information, ((App)Application.Current).ActiveWindow);
                            Current.Shutdown();
                            return;
                        }

                        oldNote.IsEdited();
                        Collection<PageId> pages = oldNote.GetSortedPages(SortTypes.Ascending);
                        Collection<PageId> nonemptypages = new Collection<PageId>();

                        // A page counts as content when it is not empty or carries sticky notes. A
                        // note with no such page is deleted and dropped from the backup list.
                        foreach (PageId page in pages)
                        {
                            if (oldNote.IsEmptyPage(page) == false || oldNote.GetStickyNotePages(page).Count > 0)
                            {
                                nonemptypages.Add(page);
                            }
                        }
                        var firstpage = oldNote.GetDefaultPageData(item);
                        oldNote.CloseNote();
                        // Handling of Snipping Backup: while relaunching
                        if (firstpage?.Background.BackgroundType == BackgroundTypes.Transparent && Globals.IsMichigan2STB() == true)
                        {
                            SHPenController.GetInstance().DeleteNote(item);
                            BackUpNotes.Remove(item);
                        }
                        if (nonemptypages.Count == 0)
                        {
                            SHPenController.GetInstance().DeleteNote(item);
                            BackUpNotes.Remove(item);
                        }
                    }
                    // If the backup sheet is snipping pad, dont restore the backup data if the CommandLineArguments.OverlayMode is On
                    if (Globals.IsMichigan2STB() && cmdHandler.IsOverlayMode == true)
                    {
                        isBackUpFile = false;
                        BackUpNotes.Clear();
                    }
                    else if (!cmdHandler.IsNoConfirmation && BackUpNotes.Count > 0)
                    {

                        // An SHSplashWindow process still running is hidden before the question is
                        // asked.
                        if (Process.GetProcesses().Where(p => p.ProcessName.Contains("SHSplashWindow")).Count() > 0)
                        {
                            LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                        }
                        ShowMesasgeBoxAnchorWindow(cmdHandler.IsOverlayMode);
                        // The question is asked only when neither DisableToOpenBackUpData nor
                        // IsBackUpDataOpened is set. If either one is set, the backup is kept
                        // without asking. Any answer other than Yes discards every backup note.
                        if (!customSettingsData.DisableToOpenBackUpData
                                && !customSettingsData.IsBackUpDataOpened
                                && Globals.ShowPensoftMessage(PenSoft.Properties.Resources.PensoftDataExists, MessageBoxButton.YesNo, MessageBoxImage.Question, transperancyWin) != MessageBoxResult.Yes)
                        {
                            isBackUpFile = false;
                            BackUpNotes.Clear();
                            SHPenController.GetInstance().DeleteNote(null);
                        }
                        else
                        {
                            // When a backup is kept in tokoroten mode, the command-line file is
                            // dropped: its path is emptied and its type is set to (FileTypes)(-1).
                            if (cmdHandler.IsTokorotenMode && !String.IsNullOrEmpty(cmdHandler.CommandLineFilePath))
                            {
                                cmdHandler.CommandLineFilePath = string.Empty;
                                cmdHandler.inputFileType = (FileTypes)(-1);
                            }
                        }
                        // Closes the anchor window and clears MainWindow. The shutdown mode is
                        // then restored, because the anchor window had switched it to explicit.
                        if (transperancyWin != null && transperancyWin.IsLoaded)
                        {
                            Globals.CloseWpfWindow(transperancyWin.Title);
                            transperancyWin = null;
                            this.MainWindow = null;
                        }
                        App.Current.ShutdownMode = System.Windows.ShutdownMode.OnLastWindowClose;
                    }
                    else if (cmdHandler.IsOverlayMode)
                    {
                        showTransparent = true;
                    }
                    else
                    {
                        showWhiteBoard = true;
                    }
                }
                else
                    isBackUpFile = false;
                if (!cmdHandler.IsTokorotenMode && !cmdHandler.IsWideBoard)
                {
                    // The splash screen may have been hidden for the backup question, so it is
                    // shown again if no splash process is running.
                    if (Process.GetProcesses().Where(p => p.ProcessName.Contains("SHSplashWindow")).Count() == 0)
                    {
                        ShowSplashScreen(cmdHandler.IsOverlayMode);
                    }
                }
                #endregion

                #region Pen Initialization
                // Pen I/O is initialized before CheckForTouchPanelMode, which reads the panel
                // input mode through the same API.
                PenIODllAPI.PenIODllInitialize();
                #endregion
                CheckForTouchPanelMode();
                #region Platform SDK Enabling and Startup boards creation
                try
                {
                    InitializeCapturedInvterval();
                    // Boards are created on the rectangle chosen earlier, either the screen
                    // selected in the dialog or the restored or primary bounds.
                    cmdHandler.HandleWindowCreation(bounds);
                }
                catch (Exception ex)
                {
                    //Note that HideSplasWindow is also invoked from MainWindow loaded event. MainWindow
                    //blocks UI thw, if there is ui thr. error, the loaded event is not called which lets
                    //splash window hanging on the UI.
                    LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                    Globals.Log(ex);
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.DefaultErrorMessage2, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                    Current.Shutdown();
                    return;
                }
                finally
                {
                    //make sure splash window is closed
                    LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                    // The splash screen is hidden and the screen view model is disposed on every
                    // path, including the failure path that returns from the catch.
                    scrnCaptureVM.Dispose();
                }
                #endregion

                // The loop ends only when the splash window no longer reports running and at least
                // 500 hide attempts have been made. The invalid-file message is then shown and the
                // application shuts down.
                if (cmdHandler.showError)
                {
                    #region Closing Splash Screen
                    IntPtr hWNDsplash = IntPtr.Zero;
                    //Wait until splash window timesout and closed
                    int nooftries = 0;
                    do
                    {
                        ++nooftries;
                        LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                    }
                    while (LibSHSplashWindow.LibSHSplashWindow.IsSplashWindowRunning(ref hWNDsplash) || nooftries < 500);
                    #endregion
                    #region Show Invalide File Error Alert
                    Globals.ShowPensoftMessage(PenSoft.Properties.Resources.InvalidFileFormat, MessageBoxButton.OK, MessageBoxImage.Error, ((App)Application.Current).ActiveWindow);
                    cmdHandler.showError = false;
                    Current.Shutdown();
                    #endregion
                }

                #region striky code release

                // The driver and firmware checks run only when BigPad1 was detected by hardware,
                // not when the marker file forced the flag.
                if (IsBigPad1Connected == true && File.Exists(System.IO.Path.Combine(Globals.GetAppDataFolder(), @"bigpad1.cnf")) == false)   //if big first panel is connected 
                {
                    string drv_model = "";  //driver's model
                    // GetModelName returns 0 on success. A nonzero result shows the
                    // driver-not-working warning.
                    if (Globals.CheckTouchPanel.GetModelName(ref drv_model) == 0)
                    {
                        if ((drv_model == "PN-L702B") || (drv_model == "PN-L602B") || (drv_model == "PN-L802B"))
                        {
                            int[] ver_num = new int[4];
                            int utlVersionRetVal = 0;
                            string utl_ver = "";    //utility version
                            if ((utlVersionRetVal = Globals.CheckTouchPanel.GetUtilityVersion(ref utl_ver)) == 0)
                            {
                                if (true == Globals.CheckTouchPanel.GetVersionNumber(utl_ver, ref ver_num))
                                {
                                    bool check_util_ver = false;
                                    if ((2 > ver_num[0]) ||
                                        ((2 == ver_num[0]) && (3 > ver_num[1])) ||
                                        ((2 == ver_num[0]) && (3 == ver_num[1]) && (2 > ver_num[2])) ||
                                        ((2 == ver_num[0]) && (3 == ver_num[1]) && (2 == ver_num[2]) && (5 > ver_num[3]))
                                        )
                                    {
                                        check_util_ver = true;
                                    }

                                    if (true == check_util_ver)
                                    {
                                        String msg = string.Format("{0}. {1}. {2}. {3}", ver_num[0], ver_num[1], ver_num[2], ver_num[3]);
                                        Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.DriverShouldBeUpdated, drv_model, msg, "2. 3. 2. 5"), MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                                    }
                                }
                            }
                            else
                            {
                                // A nonzero result from GetUtilityVersion shows the driver-too-old
                                // warning. A version string that cannot be parsed shows nothing.
                                Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.DriverIsTooOld, drv_model, "2. 3. 2. 5"), MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                            }

                            {
                                // The firmware check runs for the listed models whatever the
                                // utility version result was. A two-part version is compared
                                // against the minimum for the model. Example: 1.5 for the first
                                // model warns because 5 is below 6.
                                int[] fw_ver_num = new int[2];
                                String tp_fw_ver = Globals.CheckTouchPanel.GetFirmwareVersion();
                                if (Globals.CheckTouchPanel.GetVersionNumber(tp_fw_ver, ref fw_ver_num))
                                {

                                    if (drv_model == "PN-L702B")
                                    {
                                        if ((1 > fw_ver_num[0]) ||
                                            ((1 == fw_ver_num[0]) && (6 > fw_ver_num[1]))
                                           )
                                        {
                                            Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.FirmwareShouldBeUpdated, drv_model, tp_fw_ver, "1.06"), MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                                        }
                                    }
                                    else if (drv_model == "PN-L602B")
                                    {
                                        if ((1 > fw_ver_num[0]) ||
                                            ((1 == fw_ver_num[0]) && (2 > fw_ver_num[1]))
                                           )
                                        {
                                            Globals.ShowPensoftMessage(string.Format(PenSoft.Properties.Resources.FirmwareShouldBeUpdated, drv_model, tp_fw_ver, "1.02"), MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.DriverIsNotWorking, MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                    }
                }

                // With the updater On and its downloader executable present, the downloader is
                // started with a check request that carries this assembly's version. A failure to
                // start it is ignored.
                if (DownloaderState.On == DefaultSettings.PensoftAppSettings.CheckUpdater)
                {
                    //GCI
                    var currentPath = Globals.GetUpdaterInstalledLocation();
                    if (!string.IsNullOrEmpty(currentPath) && File.Exists(currentPath + @"\SharpInformationDisplayDownloader.exe"))
                    {

                        try
                        {
                            Process authProcess = new Process();
                            authProcess.StartInfo = new ProcessStartInfo(currentPath + @"\SharpInformationDisplayDownloader.exe",
                                                                         "-check -tag soft-pensoftware -ver " + Assembly.GetExecutingAssembly().GetName().Version.ToString() + " -needexit true");
                            authProcess.StartInfo.UseShellExecute = false;
                            authProcess.Start();
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }

                #endregion striky code release
        }
        /// <summary>
        /// Only the first connected panel type is handled, in this order: BigPad2, BigPad1, then
        /// pen digitizer. The splash screen is hidden before any warning so that the message is
        /// visible.
        /// </summary>
        private void CheckForTouchPanelMode()
        {
            if (IsBigPad2Connected)
            {
                // When the input mode is read successfully, digitizer input enables digitizer
                // mode. Pen input shows a warning unless IgnoreTouchPanelInputMode is set. When
                // the read fails and a Sapphire panel is connected, digitizer input is assumed.
                if (PenIODllAPI.GetInputMode(ref inputMode) == PenIoErrCodes.Success)
                {
                    if (inputMode == PenIODllAPI.INPUTMDDG)
                    {
                        this.isDigitizerMode = true;
                    }

                    if (inputMode == PenIODllAPI.INPUTMDPEN && !DefaultSettings.PensoftAppSettings.IgnoreTouchPanelInputMode)
                    {
                        //No default to Digitizer conversion. Instead display warning
                        LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.TouchPenInputModeWarning, MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                    }
                }
                else
                {
                    if(IsSapphireConnected==true)
                    {
                        inputMode = PenIODllAPI.INPUTMDDG;
                        this.isDigitizerMode = true;
                    }
                }
                return;
            }
            else if (IsBigPad1Connected)
            {
                if (!DefaultSettings.PensoftAppSettings.IgnoreTouchPanelInputMode)
                {
                    int TPmode = 0;
                    int UpdateMode = 0;
                    // BigPad1 warns when GetMode succeeds and reports a nonzero touch panel mode.
                    // The mode itself is left unchanged.
                    if (Globals.CheckTouchPanel.GetMode(ref TPmode, ref UpdateMode) && (TPmode != 0))
                    {
                        //Only ask the user whether he wants to restart in touch mode. Do not convert to Touch mode by default
                        LibSHSplashWindow.LibSHSplashWindow.HideSplashWindow();
                        Globals.ShowPensoftMessage(PenSoft.Properties.Resources.TouchPanelInputModeWarning, MessageBoxButton.OK, MessageBoxImage.Warning, ((App)Application.Current).ActiveWindow);
                    }
                }
            }
            else if (IsPenDigitizerConnected)
            {
                this.isDigitizerMode = true;
            }
            
        }


        /// <summary>
        /// Shows a transparent window on the startup board area to anchor the message box
        /// </summary>
        /// <param name="isOverlayMode"></param>
        private void ShowMesasgeBoxAnchorWindow(bool isOverlayMode)
        {
            // set shutdownmode temporarily to not shutdown pensoft when Yes\No button clicked
            App.Current.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
            // The anchor window is a 100x100 borderless transparent window placed at the top-left
            // of the startup area. It becomes MainWindow so that the message box has an owner on
            // the board's screen.
            transperancyWin = new Window();
            transperancyWin.Title = "PensoftTransparencyWindow";
            transperancyWin.WindowStyle = WindowStyle.None;
            transperancyWin.ShowInTaskbar = false;
            transperancyWin.AllowsTransparency = true;
            transperancyWin.Background = System.Windows.Media.Brushes.Transparent;

            if (System.Windows.Rect.Empty == startupBoardArea)
            {
                startupBoardArea = GetRestoreSceenLocationAndWorkArea(DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition,
                                                                      DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize, isOverlayMode);
            }
            transperancyWin.Left = startupBoardArea.Left;
            transperancyWin.Top = startupBoardArea.Top;
            transperancyWin.Width = transperancyWin.Height = 100;
            transperancyWin.Show();
            this.MainWindow = transperancyWin;
        }

        private void ShowSplashScreen(bool isOverlay)
        {
            if (System.Windows.Rect.Empty == startupBoardArea)
            {
                startupBoardArea = GetRestoreSceenLocationAndWorkArea(DefaultSettings.PensoftAppSettings.WhiteBoardLastStatePosition,
                                                                      DefaultSettings.PensoftAppSettings.WhiteBoardLastStateSize, isOverlay);
            }
            // Positions and sizes the native splash window to the cached startup area, truncated
            // to whole pixels.
            LibSHSplashWindow.LibSHSplashWindow.ShowSplashWindow((int)startupBoardArea.Left, (int)startupBoardArea.Top, (int)startupBoardArea.Width, (int)startupBoardArea.Height);
        }

        /// <summary>
        /// Gets the location and size to restore the board to, based on the screen holding most of the last saved area
        /// </summary>
        /// <param name="lastSavedLocation">WhiteBoardLastStatePosition</param>
        /// <param name="lastSavedSize">WhiteBoardLastStateSize</param>
        /// <returns></returns>
        private System.Windows.Rect GetRestoreSceenLocationAndWorkArea(System.Windows.Point lastSavedLocation,
                                                                       System.Windows.Size lastSavedSize,
                                                                       bool isOverlay)
        {
            System.Windows.Point actualdpilocation = lastSavedLocation;
            System.Windows.Size actualdpisize = lastSavedSize;
            Rectangle refRect = new Rectangle();
            if (System.Windows.Forms.Screen.PrimaryScreen != null)
                refRect = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;//for fullscreentest

            Screen[] screens = Screen.AllScreens;

            // Get the discovered screen where most of window located 
            int maxArea = 0;
            Screen maxScreen = null;

            var scalefactor = Globals.GetCurrentScalingFactorForDPI();
            // The saved rectangle and each screen's bounds are divided by the DPI factor, so the
            // overlap areas are compared in the same units.
            Rectangle rect = new Rectangle((int)(actualdpilocation.X / scalefactor.X), (int)(actualdpilocation.Y / scalefactor.Y),
                (int)(actualdpisize.Width / scalefactor.X), (int)(actualdpisize.Height / scalefactor.Y));

            foreach (Screen sc in screens)
            {
                // Scaled
                Rectangle rc = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
                Rectangle screenArea = new Rectangle((int)(sc.Bounds.X / scalefactor.X), (int)(sc.Bounds.Y / scalefactor.Y),
                    (int)(sc.Bounds.Width / scalefactor.X), (int)(sc.Bounds.Height / scalefactor.Y));
                rc.Intersect(screenArea);
                // Strict greater-than keeps the first screen when two have equal overlap, and a
                // screen with no overlap is never chosen. Example at factor 1: a saved area of
                // (1500,0,1000,800) overlaps a screen at (0,0,1920,1080) by 420x800 and one at
                // (1920,0,1920,1080) by 580x800, so the second screen wins.
                if (rc.Width * rc.Height > maxArea)
                {
                    maxArea = rc.Width * rc.Height;
                    refRect = sc.WorkingArea;
                    maxScreen = sc;
                }
            }
           
            #region

            // If the discovered screen was found,
            // Use of its working size instead of the saved one
            // to display board in most of window area automaticaly while splash appearance
            if (maxScreen != null)
            {
                // For full-screen boards, overlay mode or Windows 10 tablet mode, the winning
                // screen's working area, scaled back by the DPI factor, replaces the saved
                // rectangle. Otherwise the saved rectangle is returned unchanged.
                if (((string.CompareOrdinal(DefaultSettings.PensoftAppSettings.WhiteBoardSize, "FullScreen") == 0)) || isOverlay || Globals.IsWindows10TabletModeOn())
                {
                    actualdpilocation = new System.Windows.Point(refRect.X * scalefactor.X, refRect.Y * scalefactor.Y);
                    actualdpisize = new System.Windows.Size(refRect.Size.Width * scalefactor.X, refRect.Size.Height * scalefactor.Y);
                }
            }

            // When no screen overlaps the saved area, the primary screen's working area is used.
            if (maxScreen == null && System.Windows.Forms.Screen.PrimaryScreen != null)
            {
                refRect = Screen.PrimaryScreen.WorkingArea;//for fullscreentest
                actualdpilocation = new System.Windows.Point(refRect.X * scalefactor.X, refRect.Y * scalefactor.Y);
                actualdpisize = new System.Windows.Size(refRect.Size.Width * scalefactor.X, refRect.Size.Height * scalefactor.Y);
            }
            
            #endregion
           
            return new System.Windows.Rect(actualdpilocation, actualdpisize);
        }

        /// <summary>
        /// Chooses the integer code sent to the running instance. Wide board overrides every other
        /// choice, and tokoroten overrides no-overwrite. Example: overlay with no-overwrite outside
        /// tokoroten sends 17. A second message with code 12 follows when the MultiBoardModeOnly
        /// bit is set in the arguments. Any exception is swallowed.
        /// </summary>
        private void OpenNewBoard(bool isOverlayMode, CommandLineArgumentHandler cmdHandler)
        {
            int dmgType = isOverlayMode ? 1 : 0;
            if (!cmdHandler.IsTokorotenMode)
            {
                if (cmdHandler.IsNoOverwrite)
                {
                    dmgType = isOverlayMode ? 17 : 16;
                }
            }
            else
            {
                dmgType = 18;
            }
            if (cmdHandler.IsWideBoard)
            {
                dmgType = 21;
            }

            try
            {
                SendWindowMessage(0, dmgType, cmdHandler.CommandLineFilePath);
                //to check if the MutliBoardModeOnly flag is on while launching the app is already running.
                if (UsageLogStartupDisplayTypes.MultiBoardModeOnly == (cmdHandler.CommandLineArguments & UsageLogStartupDisplayTypes.MultiBoardModeOnly))
                {
                    SendWindowMessage(0, 12, cmdHandler.CommandLineFilePath);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// The receiver window is looked up on every send, so each message goes to whatever window
        /// currently has that title.
        /// </summary>
        private void SendWindowMessage(int wParam,
                                       int structdwDataParam,
                                       string message)
        {
            WindowsMessageHelper msgHelper = new WindowsMessageHelper();
            int hWnd = msgHelper.GetWindowHandlerID(null, "SHWndMessageReceiver");
            msgHelper.SendWindowsStringMessage(hWnd, wParam, structdwDataParam, message);
        }

        /// <summary>
        /// Rebuilds printerList and settles the saved printer name. With no saved name, the system
        /// default is used when it is valid, otherwise an empty name. A saved name that is not
        /// valid falls back the same way, and the stored devmode is reset in both DefaultSettings
        /// and MainTab.currentSettings. A valid saved printer replaces its entry in the list with
        /// the configured settings.
        /// </summary>
        internal void InitPrinterSettings()
        {
            if (printerList == null)
            {
                printerList = new Dictionary<string, PrinterSettings>();
            }

            if (PrinterSettings.InstalledPrinters != null)
            {
                printerList.Clear();
                // When IsMichigan2STB is false, the system's installed printers are listed.
                // Otherwise the list comes from LibPrinterList, and the selected printer also
                // comes from there.
                if (!Globals.IsMichigan2STB())
                {
                    foreach (string printerName in PrinterSettings.InstalledPrinters)
                    {
                        printSettings = new PrinterSettings();
                        printSettings.PrinterName = printerName;
                        if ((printerName != null) && (printSettings.PrinterName != null) && (printSettings.IsValid))
                        {
                            printerList.Add(printerName, printSettings);
                        }
                    }
                }
                else
                {
                    List<string> printerLibList = LibPrinterList.LibPrinterList.GetPrinterList();
                    foreach (string printerName in printerLibList)
                    {
                        printSettings = new PrinterSettings();
                        printSettings.PrinterName = printerName;
                        if ((printerList != null) && (printSettings.PrinterName != null) && (printSettings.IsValid))
                        {
                            printerList.Add(printerName, printSettings);
                        }
                    }
                }

                // A new PrintDocument starts with the system default printer, so its
                // PrinterSettings is the fallback whenever the saved printer is missing or not
                // valid.
                using (PrintDocument pdoc = new PrintDocument())
                {
                    if (String.IsNullOrEmpty(DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName))
                    {
                        if (!Globals.IsMichigan2STB())
                        {
                            if (pdoc.PrinterSettings.IsValid)
                            {
                                DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = (pdoc).PrinterSettings.PrinterName;
                            }
                            else
                            {
                                DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = string.Empty;
                            }
                        }
                        else
                        {
                            DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = LibPrinterList.LibPrinterList.GetSelectedPrinter();
                        }
                        // When no printer name was saved, the method returns after picking one.
                        // The saved devmode is neither copied nor validated in that case.
                        return;
                    }
                    PrinterSettings printSettings = new PrinterSettings();
                    //workaround for Michigan, PrinterSettings is implementred as com type library; for some reason it
                    //has a problem in negatively checking its validity. I'll leave this portion as is until Michigan spins of.
                    //In other words, currently always PrinterSettings.IsValid is false for any printer at Michigan.
                    //Although an exception is thrown for invalid printer name at Calisto IsValid check never returns false
                    //Instead Michigan, an error is prompted.
                    if (Globals.IsMichigan2STB())
                    {
                        DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = LibPrinterList.LibPrinterList.GetSelectedPrinter();
                        printSettings.PrinterName = DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
                    }
                    else
                    {
                        printSettings.PrinterName = DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
                        //dont execute copy paste the public size if the printer settings is missed
                        DefaultSettings.PensoftAppSettings.PrintDataSettings.CopySavedPublicDevmode(printSettings);
                    }

                    if (!printSettings.IsValid)
                    {
                        if (!Globals.IsMichigan2STB())
                        {
                            if (pdoc.PrinterSettings.IsValid)
                            {
                                DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = (pdoc).PrinterSettings.PrinterName;
                            }
                            else
                            {
                                DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = string.Empty;
                            }
                        }
                        else
                        {
                            DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName = LibPrinterList.LibPrinterList.GetSelectedPrinter();
                        }
                        DefaultSettings.PensoftAppSettings.PrintDataSettings.UpdatePublicDevmode(IntPtr.Zero, (UInt32)0);
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.PrinterName = DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName;
                        MainTab.currentSettings.PensoftAppSettings.PrintDataSettings.UpdatePublicDevmode(IntPtr.Zero, (UInt32)(0));
                        return;
                    }

                    // Only a printer already in the list has its entry replaced with the settings
                    // that carry the saved devmode.
                    if (printerList.ContainsKey(DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName) == true)
                    {
                        printerList[DefaultSettings.PensoftAppSettings.PrintDataSettings.PrinterName] = printSettings;
                    }
                }
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {

            // Pen I/O is finalized first, and then the screen shade and mail helpers are stopped.
            PenIODllAPI.PenIODllFinalize();

            //Release BIGPAD2 Screen
            Globals.StopScreenShade();
            Globals.StopSharpMail();

            Process proc = Process.GetCurrentProcess();

            // The count includes this process, so the core is finished only when no other instance
            // with the same name is still running.
            if (Process.GetProcesses().Where(p => p.ProcessName == proc.ProcessName).Count() == 1)
            {
                SHPenController.GetInstance().Finish();
            }
        }
    }
}
