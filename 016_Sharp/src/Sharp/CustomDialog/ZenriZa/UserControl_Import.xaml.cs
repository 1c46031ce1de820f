/*
 * Holds one file or folder entry for a bound list: paths, name, folder and read-only flags,
 * extension, registrant, dates, size and an icon. The constructor fills the naming and location
 * fields, while registrant, dates, size, parent directory and the print flags keep their defaults
 * until assigned later. Reads and writes of FileIcon are serialized by a lock. OnPropertyChanged
 * filters by name, so a FileIcon change is the only one reported through PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// ファイルの登録情報
    /// </summary>
    internal class FileInfoData : INotifyPropertyChanged
    {
        #region Variable

        /// <summary>
        /// Guards only the fileIcon field; the getter and setter of FileIcon both take it, so a
        /// reader never overlaps a replacement.
        /// </summary>
        object locker = new object();

        /// <summary>
        /// ファイルアイコンのパス
        /// </summary>
        private string fileIconPath;

        /// <summary>
        /// ファイルアイコン
        /// </summary>
        private BitmapSource fileIcon;

        #endregion Variable

        #region Property

        /// <summary>
        /// ファイルパス
        /// </summary>
        public string FullName
        {
            get;
            set;
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            get;
            set;
        }

        /// <summary>
        /// フォルダー判定
        /// </summary>
        public bool IsFolder
        {
            get;
            set;
        }

        /// <summary>
        /// フォルダー作成判定
        /// </summary>
        public bool CanCreateDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// 上のフォルダーへ移動判定
        /// </summary>
        public bool CanMoveUpperFolder
        {
            get
            {
                // True only when ParentDirectory has a non-whitespace character; null, "" or "   "
                // give false, as does an entry whose ParentDirectory was never assigned.
                return
                    !string.IsNullOrWhiteSpace(ParentDirectory) ?
                    true : false;
            }
        }

        /// <summary>
        /// 読み取り専用
        /// </summary>
        public bool IsReadOnly
        {
            get;
            set;
        }

        /// <summary>
        /// ファイルアイコンのパス
        /// </summary>
        public string FileIconPath
        {
            get { return fileIconPath; }
            set
            {
                // Skips work when the path is unchanged. The constructor passes through here too,
                // and a null path leaves the field null because Equals(null, null) is true.
                if (Equals(fileIconPath, value)) return;
                fileIconPath = value;
                // This name is filtered out by OnPropertyChanged, so a new icon path raises no
                // event.
                OnPropertyChanged("FileIconPath");
            }
        }

        /// <summary>
        /// ファイルアイコン
        /// </summary>
        public BitmapSource FileIcon
        {
            get
            {
                // Taking the same lock as the setter means a read waits until any replacement in
                // progress has finished.
                lock (locker)
                {
                    return fileIcon;
                }
            }
            set
            {
                lock (locker)
                {
                    // Equals compares the old and new BitmapSource, so assigning the same instance
                    // again raises no event.
                    if (Equals(fileIcon, value)) return;
                    fileIcon = value;
                    // The event is raised while the lock is still held, so handlers run inside it,
                    // and any handler that sets FileIcon from another thread would wait on this
                    // lock.
                    OnPropertyChanged("FileIcon");
                }
            }
        }

        /// <summary>
        /// ファイル登録者
        /// </summary>
        public string FileRegistant
        {
            // Not set by the constructor; stays null until assigned, and the two dates below stay
            // DateTime.MinValue and FileSize stays 0 in the same way.
            get;
            set;
        }

        /// <summary>
        /// ファイル登録日付
        /// </summary>
        public DateTime FileRegistoryDate
        {
            get;
            set;
        }

        /// <summary>
        /// ファイル更新日付
        /// </summary>
        public DateTime FileUpdateDate
        {
            get;
            set;
        }

        /// <summary>
        /// ファイルサイズ
        /// </summary>
        public long FileSize
        {
            get;
            set;
        }

        /// <summary>
        /// 表示用ファイルパス
        /// </summary>
        public string DisplayFilePath
        {
            get;
            set;
        }

        /// <summary>
        /// カレントディレクトリ
        /// </summary>
        public string CurrentDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// 親ディレクトリ
        /// </summary>
        public string ParentDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// 拡張子
        /// </summary>
        public string Extention
        {
            get;
            set;
        }

        /// <summary>
        /// 印刷情報
        /// </summary>
        public bool isPrintInfo
        {
            get;
            set;
        }

        /// <summary>
        /// 接続判定
        /// </summary>
        public bool isNetPrint
        {
            get;
            set;
        }
        #endregion Property

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="fileName"></param>
        /// <param name="isFolder"></param>
        /// <param name="isReadOnly"></param>
        /// <param name="dispPath"></param>
        /// <param name="currentDirectory"></param>
        /// <param name="icontFilePath"></param>
        /// <param name="extention"></param>
        public FileInfoData(string fullName, string fileName, bool isFolder,
            bool isReadOnly, string dispPath, string currentDirectory, string icontFilePath, string extention)
        {
            // Assigns through the properties, so FileIconPath goes through its change check; no
            // subscriber can exist yet, so no event is raised here.
            this.FullName = fullName;
            this.FileName = fileName;
            this.IsFolder = isFolder;
            this.IsReadOnly = isReadOnly;
            this.DisplayFilePath = dispPath;
            this.CurrentDirectory = currentDirectory;
            this.FileIconPath = icontFilePath;
            this.Extention = extention;
        }

        #endregion Constructor

        #region INotifyPropertyChanged Members

        /// <summary>
        /// プロパティの値が変更されたときに発生します。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// PropertyChanged イベントを発生させて、バインドされたターゲット (DependencyObject) を更新します。
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Without subscribers nothing is raised, which is the case during construction.
            if (this.PropertyChanged != null)
            {
                // Only "FileIcon" reaches the event; any other name, including "FileIcon" spelled
                // differently, is ignored.
                switch (propertyName)
                {
                    case "FileIcon":
                        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        break;
                }
            }
        }

        #endregion INotifyPropertyChanged Members
    }
}
