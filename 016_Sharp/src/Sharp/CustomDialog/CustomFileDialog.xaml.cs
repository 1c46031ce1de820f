using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GallaVan;
using Sharp.CustomDialog.GallaVanUtility;
using Sharp.CustomDialog.ZenriZa;
using Sharp.DaldaDor;
using Properties = GallaVan.Properties;

namespace Sharp.CustomDialog
{
    /// <summary>
    /// The open/save dialog: first the top view (a tab per storage with its default and recent
    /// folders), then the file view of the folder chosen there. Result holds the chosen files.
    /// </summary>
    public partial class CustomFileDialog : Window
    {
        public enum FileSortType
        {
            ByName,
            ByNameDescend,
            ByDate,
            ByDateDescend,
        }

        /// <summary>
        /// Asked before a file is chosen for saving. fileName is the chosen name and existingFiles
        /// the names of all files in the folder; the callback looks for a clash itself and returns
        /// false to keep the dialog open (for example when the user refuses to overwrite).
        /// </summary>
        public delegate bool OnExistsFileDisplay(Window owner, string fileName, DialogResult.StorageType storageType, Collection<string> existingFiles);

        /// <summary>
        /// Number of recent folders kept per storage.
        /// </summary>
        public const int ACCESSLIST_MAXNUM = 10;

        private const int DOUBLE_CLICK_TIMER = 500;
        private const int DOUBLE_CLICK_DISTANCE = 50;

        private readonly Collection<AccessPointData> accessPoints;
        private readonly OnExistsFileDisplay onExistsFileDisplay;
        private readonly IFavoriteListOperate favoriteOperate;
        private readonly bool isOpen;
        private readonly bool multiSelect;
        private readonly List<string> extension;
        private readonly string defaultFileName;
        private FolderListData currentFolder;
        private bool finishPrepared = false;

        public FileSortType SortType { get; set; }

        /// <summary>
        /// The chosen files, or null when the dialog was cancelled.
        /// </summary>
        public DialogResult Result { get; private set; }

        /// <summary>
        /// The storage the result lies on.
        /// </summary>
        public IOnlineStorage SelectedStorage { get; private set; }

        public CustomFileDialog(Collection<AccessPointData> accessPoints, bool isOpen, List<string> extension, string defaultFileName = "",
                                bool multiSelect = false, OnExistsFileDisplay onExistsFileDisplay = null, IFavoriteListOperate favoriteOperate = null,
                                FileSortType sortType = FileSortType.ByName)
        {
            InitializeComponent();
            this.accessPoints = accessPoints;
            this.isOpen = isOpen;
            this.extension = extension ?? new List<string>();
            this.defaultFileName = defaultFileName;
            this.multiSelect = multiSelect;
            this.onExistsFileDisplay = onExistsFileDisplay ?? ((owner, path, type, files) => true);
            this.favoriteOperate = favoriteOperate ?? new FavoriteListOperate();
            SortType = sortType;
            Title = isOpen ? Properties.Resources.Title_Open : Properties.Resources.Title_Save;
            Point size = Globals.GetFileDialogSize();
            Width = size.X;
            Height = size.Y;
            Loaded += (s, e) => ShowTopView();
        }

        /// <summary>
        /// Two taps count as a double click when they come within 500 ms and 50 pixels of each other.
        /// </summary>
        public static bool JudgeDoubleClick(int currentTime, int prevTime, Point currentPoint, Point prevPoint)
        {
            return currentTime > prevTime
                && (currentTime - prevTime) < DOUBLE_CLICK_TIMER
                && (currentPoint - prevPoint).Length < DOUBLE_CLICK_DISTANCE;
        }

        private void ShowTopView()
        {
            Utility.ActiveWindow = this;
            var topView = new TopDialogView();
            topView.OnAccessFolderListItemClick += sender =>
            {
                var item = sender as ListViewItem;
                if (item != null && item.DataContext is FolderListData)
                    ShowFileView((FolderListData)item.DataContext);
            };
            topView.OnIconButtonClick += (sender, e) =>
            {
                if (sender is FolderListData)
                    ShowFileView((FolderListData)sender);
            };
            topView.OnCancelBtnClick += () => Close();
            ViewHost.Content = topView;
            topView.AccessPointList = accessPoints;
        }

        private void ShowFileView(FolderListData folderData)
        {
            currentFolder = folderData;
            SelectedStorage = folderData.Storage;
            var fileView = new FileDialogView(folderData, onExistsFileDisplay, favoriteOperate)
            {
                Extension = extension,
                SortType = SortType,
                IsOpen = isOpen,
                OpenSelectMode = multiSelect ? SelectionMode.Extended : SelectionMode.Single,
                DefaultFileName = defaultFileName,
                IsDataSaved = true,
            };
            fileView.OnFileListItemClick += sender =>
            {
                var item = sender as ListViewItem;
                if (item != null && item.DataContext is FileInfoData)
                    Finish(new Collection<FileInfoData> { (FileInfoData)item.DataContext });
            };
            fileView.OnActionBtnClick += (sender, e) =>
            {
                var files = sender as Collection<FileInfoData>;
                if (files != null && files.Count > 0)
                    Finish(files);
            };
            fileView.OnCancelBtnClick += () => Close();
            fileView.ReturnTop += ShowTopView;
            ViewHost.Content = fileView;
        }

        /// <summary>
        /// Keeps the chosen files as the result, remembers their folder among the storage's recent
        /// folders and closes.
        /// </summary>
        private void Finish(Collection<FileInfoData> files)
        {
            FileInfoData current = FileDataControl.GetInstance().GetCurrentDirectory();
            string folder = current != null ? current.CurrentDirectory : currentFolder.FolderPath;
            Result = new DialogResult(new Collection<string>(files.Select(x => x.FullName).ToList()), currentFolder.StorageType,
                                      folder, string.Join(FileDialogView.selectFileSeparator, files.Select(x => x.FileName)));
            AddHistory(currentFolder.StorageType, folder);
            DialogResult = true;
        }

        private static void AddHistory(DialogResult.StorageType storageType, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;
            StringCollection history;
            switch (storageType)
            {
                case CustomDialog.DialogResult.StorageType.OnlineStorage:
                    history = Properties.Settings.Default.DcoAccessDirectory ?? (Properties.Settings.Default.DcoAccessDirectory = new StringCollection());
                    break;
                case CustomDialog.DialogResult.StorageType.USBStorage:
                    history = Properties.Settings.Default.USBDirectory ?? (Properties.Settings.Default.USBDirectory = new StringCollection());
                    break;
                case CustomDialog.DialogResult.StorageType.LocalStorage:
                    history = Properties.Settings.Default.LocalAccessDirectory ?? (Properties.Settings.Default.LocalAccessDirectory = new StringCollection());
                    break;
                default:
                    return;
            }
            history.Remove(folder);
            history.Insert(0, folder);
            while (history.Count > ACCESSLIST_MAXNUM)
                history.RemoveAt(history.Count - 1);
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// The window closes only once the request thread has stopped.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!finishPrepared)
            {
                if (!FileDataControl.PrepareFinish(() => { finishPrepared = true; Close(); }))
                {
                    e.Cancel = true;
                    return;
                }
                finishPrepared = true;
            }
            base.OnClosing(e);
        }
    }
}
