using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GallaVan.DaldaDor.GoogleStorage;
using GallaVan.DaldaDor.OneDriveStorage;
using GallaVan.DaldaDor.SharePointStorage;
using PenSoft.SubmenuControls;
using Sharp.CustomDialog;
using Sharp.CustomDialog.ZenriZa;
using Sharp.DaldaDor;
using Sharp.RenbeTix.SHPenData.Types;
using static Sharp.CustomDialog.ZenriZa.AccessPointData;

namespace PenSoft
{
    public static partial class Globals
    {
        #region Submenu placement

        /// <summary>
        /// Shows a default-settings submenu at the location (the caller's own LoadSubmenu; this does
        /// not call it again) and keeps it inside the canvas.
        /// </summary>
        public static void LoadDefaultSubMenuHelper(PensoftAllMenusBase submenu, Point location)
        {
            PlaceSubmenu(submenu, location, new Size(PensoftAllMenusBase.kSenderwidth, PensoftAllMenusBase.kSenderheight));
        }

        /// <summary>
        /// Shows a submenu opened from the all-function menu: beside that menu (width wide) at
        /// height posY.
        /// </summary>
        public static void LoadAllFunctionSubmenuHelper(PensoftAllMenusBase submenu, Point location, double allFunctionWidth, double posY)
        {
            if (submenu == null)
                return;
            PlaceSubmenu(submenu, new Point(location.X, posY), new Size(allFunctionWidth, allFunctionWidth));
        }

        private static void PlaceSubmenu(PensoftAllMenusBase submenu, Point location, Size referenceSize)
        {
            submenu.submenuLocation = location;
            submenu.BeginAnimation(Canvas.TopProperty, null);
            submenu.BeginAnimation(Canvas.LeftProperty, null);
            Canvas.SetLeft(submenu, location.X);
            Canvas.SetTop(submenu, location.Y);
            submenu.Visibility = Visibility.Visible;
            if (submenu.IsLoaded)
            {
                submenu.UpdateLayout();
                submenu.CheckBoundsSubmenu(referenceSize);
            }
            else
            {
                RoutedEventHandler loaded = null;
                loaded = (sender, e) =>
                {
                    submenu.Loaded -= loaded;
                    submenu.CheckBoundsSubmenu(referenceSize);
                };
                submenu.Loaded += loaded;
            }
        }

        #endregion

        #region File dialogs

        /// <summary>
        /// The removable drives that are ready, as access points of the file dialog.
        /// </summary>
        public static List<AccessPointFolderData> GetRemovableStorageList()
        {
            var list = new List<AccessPointFolderData>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                try
                {
                    if (drive.DriveType == DriveType.Removable && drive.IsReady)
                    {
                        string name = string.IsNullOrEmpty(drive.VolumeLabel) ? drive.Name : string.Format("{0} ({1})", drive.VolumeLabel, drive.Name.TrimEnd('\\'));
                        list.Add(new AccessPointFolderData(name, drive.RootDirectory.FullName));
                    }
                }
                catch (IOException)
                {
                }
            }
            return list;
        }

        /// <summary>
        /// The places the file dialog lists: the local folders (the program's Documents folder,
        /// then the history kept in the settings), the removable drives, and, unless localOnly,
        /// Data Cabinet Online (when used), Google Drive, OneDrive and SharePoint (when a site is set).
        /// </summary>
        private static Collection<AccessPointData> GetAccessPoints(bool localOnly)
        {
            ApplicationSettings settings = MainTab.currentSettings != null ? MainTab.currentSettings.PensoftAppSettings : App.DefaultSettings.PensoftAppSettings;
            string thumbnailFolder = GetTempFolder(false);

            var localFolders = new Collection<AccessPointFolderData>
            {
                new AccessPointFolderData(Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)), Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)),
                new AccessPointFolderData(Path.GetFileName(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)), Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)),
            };
            if (settings.CustomDialogLocalHistory != null)
            {
                foreach (string folder in settings.CustomDialogLocalHistory.Where(Directory.Exists))
                    localFolders.Add(new AccessPointFolderData(Path.GetFileName(folder.TrimEnd('\\')), folder));
            }

            var accessPoints = new Collection<AccessPointData>
            {
                new AccessPointData(DialogResult.StorageType.LocalStorage, new LocalStorage(), localFolders),
                new AccessPointData(DialogResult.StorageType.USBStorage, new LocalStorage(), new Collection<AccessPointFolderData>(GetRemovableStorageList())),
            };
            if (localOnly)
                return accessPoints;

            if (settings.UseDataCabinetOnline)
            {
                var dcoStorage = new DcoStorage(DcoLoginUI(settings.MoveOverlayBoardToFront, settings.ShowOnScreenKeyboard), thumbnailFolder);
                accessPoints.Add(new AccessPointData(DialogResult.StorageType.OnlineStorage, dcoStorage, RootFolder(GallaVan.Properties.Resources.DCOName, "/")));
            }
            accessPoints.Add(new AccessPointData(DialogResult.StorageType.GoogleStorage, new GoogleDriveStorage(thumbnailFolder), RootFolder(GallaVan.Properties.Resources.GDName, "root")));
            accessPoints.Add(new AccessPointData(DialogResult.StorageType.OneDriveStorage, new OneDriveStorage(thumbnailFolder), RootFolder(GallaVan.Properties.Resources.ODName, "root")));
            if (!string.IsNullOrEmpty(settings.CloudSettings.SiteURL))
                accessPoints.Add(new AccessPointData(DialogResult.StorageType.SharePointStorage, new SharePointStorage(thumbnailFolder), RootFolder(GallaVan.Properties.Resources.SPName, "root")));
            return accessPoints;
        }

        /// <summary>
        /// The root an online storage lists from, as its one access point.
        /// </summary>
        private static Collection<AccessPointFolderData> RootFolder(string name, string path)
        {
            return new Collection<AccessPointFolderData> { new AccessPointFolderData(name, path) };
        }

        /// <summary>
        /// How DcoStorage asks for the Data Cabinet Online account (on the thread that builds this, the
        /// UI thread): the account selected in the account dialog (LibDCOSetting, DCOAccount.xml) the
        /// first time, the dialog itself after a refused sign-in or when no complete account is kept.
        /// Null when the user cancels.
        /// </summary>
        internal static DcoStorage.OnDcoLoginUIDisplay DcoLoginUI(bool topMost, bool useSoftwareKeyboard)
        {
            Dispatcher ui = Dispatcher.CurrentDispatcher;
            bool asked = false;
            Func<DcoLoginInfo> ask = () =>
            {
                LibDCOSetting.LibDCOSetting.DCOAccountS accounts = LibDCOSetting.LibDCOSetting.LoadDCOAccount();
                if (asked || !IsComplete(accounts.GetSelectedAccount()))
                {
                    bool save;
                    if (!LibDCOSetting.LibDCOSetting.ShowDCOSettingDialog(IntPtr.Zero, out accounts, topMost, false, true, out save, -1, useSoftwareKeyboard))
                        return null;
                    if (save)
                        LibDCOSetting.LibDCOSetting.SaveDCOAccount(accounts);
                }
                asked = true;
                LibDCOSetting.LibDCOSetting.DCOAccount account = accounts.GetSelectedAccount();
                return IsComplete(account) ? new DcoLoginInfo(account.GetCompanyID(), account.GetUserName(), account.GetPassword()) : null;
            };
            return () => ui.CheckAccess() ? ask() : (DcoLoginInfo)ui.Invoke(DispatcherPriority.Send, ask);
        }

        private static bool IsComplete(LibDCOSetting.LibDCOSetting.DCOAccount account)
        {
            return !string.IsNullOrEmpty(account.GetCompanyID()) && !string.IsNullOrEmpty(account.GetUserName()) && !string.IsNullOrEmpty(account.GetPassword());
        }

        private static Window DialogOwner
        {
            get { return Application.Current is App ? ((App)Application.Current).ActiveWindow : null; }
        }

        /// <summary>
        /// The program's file dialog for opening. The title is the resource named by titleKey, else
        /// "Merge" or "Open"; localOnly leaves out the online storages. Returns
        /// the chosen files (local copies of those on an online storage), or null when cancelled.
        /// </summary>
        public static Collection<string> OpenCustomDialog(List<string> extensions, string titleKey, bool isMerge, bool localOnly, bool multiSelect)
        {
            var dialog = new CustomFileDialog(GetAccessPoints(localOnly), true, extensions, string.Empty, multiSelect, null, new CFDFavoriteListOperate(),
                App.DefaultSettings.PensoftAppSettings.FileSortTypeOrder);
            string title = PenSoft.Properties.Resources.ResourceManager.GetString(titleKey)
                ?? PenSoft.Properties.Resources.ResourceManager.GetString(isMerge ? "Merge" : "Open");
            if (!string.IsNullOrEmpty(title))
                dialog.Title = title;
            if (!ShowFileDialog(dialog))
                return null;
            return dialog.SelectedStorage is LocalStorage ? dialog.Result.FileList : DownloadOnlineFiles(dialog.SelectedStorage, dialog.Result.FileList);
        }

        /// <summary>
        /// Downloads files of an online storage ("folder/name" paths) into a new temporary folder and
        /// returns the local copies; a file that can't be downloaded is left out.
        /// </summary>
        internal static Collection<string> DownloadOnlineFiles(IOnlineStorage storage, Collection<string> onlineFiles)
        {
            string folder = GetTempFolder(true);
            var localFiles = new Collection<string>();
            foreach (string onlineFile in onlineFiles)
            {
                int slash = onlineFile.LastIndexOf('/');
                string name = onlineFile.Substring(slash + 1);
                string localFile = Path.Combine(folder, name);
                if (storage.DownloadFile(localFile, onlineFile.Substring(0, Math.Max(slash, 0)), name))
                    localFiles.Add(localFile);
                else
                    Log(new IOException(onlineFile));
            }
            return localFiles;
        }

        /// <summary>
        /// The program's file dialog for saving pageCount edited sheets as fileType. The result
        /// carries the chosen file and the online storage it is on; result is null when cancelled.
        /// </summary>
        public static MyDialogResult SaveCustomDialog(string defaultFileName, FileTypes fileType, bool isTransparent, int pageCount)
        {
            var myResult = new MyDialogResult();
            // The dialog's list holds extensions without their dot, as FileDataControl.SaveAction compares them.
            var extensions = new List<string> { GetSaveExtension(fileType, isTransparent).TrimStart('.') };
            // Bmp, Jpeg and Png write one file per sheet, <name>_0001 to <name>_<pageCount> (NoteManager.SaveNote);
            // the user is asked when any of those names is taken.
            bool perSheet = fileType == FileTypes.Bmp || fileType == FileTypes.Jpeg || fileType == FileTypes.Png;
            var dialog = new CustomFileDialog(GetAccessPoints(false), false, extensions, defaultFileName, false,
                (owner, path, storage, existing) => !(perSheet ? Enumerable.Range(1, pageCount).Select(i => Path.GetFileNameWithoutExtension(path) + "_" + i.ToString("D4") + Path.GetExtension(path)) : new[] { path })
                    .Any(name => ((CustomFileDialog)owner).SelectedStorage.CheckSameFile(name, existing.ToList()))
                    || ShowPensoftMessage(PenSoft.Properties.Resources.ResourceManager.GetString("Overwrite") + Environment.NewLine + path,
                        MessageBoxButton.YesNo, MessageBoxImage.Question, owner) == MessageBoxResult.Yes,
                new CFDFavoriteListOperate(), App.DefaultSettings.PensoftAppSettings.FileSortTypeOrder);
            modifiedSheetCount = pageCount;
            if (!ShowFileDialog(dialog))
                return myResult;
            myResult.result = dialog.Result;
            myResult.dcoStrage = dialog.SelectedStorage as DcoStorage;
            myResult.googleDriveStorage = dialog.SelectedStorage as GoogleDriveStorage;
            myResult.oneDriveStorage = dialog.SelectedStorage as OneDriveStorage;
            myResult.sharePointStorage = dialog.SelectedStorage as SharePointStorage;
            return myResult;
        }

        private static string GetSaveExtension(FileTypes fileType, bool isTransparent)
        {
            switch (fileType)
            {
                case FileTypes.Pdf:
                    return ".pdf";
                case FileTypes.Bmp:
                    return ".bmp";
                case FileTypes.Jpeg:
                    return ".jpg";
                case FileTypes.Png:
                    return ".png";
                case FileTypes.Tiff:
                    return ".tif";
                case FileTypes.Swso:
                    return ".swso";
                default:
                    return isTransparent ? ".swso" : ".swsx";
            }
        }

        private static bool ShowFileDialog(CustomFileDialog dialog)
        {
            SetCustomFileDialogFlag(true);
            try
            {
                Window owner = DialogOwner;
                if (owner != null && owner.IsVisible)
                    dialog.Owner = owner;
                return dialog.ShowDialog() == true && dialog.Result != null && dialog.Result.FileList != null && dialog.Result.FileList.Count > 0;
            }
            finally
            {
                SetCustomFileDialogFlag(false);
                // The network listing of the dialog's LocalStorage access points ends with the dialog,
                // as their Dispose would end it, and its cache with it; the next dialog lists afresh.
                ListManager.Finish();
            }
        }

        /// <summary>
        /// Tells the user the file was saved.
        /// </summary>
        public static void DisplaySaveResult(Window owner)
        {
            string message = PenSoft.Properties.Resources.SaveCompleted;
            ShowPensoftMessage(message, MessageBoxButton.OK, MessageBoxImage.Information, owner);
        }

        #endregion

        #region Custom (registry-defined) items

        /// <summary>
        /// The file a custom save item writes: its FilePath folder (the temporary folder when none)
        /// with a time-stamped name and the extension of the file type.
        /// </summary>
        public static string GetCustomFileName(string itemRegistryPath, FileTypes fileType)
        {
            string folder = GetHKLMRegistryValue(itemRegistryPath, "FilePath");
            if (string.IsNullOrEmpty(folder))
                folder = GetTemporaryFolder();
            Directory.CreateDirectory(folder);
            string name = DateTime.Now.ToString("yyyyMMdd_HHmmss") + GetSaveExtension(fileType, fileType == FileTypes.Swso);
            return Path.Combine(folder, name);
        }

        /// <summary>
        /// Runs a custom insert-image item's CommandLine (waiting for it) and returns the image
        /// files it left in its FilePath folder, sorted by name.
        /// </summary>
        public static List<string> PerformCustomInsertImage(string itemRegistryPath)
        {
            var files = new List<string>();
            string commandLine = GetHKLMRegistryValue(itemRegistryPath, "CommandLine");
            string folder = GetHKLMRegistryValue(itemRegistryPath, "FilePath");
            if (!string.IsNullOrEmpty(commandLine))
            {
                string[] parts = commandLine.Replace("\"", string.Empty).Split(new[] { ".exe" }, StringSplitOptions.None);
                string exePath = parts[0] + ".exe";
                string arguments = parts.Length > 1 ? parts[1].Trim() : string.Empty;
                RunExternalAppProcess(exePath, arguments, "1", "InsertImage", false);
            }
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                files.AddRange(Directory.GetFiles(folder)
                    .Where(f => SUPPORT_IMPORT_EXTENSION_WHITEBOARD.Where(x => !x.StartsWith(".sws")).Contains(Path.GetExtension(f).ToLowerInvariant()))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase));
            }
            return files;
        }

        #endregion

        #region Online storages

        /// <summary>
        /// Uploads a saved file to the Data Cabinet Online folder of onlinePath.
        /// </summary>
        public static bool UploadFileOnDCO(DcoStorage storage, string localFilePath, string onlinePath)
        {
            return Upload(storage, localFilePath, onlinePath, Path.GetFileName(onlinePath));
        }

        public static bool UploadFileOnGoogleDrive(GoogleDriveStorage storage, string localFilePath, string onlinePath, string fileName)
        {
            return Upload(storage, localFilePath, onlinePath, fileName);
        }

        public static bool UploadFileOnOneDrive(OneDriveStorage storage, string localFilePath, string onlinePath)
        {
            return Upload(storage, localFilePath, onlinePath, Path.GetFileName(onlinePath));
        }

        public static bool UploadFileOnSharePoint(SharePointStorage storage, string localFilePath, string onlinePath)
        {
            return Upload(storage, localFilePath, onlinePath, Path.GetFileName(onlinePath));
        }

        private static bool Upload(IOnlineStorage storage, string localFilePath, string onlinePath, string fileName)
        {
            if (storage == null || !File.Exists(localFilePath))
                return false;
            string referenceLink = string.Empty;
            string folder = storage.GetDirectoryName(onlinePath);
            bool uploaded = storage.UploadFile(localFilePath, folder, fileName, 0, ref referenceLink);
            if (!uploaded)
                Log(new IOException(storage.GetLastErrorMessage()));
            return uploaded;
        }

        #endregion

        #region Mail

        /// <summary>
        /// Mail can be sent when SharpMail has kept its server settings in the file passed to it
        /// with -spath (smtp.dat, which it rewrites as smtp.bin); otherwise the user is told so.
        /// </summary>
        public static bool CheckMailServerSettings(Window owner)
        {
            string settingsPath = Path.Combine(GetAppDataFolder(), "smtp.dat");
            if (File.Exists(settingsPath) || File.Exists(Path.ChangeExtension(settingsPath, ".bin")))
                return true;
            string message = PenSoft.Properties.Resources.MailServerNotSet;
            ShowPensoftMessage(message, MessageBoxButton.OK, MessageBoxImage.Warning, owner);
            return false;
        }

        #endregion
    }
}
