/*
 * Runs a hidden WPF window that polls a watched folder and hands the found notes to a target
 * application. The constructor first prepares working folders, the SG2SGD.dat copy and Office
 * add-in registry keys. It then starts pollingTimer, which asks MakeFileList for notes and either
 * sends them at once or, outside AnyTime mode, arms endTimer to send after a wait. Sending writes
 * the notes to file.xml and passes that path to the target's receiver window, or launches the
 * target with it. When the send app or paste type is not fixed by settings, the window is shown
 * instead, and polling pauses until Button_Click sends and resumes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using System.Xml;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Timers;
using SendMessage = ZalriRa.SendMessage;

namespace TalreTo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Drives periodic scans; both Elapsed handlers turn it off first and turn it back on only
        /// when no user choice is pending, so scans do not pile up while one runs.
        /// </summary>
        System.Timers.Timer pollingTimer;
        /// <summary>
        /// Wait armed after a scan reports changes but no notes; its handler disables itself, so it
        /// fires once per arming, then rescans everything and sends.
        /// </summary>
        System.Timers.Timer endTimer;
        /// <summary>
        /// Source of interval, wait time, paste type, align type, target app and launch choice;
        /// Setting() must succeed before any timer is created.
        /// </summary>
        private TalreToSetup setup;
        /// <summary>
        /// Built over setup.WatchPath; its Note list is what gets written to file.xml.
        /// </summary>
        private MakeFileList fileList;
        private System.Windows.Forms.ListView windowList;

        /// <summary>
        /// 送信先アプリケーション
        /// </summary>
        private TalreTo.EnumTypes.AppTypes sendAppType;

        /// <summary>
        /// Kept so Dispose can remove the same delegate; SystemEvents.SessionSwitch is static and
        /// keeps a subscribed window reachable.
        /// </summary>
        private SessionSwitchEventHandler sessionHandler;

        /// <summary>
        /// Empty until createWorkingDirectorys sets it to file.xml in the FileWatcher folder; every
        /// write and send uses this one path, so each write replaces the previous file.
        /// </summary>
        private string sendXmlFile = "";

        /// <summary>
        /// Native helper called only right after one of the top working directories is created,
        /// with the path passed through convertUnicode.
        /// </summary>
        [DllImport("SecurityDescriptor.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void SetSecurityInfo(string path);

        /// <summary>
        /// Order matters: createWorkingDirectorys creates the JPEGDriver folder and sets
        /// sendXmlFile before copySG2SGDdat writes into that folder. Any exception in the block is
        /// caught and only clears IsCreatedDirectory, and fields assigned after the failing step
        /// stay null.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            this.windowList = new System.Windows.Forms.ListView();

            try
            {
                this.createWorkingDirectorys();
                this.copySG2SGDdat();

                this.setup = new TalreToSetup();
                this.IsCreatedDirectory = true;
                this.createOfficeAddinReg();

                // The window starts hidden; xmlSendToApp shows it only when a choice is still
                // needed.
                this.Visibility = System.Windows.Visibility.Hidden;

                if (this.setup == null)
                {
                    this.Close();
                    return;
                }
                // A false return closes the window before the session handler and either timer are
                // created.
                if (!this.setup.Setting())
                {
                    this.Close();
                    return;
                }

                this.sessionHandler = new SessionSwitchEventHandler(this.SystemEvents_SessionSwitch);
                SystemEvents.SessionSwitch += this.sessionHandler;

                // Polling starts at once, with setup.Interval milliseconds between ticks.
                this.pollingTimer = new System.Timers.Timer(this.setup.Interval);
                this.pollingTimer.Elapsed += new ElapsedEventHandler(this.pollingTimer_Elapsed);
                this.pollingTimer.Interval = this.setup.Interval;
                this.pollingTimer.Enabled = true;

                // Created disabled; pollingTimer_Elapsed enables it when a scan reports changes
                // but no notes.
                this.endTimer = new System.Timers.Timer(this.setup.EndWaitingTime);
                this.endTimer.Elapsed += new ElapsedEventHandler(this.endTimer_Elapsed);
                this.endTimer.Enabled = false;

                // A non-empty configured paste type locks the list: "background" selects item 0
                // and "object" item 1, while any other text re-enables it so the user must pick.
                // An empty value skips this block.
                if (this.setup.PasteType != "")
                {
                    this.PasteType.IsEnabled = false;
                    switch (this.setup.PasteType)
                    {
                        case "background":
                            this.PasteType.SelectedIndex = 0;
                            break;
                        case "object":
                            this.PasteType.SelectedIndex = 1;
                            break;
                        default:
                            this.PasteType.IsEnabled = true;
                            break;
                    }
                }
                // SendAppNumber 1 or 2 locks the list on the first or second item and fixes
                // sendAppType. A 0 skips the block, so sendAppType keeps AppTypes.None until the
                // user picks, and any other number re-enables the list.
                if (this.setup.SendAppNumber != 0)
                {
                    this.SendApp.IsEnabled = false;
                    switch (this.setup.SendAppNumber)
                    {
                        case 1:
                            this.SendApp.SelectedIndex = 0;
                            this.sendAppType = TalreTo.EnumTypes.AppTypes.PenSoft;
                            break;
                        case 2:
                            this.SendApp.SelectedIndex = 1;
                            this.sendAppType = TalreTo.EnumTypes.AppTypes.PenMobile;
                            break;
                        default:
                            this.SendApp.IsEnabled = true;
                            break;
                    }
                }
                
                // The timer handlers read this object's Note list and IsChanged flag after each
                // scan.
                this.fileList = new MakeFileList(this.setup.WatchPath);
            }
            catch
            {
                // Registry, file and setup errors from any step above end up here and are reported
                // only through this flag.
                this.IsCreatedDirectory = false;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Timers and the list are disposed only on the Dispose() path, not from the finalizer.
        /// </summary>
        protected virtual void Dispose(bool flag)
        {
            if (flag)
            {
                if (this.windowList != null)
                    this.windowList.Dispose();
                if (this.pollingTimer != null)
                    this.pollingTimer.Dispose();
                if (this.endTimer != null)
                    this.endTimer.Dispose();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // The static event is unhooked here rather than in Dispose(bool), because the
            // finalizer cannot run while the event still references this window.
            SystemEvents.SessionSwitch -= this.sessionHandler;
            GC.SuppressFinalize(this);
        }

        ~MainWindow()
        {
            Dispose(false);
        }

        /// <summary>
        /// Elapsed runs on a thread-pool thread, so the work is marshalled to the UI thread because
        /// xmlSendToApp touches WPF controls. The timer is re-enabled only when flag stays true, so
        /// a shown selection window pauses polling.
        /// </summary>
        private void pollingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.pollingTimer.Enabled = false;
            this.Dispatcher.Invoke(new Action(() =>
            {
                Boolean flag = true;
                // AnyTime rescans everything and sends as soon as notes exist. Otherwise
                // GetContents is used, and if it yields no notes but reports IsChanged, the send
                // is deferred to endTimer. Setting Interval on a running timer restarts its count,
                // so repeated changes keep pushing the wait back.
                if (this.setup.NoticeTiming == EnumTypes.NoticeTiming.AnyTime)
                {
                    this.fileList.GetAllFiles();
                    if (this.fileList.Note.Count != 0)
                        flag = this.xmlSendToApp();
                }
                else
                {
                    this.fileList.GetContents();
                    if (this.fileList.Note.Count != 0)
                        flag = this.xmlSendToApp();
                    else if (this.fileList.IsChanged)
                    {
                        this.endTimer.Interval = this.setup.EndWaitingTime;
                        this.endTimer.Enabled = true;
                    }
                }
                // False means the window is showing for a choice, and polling stays off until
                // Button_Click re-enables it.
                this.pollingTimer.Enabled = flag;
            }));
        }

        /// <summary>
        /// Stops both timers, scans all files and sends any notes. Polling resumes at the normal
        /// interval if nothing was found or the send went ahead; a shown selection window leaves it
        /// off for Button_Click.
        /// </summary>
        private void endTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.pollingTimer.Enabled = false;
            this.endTimer.Enabled = false;

            this.Dispatcher.Invoke(new Action(() =>
            {
                Boolean flag = true;
                this.fileList.GetAllFiles();

                if (this.fileList.Note.Count != 0)
                    flag = this.xmlSendToApp();

                if (flag)
                {
                    this.pollingTimer.Interval = this.setup.Interval;
                    this.pollingTimer.Enabled = true;
                }
            }));
        }

        /// <summary>
        /// Closing only hides the window: the close is cancelled and polling is switched back on,
        /// so watching continues.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.pollingTimer.Enabled = true;
            this.Visibility = System.Windows.Visibility.Hidden;

            e.Cancel = true;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
        }

        private void SendApp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = (sender as System.Windows.Controls.ListBox).SelectedItem as ListBoxItem;
            this.setSelectedSendAppType(index);

        }
        
        /// <summary>
        /// 貼り付け形式の変更時に発動
        /// </summary>
        /// <param name="sender">イベントソース</param>
        /// <param name="e"></param>
        private void PasteType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var index = (sender as System.Windows.Controls.ListBox).SelectedItem as ListBoxItem;
            this.setSelectedPasteType(index);

        }
        /// <summary>
        /// 今すぐ取込むボタンの
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //アプリケーション形式を設定
            var index = this.SendApp.SelectedItem as ListBoxItem;
            // The current selections are read again here, so the values are set even if no
            // SelectionChanged event fired.
            this.setSelectedSendAppType(index);

            //貼り付け形式を設定
            index = this.PasteType.SelectedItem as ListBoxItem;
            this.setSelectedPasteType(index);

            var settings = new XmlWriterSettings();
            this.initializeWriterSettings(settings);
            // Writes whatever notes the last scan left in fileList.Note, then sends that same file
            // path.
            this.writeXML(sendXmlFile, settings, fileList.Note);

            //アプリ起動 or ファイル送信
            this.sendMessageToApp(this.sendXmlFile);

            // Hiding and re-enabling polling here undoes the pause caused by xmlSendToApp
            // returning false.
            this.Visibility = System.Windows.Visibility.Hidden;
            this.pollingTimer.Interval = this.setup.Interval;
            this.pollingTimer.Enabled = true;
        }

        /// <summary>
        /// Fills the given settings in place and returns the same instance; callers ignore the
        /// return value and rely on the mutation.
        /// </summary>
        private XmlWriterSettings initializeWriterSettings(XmlWriterSettings settings)
        {
            settings.Indent = true;
            settings.ConformanceLevel = System.Xml.ConformanceLevel.Document;
            settings.Encoding = Encoding.UTF8;
            return settings;
        }

        /// <summary>
        /// Passes the current setup.PasteType and AlignType to the static writer, so a paste type
        /// picked in the window applies to the next file written.
        /// </summary>
        private void writeXML(string filePath, XmlWriterSettings settings, List<MakeFileList.ImportNote> notes)
        {
            MakeFileList.WriteXML(filePath, settings, notes, this.setup.PasteType, this.setup.AlignType);
        }

        /// <summary>
        /// Creates the FileWatcher folder (setting sendXmlFile inside it), the software data folder
        /// with JPEG and TWAIN subfolders, and the JPEGDriver folder, all under
        /// CommonApplicationData. Security info is applied only to the three top folders and only
        /// when they are newly created.
        /// </summary>
        private void createWorkingDirectorys()
        {
            string workDirPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "FileWatcher");
            this.sendXmlFile = System.IO.Path.Combine(workDirPath, "file.xml");

            if (!System.IO.Directory.Exists(workDirPath))
            {
                System.IO.Directory.CreateDirectory(workDirPath);
                SetSecurityInfo(this.convertUnicode(workDirPath));
            }

            string pensoftPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "PenSoftware");
            if (!System.IO.Directory.Exists(pensoftPath))
            {
                System.IO.Directory.CreateDirectory(pensoftPath);
                SetSecurityInfo(this.convertUnicode(pensoftPath));
            }

            workDirPath = System.IO.Path.Combine(pensoftPath, "JPEG");
            if (!System.IO.Directory.Exists(workDirPath))
            {
                System.IO.Directory.CreateDirectory(workDirPath);
            }

            workDirPath = System.IO.Path.Combine(pensoftPath, "TWAIN");
            if (!System.IO.Directory.Exists(workDirPath))
            {
                System.IO.Directory.CreateDirectory(workDirPath);
            }

            workDirPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "JPEGDriver");
            if (!System.IO.Directory.Exists(workDirPath))
            {
                System.IO.Directory.CreateDirectory(workDirPath);
                SetSecurityInfo(this.convertUnicode(workDirPath));
            }
        }

        private void createOfficeAddinReg()
        {
            string manifest;
            // Create HKCU Excel Add-in.
            string manifestPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), MainWindow.RegExcel_Manifest);
            if (File.Exists(manifestPath))
            {
                // CreateSubKey opens the key if it already exists, so every start rewrites the
                // same four values.
                RegistryKey addinKey = Registry.CurrentUser.CreateSubKey(MainWindow.RegKeyAddinExcel);

                addinKey.SetValue("Description", MainWindow.RegExcel_Description);
                addinKey.SetValue("FriendlyName", MainWindow.RegExcel_FriendlyName);
                addinKey.SetValue("LoadBehavior", MainWindow.RegExcel_LoadBehavior);

                manifest = "file:///" + manifestPath + "|" + "vstolocal";
                addinKey.SetValue("Manifest", manifest);

            }
            // Create HKCU PowerPoint Add-in.
            manifestPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), MainWindow.RegPowerPoint_Manifest);
            if (File.Exists(manifestPath))
            {
                RegistryKey addinKey = Registry.CurrentUser.CreateSubKey(MainWindow.RegKeyAddinPowerPoint);
                addinKey.SetValue("Description", MainWindow.RegPowerPoint_Description);
                addinKey.SetValue("FriendlyName", MainWindow.RegPowerPoint_FriendlyName);
                addinKey.SetValue("LoadBehavior", MainWindow.RegPowerPoint_LoadBehavior);
                manifest = "file:///" + manifestPath + "|" + "vstolocal";
                addinKey.SetValue("Manifest", manifest);
            }
            // Create HKCU Word Add-in.
            manifestPath = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86), MainWindow.RegWord_Manifest);
            if (File.Exists(manifestPath))
            {
                RegistryKey addinKey = Registry.CurrentUser.CreateSubKey(MainWindow.RegKeyAddinWord);
                addinKey.SetValue("Description", MainWindow.RegWord_Description);
                addinKey.SetValue("FriendlyName", MainWindow.RegWord_FriendlyName);
                addinKey.SetValue("LoadBehavior", MainWindow.RegWord_LoadBehavior);
                manifest = "file:///" + manifestPath + "|" + "vstolocal";
                addinKey.SetValue("Manifest", manifest);
            }
        }

        // ローカルファイルパス文字列の文字コードをUNICODEからUTF-8に変換
        private string convertUnicode(string filePath)
        {
            // Takes the UTF-16 bytes of the path and decodes them as UTF-8; for ASCII text each
            // character comes out followed by a U+0000 character, so "C:" yields C, NUL, :, NUL.
            var buff = Encoding.Unicode.GetBytes(filePath);
            return Encoding.GetEncoding("UTF-8").GetString(buff);
        }

        /// <summary>
        /// SG2SGDdat変換ファイルの保存パスを書き換える
        /// </summary>
        private void copySG2SGDdat()
        {
            // The copy goes into the JPEGDriver folder made by createWorkingDirectorys, and the
            // template is read from the executable's own folder.
            string SGDdatPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExampleVendor", "JPEGDriver", "SG2SGD.dat");
            string SGDdatOriginalPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "SG2SGD.dat");

            FileInfo destinationFile = new FileInfo(SGDdatPath);

            // ファイルが存在している場合削除する
            // ただし、読み取り属性が与えられているファイルは、これを解除した後で削除する
            if (destinationFile.Exists)
            {
                // Before replacing an existing copy, the current user's rights are checked. Only
                // the first access rule, explicit or inherited, whose SID is the user or one of
                // the user's groups is consulted, and it must contain every Write bit. Otherwise
                // the method returns and the old file is kept.
                var listRules = File.GetAccessControl(SGDdatPath)
                    .GetAccessRules(true, true, typeof(SecurityIdentifier))
                    .OfType<FileSystemAccessRule>();

                var identity = WindowsIdentity.GetCurrent();
                var names = new[] { identity.User }.Concat(identity.Groups);
                var forOwnRights = listRules.FirstOrDefault(rule => names.Contains(rule.IdentityReference));
                if (forOwnRights != null && (forOwnRights.FileSystemRights & FileSystemRights.Write) == FileSystemRights.Write)
                {
                    // 読み取り属性が付与されているか．
                    if ((destinationFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // 読み取り属性を取り消す
                        destinationFile.Attributes &= ~FileAttributes.ReadOnly;
                    }
                    // The read-only bit is cleared first because deleting a read-only file throws.
                    destinationFile.Delete();
                }
                else
                {
                    // ファイルを削除できない場合はそのまま終了する
                    return;
                }
            }

            // DataFolder decides where the driver saves JPEGs; an empty or missing value falls
            // back to the fixed ProgramData path, and JPEG is appended either way.
            string saveFolderPath = this.getApplicationPath(RegKeyPenSoft, "DataFolder");
            if (string.IsNullOrEmpty(saveFolderPath))
            {
                saveFolderPath = @"C:\ProgramData\ExampleVendor\PenSoftware";
            }
            saveFolderPath = System.IO.Path.Combine(saveFolderPath, "JPEG");

            // ファイルをコピー
            try
            {
                // Every line containing "SavePath=" anywhere is replaced whole, so with DataFolder
                // D:\Data it becomes "SavePath=D:\Data\JPEG". Other lines are copied unchanged,
                // using Encoding.Default for both reading and writing.
                string[] lines = System.IO.File.ReadAllLines(SGDdatOriginalPath, System.Text.Encoding.Default);
                List<string> lineList = new List<string>();
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i].Contains("SavePath="))
                    {
                        lineList.Add("SavePath=" + saveFolderPath);
                    }
                    else
                    {
                        lineList.Add(lines[i]);
                    }
                }
                System.IO.File.WriteAllLines(SGDdatPath, lineList, System.Text.Encoding.Default);
            }
            catch (Exception e)
            {
                // A missing template or any I/O failure is ignored, leaving no destination file if
                // one was just deleted.
                return;
            }
        }

        /// <summary>
        /// Maps the item's text to sendAppType; any text other than the two names sets
        /// AppTypes.None, which makes sendMessageToApp skip launching.
        /// </summary>
        private void setSelectedSendAppType(ListBoxItem lbi)
        {
            if (lbi == null || lbi.Content == null)
                return;
        
            switch (lbi.Content.ToString())
            {
                case "PenSoft": this.sendAppType = TalreTo.EnumTypes.AppTypes.PenSoft;
                    break;
                case "PenMobile": this.sendAppType = TalreTo.EnumTypes.AppTypes.PenMobile;
                    break;
                default: this.sendAppType = TalreTo.EnumTypes.AppTypes.None;
                    break;
            }
        }
        /// <summary>
        /// 貼り付け形式の設定値を取得して設定
        /// </summary>
        /// <param name="lbi">2つのリストアイテム</param>
        private void setSelectedPasteType(ListBoxItem lbi)
        {
            // Unlike the app list, unknown text leaves setup.PasteType unchanged; the two stored
            // strings are the ones the constructor maps back to list positions.
            if (lbi == null || lbi.Content == null)
                return;

            switch (lbi.Content.ToString())
            {
                case "BackGround": this.setup.PasteType = "background";
                    break;
                case "ImageObject": this.setup.PasteType = "object";
                    break;
            }
        }

        /// <summary>
        /// While either list is still enabled, shows the window and returns false without sending,
        /// and the timer handlers treat false as a pause. Otherwise writes file.xml from the
        /// current notes, sends it and returns true whatever the send found.
        /// </summary>
        private bool xmlSendToApp()
        {
            bool flag = false;
            if (this.SendApp.IsEnabled || this.PasteType.IsEnabled)
            {
                this.Visibility = System.Windows.Visibility.Visible;
                this.WindowState = WindowState.Normal;
            }
            else
            {
                var settings = new XmlWriterSettings();
                this.initializeWriterSettings(settings);
                this.writeXML(this.sendXmlFile, settings, this.fileList.Note);
                this.sendMessageToApp(this.sendXmlFile);
                flag = true;
            }
            return flag;
        }

        private void sendMessageToApp(String message)
        {
            // message is the XML file path; nothing is sent if that file does not exist.
            System.IO.FileInfo fi = new System.IO.FileInfo(message);
            if (System.IO.File.Exists(fi.FullName) == false)
                return;

            int handle;
            // The receiver window is looked up by this class name plus a window name chosen by
            // sendAppType; for AppTypes.None the name stays null.
            String className = "SHWndMessageReceiver";
            String windowName = null;

            if (this.sendAppType == EnumTypes.AppTypes.PenSoft)
            {
                windowName = "SHPenSoftware";
            }
            else if (this.sendAppType == EnumTypes.AppTypes.PenMobile)
            {
                windowName = "SHPenMobile";
            }
            handle = SendMessage.FindWindow(windowName, className);
            // A handle of 0 means no receiver was found; the target is then launched only if
            // setup.StartUpApp is Execute, and otherwise nothing is sent.
            if (handle == 0)
            {
                if (this.setup.StartUpApp == TalreTo.EnumTypes.StartUp.Execute)
                {
                    String path = "";
                    String applicationDir = "";
                    // The executable is found by joining the InstallFolder registry value with the
                    // file name of the configured SendApp path, so C:\App and D:\Old\app.exe give
                    // C:\App\app.exe. Both values must be non-empty and the joined file must
                    // exist.
                    switch (this.sendAppType)
                    {
                        case TalreTo.EnumTypes.AppTypes.PenSoft:
                            applicationDir = this.getApplicationPath(RegKeyPenSoft, "InstallFolder");
                            this.setup.SendApp.TryGetValue("PenSoft", out path);
                            break;
                        case TalreTo.EnumTypes.AppTypes.PenMobile:
                            applicationDir = this.getApplicationPath(RegKeyPenMobile, "InstallFolder");
                            this.setup.SendApp.TryGetValue("PenMobile", out path);
                            break;
                        default:
                            return;
                    }
                    if (String.IsNullOrEmpty(path) == false && String.IsNullOrEmpty(applicationDir) == false)
                    {
                        FileInfo di = new FileInfo(path);

                        if (String.IsNullOrEmpty(applicationDir))
                            applicationDir = di.DirectoryName;

                        string execFilePath = System.IO.Path.Combine(applicationDir, di.Name);
                        // The XML path is the launch argument, so the new process receives the
                        // file directly.
                        if (System.IO.File.Exists(execFilePath))
                            SendMessage.StartProcess(execFilePath, fi.FullName);
                    }
                }
            }
            else
            {
                // A running receiver gets the file path, and any pending endTimer wait is
                // cancelled because these notes were just handed over.
                SendMessage.Send(handle, fi.FullName);

                if (this.endTimer.Enabled)
                    this.endTimer.Enabled = false;
            }

        }
        /// <summary>
        /// Returns empty when the key is missing and null when the value is missing or not a
        /// string; callers treat both alike through IsNullOrEmpty.
        /// </summary>
        private string getApplicationPath(string regKey, string pathKey)
        {
            string applicationDir = "";
            RegistryKey regKeyObj = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regKey);
            if (regKeyObj != null)
            {
                applicationDir = regKeyObj.GetValue(pathKey) as string;
            }
            return applicationDir;
        }

        /// <summary>
        /// Reconnecting to the console starts both timers, including endTimer even if no wait was
        /// armed, and disconnecting stops them; locking and every other reason leave the timers as
        /// they are.
        /// </summary>
        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            var reason = e.Reason;
            switch (reason)
            {
                case SessionSwitchReason.ConsoleConnect:
                    this.pollingTimer.Start();
                    this.endTimer.Start();
                    break;
                case SessionSwitchReason.ConsoleDisconnect:
                    this.pollingTimer.Stop();
                    this.endTimer.Stop();
                    break;
                case SessionSwitchReason.SessionLock:
                    break;
                default:
                    break;
            }
        }

    }

}
