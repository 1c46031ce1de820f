/*
 * Drives the file dialog's list view. It asks the selected IOnlineStorage for a folder, turns each
 * OnlineFileBase into a FileInfoData, filters by extension, sorts, and writes into the shared
 * observable collection, while keeping a back/forward history of visited folders. Callers get the
 * single instance through GetInstance and call Initialize before SetListView. They end with
 * PrepareFinish. SetListView queues its work on RequestThread, and the storage answers through
 * ResultFileInfo, possibly in several batches, which are kept only for the folder last requested.
 * Listeners hear RequestStart, RequestConfirmed and RequestEnd through FileChangeNotification on
 * the application dispatcher.
 */
using System;
using System.Collections.Generic;
using Sharp.CustomDialog.ZenriZa;
using Sharp.DaldaDor;
using GallaVan.DaldaDor.GoogleStorage;
using Sharp.DaldaDor.Data;
using System.Collections.ObjectModel;
using Sharp.CustomDialog.GallaVanUtility;
using System.Windows;
using GallaVan.DaldaDor.SharePointStorage;
using System.Linq;
using GallaVan.DaldaDor.OneDriveStorage;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Windows.Threading;

/// <summary>
/// ファイルサービスからのデータを取得し後続処理に返すクラス
/// </summary>
namespace Sharp.CustomDialog.ZenriZa
{
    internal class FileDataControl
    {
        private const string LOG_TAG = "FileDataControl";
        /// <summary>
        /// Tells SetListView how to move the history position after a successful listing:
        /// ADDHISTORY advances and records a new entry, UNDO steps back one, REDO steps forward
        /// one, and UPDATE leaves the position as it is.
        /// </summary>
        public enum GetListMode
        {
            /// <summary>
            /// 履歴登録
            /// </summary>
            LISTMODE_ADDHISTORY = 1,
            /// <summary>
            /// 表示更新
            /// </summary>
            LISTMODE_UPDATE = 2,
            /// <summary>
            /// 戻る
            /// </summary>
            LISTMODE_UNDO = 3,
            /// <summary>
            /// すすむ
            /// </summary>
            LISTMODE_REDO = 4,
        }

        /// <summary>
        /// 初期化情報格納用クラス
        /// </summary>
        public class FileControllerInformation
        {
            /// <summary>
            /// 表示用アイテム内容を格納するリスト
            /// </summary>
            public ObservableCollectionEx<FileInfoData> fileDataCollection;
            /// <summary>
            /// 保存時の上書きもしくはその他ダイアログ表示時のデリゲートメソッド
            /// </summary>
            public CustomFileDialog.OnExistsFileDisplay onExistsFileDisplay;
            /// <summary>
            /// フォルダの取得に失敗し履歴がない場合にトップ表示へ戻る際のハンドラ
            /// </summary>
            public FileDialogView.returnTopViewEventHandler ReturnTop;
            /// <summary>
            /// 親のダイアログ
            /// </summary>
            public Window parentWindow;
            /// <summary>
            /// データを取得するストレージを選定するのに使用
            /// </summary>
            public IOnlineStorage Storage
            {
                get;
                private set;
            }
            /// <summary>
            /// データを取得するストレージを選定するのに使用
            /// </summary>
            public DialogResult.StorageType StorageType
            {
                get;
                private set;
            }
            /// <summary>
            /// ストレージからのデータを絞り込む際に使用する拡張子
            /// </summary>
            public List<string> Extension
            {
                get;
                set;
            }
            /// <summary>
            /// 表示する並び順
            /// </summary>
            public CustomFileDialog.FileSortType FileSoftTypeOrder
            {
                get;
                set;
            }

            /// <summary>
            /// listData is passed by ref, but only the reference it holds now is stored. Extension
            /// starts as an empty list, which Storage_ResultFileInfo treats as no filtering.
            /// </summary>
            public FileControllerInformation(IOnlineStorage storage, DialogResult.StorageType storageType, ref ObservableCollectionEx<FileInfoData> listData, CustomFileDialog.OnExistsFileDisplay delegateExistsFile, FileDialogView.returnTopViewEventHandler returnTopViewEventHandler, Window window, CustomFileDialog.FileSortType filesortorder)
            {
                Storage = storage;
                StorageType = storageType;
                Extension = new List<string>();
                this.fileDataCollection = listData;
                this.onExistsFileDisplay = delegateExistsFile;
                this.ReturnTop = returnTopViewEventHandler;
                this.parentWindow = window;
                this.FileSoftTypeOrder = filesortorder;
            }
        }

        #region メンバ変数

        /// <summary>
        /// 表示フォルダ
        /// </summary>
        private string currentFolderPath;

        /// <summary>
        /// このクラスの実体
        /// </summary>
        private static FileDataControl control;

        /// <summary>
        /// 現在のフォルダに対しての情報
        /// </summary>
        private FileInfoData currentFileInfoData;

        /// <summary>
        /// 履歴保持用リスト
        /// </summary>
        public List<HistoryData> historyDataList;

        /// <summary>
        /// 初期化入力情報
        /// </summary>
        public FileControllerInformation Information
        {
            get;
            set;
        }

        #endregion

        #region イベント

        /// <summary>
        /// UI上で或る変化が起きた際に起きるイベント
        /// </summary>
        public event EventHandler<ListRequestChangedEventArgs> FileChangeNotification;

        #endregion


        #region コンストラクタ
        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private FileDataControl()
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// シングルトンとしての処理を行っているので、これを使用してインスタンスを取得する
        /// </summary>
        public static FileDataControl GetInstance()
        {
            // Creates the instance on first call. Finish sets control back to null once the
            // request thread has ended, so the next call builds a fresh one.
            if (control == null)
            {
                control = new FileDataControl();
            }
            return control;
        }

        /// <summary>
        /// 初期化メソッド
        /// 
        /// 処理開始直前に確実に初期化を行うためのメソッド
        /// </summary>
        public void Initialize(FileControllerInformation info)
        {
            // Must run before SetListView. It resets the storage against the parent window,
            // empties the history and sets currentPosition to -1, so the first ADDHISTORY listing
            // lands at index 0. The ResultFileInfo handler added here is removed in Finish.
            Information = info;
            Information.Storage.SetInitialState(Information.parentWindow);
            historyDataList = new List<HistoryData>();
            currentPosition = -1;
            currentFolderPath = null;
            Information.Storage.ResultFileInfo += Storage_ResultFileInfo;
        }

        private FileInfoData GetFileData(OnlineFileBase baseData)
        {
            // Every item starts with the folder flag false. The type checks below correct that
            // flag and fill FullName; an entry of neither type keeps the flag false and gets no
            // FullName from this method.
            FileInfoData CreateData = new FileInfoData(string.Empty, baseData.FileName, false, baseData.IsReadOnly, baseData.DisplayFolderPath, baseData.CurrentFolderPath, baseData.FileIconPath, baseData.Extention);
            CreateData.FileRegistoryDate = baseData.CreateDate;
            CreateData.FileUpdateDate = baseData.UpdateDate;
            CreateData.IsReadOnly = baseData.IsReadOnly;
            if (baseData is OnlineFileInfo)
            {
                CreateData.IsFolder = false;
                CreateData.FullName = Information.Storage.CombinePath(baseData.Path, baseData.FileName);
            }
            else if (baseData is OnlineFolderInfo)
            {
                CreateData.IsFolder = true;
                // For local storage a folder's Path already serves as its full name. Other
                // storages join Path and FileName through the storage's own CombinePath.
                if (Information.Storage is LocalStorage)
                {
                    CreateData.FullName = baseData.Path;
                } else
                {
                    CreateData.FullName = Information.Storage.CombinePath(baseData.Path, baseData.FileName);
                }

                // Only the extended folder type carries whether a directory may be created and its
                // parent path; other folders leave these two properties untouched.
                if (baseData is OnlineFolderInfoEx)
                {
                    OnlineFolderInfoEx folderData = baseData as OnlineFolderInfoEx;
                    CreateData.CanCreateDirectory = folderData.CanCreateDirectory;
                    CreateData.ParentDirectory = folderData.ParentFolderPath;
                }
            }

            return CreateData;
        }

        /// <summary>
        /// ListViewに表示するデータを取得する
        /// </summary>
        private void Storage_ResultFileInfo(object sender, FileListEventArgs e)
        {
            // sender is compared as a string with the folder last requested, so batches for an
            // earlier request that arrive after the user has moved on are dropped. A non-string
            // sender becomes null and matches only while no folder is set.
            if ( sender as string == currentFolderPath)
            {
                try
                {
                    List<FileInfoData> tempList = new List<FileInfoData>();
                    foreach (var data in e.List)
                    {
                        // A failed conversion skips just that entry, and the rest of the batch
                        // still loads.
                        try
                        {
                            FileInfoData CreateData = GetFileData(data);
                            tempList.Add(CreateData);
                        }
                        catch (Exception) { }
                    }

                    List<FileInfoData> list = new List<FileInfoData>();
                    // With no filter every entry passes. Otherwise all folders stay and files are
                    // added filter by filter, matched case-insensitively on the end of their
                    // extension. Example: with filters .docx and .xlsx, folders come first, then
                    // the .docx files, then the .xlsx files.
                    if (Information.Extension == null || !(Information.Extension.Count > 0))
                    {
                        list = tempList;
                    }
                    else
                    {
                        List<FileInfoData> listItems0 = tempList.Where(x => x.IsFolder).ToList();
                        List<FileInfoData> listItems = tempList.Where(x => !x.IsFolder).ToList();
                        list.AddRange(listItems0);
                        foreach (string extention in Information.Extension)
                        {
                            var listitems2 = listItems.Where(x => x.Extention.ToLower().EndsWith(extention.ToLower())).ToList();
                            if (listitems2 != null)
                            {
                                list.AddRange(listitems2);
                            }
                        }
                    }
                    
                    // The first batch replaces the shown list and is sorted with the stored order.
                    // Later batches are appended without sorting.
                    if (e.IsFirstItem)
                    {
                        SetSortFileData(Information.FileSoftTypeOrder, list);
                    }
                    else
                    {
                        SetListViewData(list, true);
                    }
                }
                catch (Exception) { }
                finally
                {
                    // RequestEnd is raised only for the first batch, on the UI thread, even when
                    // processing that batch threw. Later batches raise nothing.
                    if (e.IsFirstItem)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ListRequestChangedEventArgs ev = new ListRequestChangedEventArgs(ListRequestChangedEventArgs.Status.RequestEnd);
                            FileChangeNotification(null, ev);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// このクラスの処理の中核メソッド
        /// </summary>
        /// <param name="listMode">動作パターン</param>
        /// <param name="folderPath">表示フォルダ</param>
        public void SetListView(GetListMode listMode, string folderPath)
        {
            // The previous folder and its info are captured before the work is queued, so the
            // failure path below can put them back.
            string oldFolderPath = currentFolderPath;
            FileInfoData oldFileInfoData = currentFileInfoData;
            RequestThread.GetInstance().Clear();
            RequestThread thred = RequestThread.GetInstance();
            thred.SendMessage(() =>
                {
                    bool needReturnTop = false;
                    try
                    {
                        // The queued delegate is run by RequestThread rather than here, so
                        // listeners are notified through the dispatcher. RequestStart goes out
                        // before the storage is asked for anything.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ListRequestChangedEventArgs ev = new ListRequestChangedEventArgs(ListRequestChangedEventArgs.Status.RequestStart);
                            FileChangeNotification(null, ev);
                        });

                        // Set before the request so that ResultFileInfo batches tagged with this
                        // path pass the sender check in Storage_ResultFileInfo.
                        currentFolderPath = folderPath;
                        // Handed to RequestFileList together with ShowFailerMessage. It returns
                        // true only for a new-history navigation on USB storage when
                        // CheckMovableForUSB refuses the target path.
                        Func<string, bool> onRedirection = (string checkPath) =>
                                                               {
                                                                   bool result = false;
                                                                   if (listMode ==
                                                                       GetListMode.LISTMODE_ADDHISTORY)
                                                                   {
                                                                       if (Information.StorageType ==
                                                                           DialogResult.StorageType.USBStorage)
                                                                       {
                                                                           if (CheckMovableForUSB(checkPath) == false)
                                                                           {
                                                                               result = true;
                                                                           }
                                                                       }
                                                                   }
                                                                   return result;
                                                               };
                        OnlineFolderInfoEx root;
                        // A null root means the folder could not be listed, and it leads to the
                        // restore path below.
                        root = Information.Storage.RequestFileList(currentFolderPath, ShowFailerMessage, onRedirection);
                        if (root != null)
                        {
                            currentFileInfoData = GetFileData(root);
                            switch (listMode)
                            {
                                case GetListMode.LISTMODE_ADDHISTORY:
                                    {
                                        // The history entry snapshots whatever fileDataCollection
                                        // holds when this line runs. Example: after visiting A
                                        // then B the position is 1, going back to A makes it 0,
                                        // and a fresh move to C makes it 1 again; AddHistoryData
                                        // then drops B and appends C, giving [A, C].
                                        currentPosition++;
                                        AddHistoryData(currentPosition, new HistoryData(currentFolderPath, currentFileInfoData, Information.fileDataCollection.ToList()));
                                        break;
                                    }
                                case GetListMode.LISTMODE_UNDO:
                                    currentPosition--;
                                    break;
                                case GetListMode.LISTMODE_REDO:
                                    currentPosition++;
                                    break;
                                case GetListMode.LISTMODE_UPDATE:
                                    break;
                            }
                            // UNDO from position 0 would go to -1, so the lower bound is clamped
                            // here. There is no upper clamp.
                            if (currentPosition < 0)
                            {
                                currentPosition = 0;
                            }

                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ListRequestChangedEventArgs ev = new ListRequestChangedEventArgs(ListRequestChangedEventArgs.Status.RequestConfirmed);
                                FileChangeNotification(currentFileInfoData, ev);
                            });
                        }
                        else
                        {
                            needReturnTop = true;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception shows the failure message, unless the dialog is closing,
                        // and takes the same restore path as a null root.
                        ShowFailerMessage();
                        needReturnTop = true;
                    }

                    // On failure the previous folder and its info come back and RequestEnd is
                    // sent. With no history yet, the storage is reset and ReturnTop returns to the
                    // top view. Otherwise RequestConfirmed is sent again for the restored folder.
                    if (needReturnTop)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                currentFolderPath = oldFolderPath;
                                currentFileInfoData = oldFileInfoData;
                                ListRequestChangedEventArgs ev = new ListRequestChangedEventArgs(ListRequestChangedEventArgs.Status.RequestEnd);
                                FileChangeNotification(currentFileInfoData, ev);
                                if (!(historyDataList.Count > 0))
                                {
                                    if (Information.ReturnTop != null)
                                    {
                                        Information.Storage.SetInitialState(Information.parentWindow);
                                        Information.ReturnTop();
                                    }
                                }
                                else
                                {
                                    ev = new ListRequestChangedEventArgs(ListRequestChangedEventArgs.Status.RequestConfirmed);
                                    FileChangeNotification(currentFileInfoData, ev);
                                }
                            }
                            catch (Exception) { }
                        });
                    }
                }, NotifyMessage.Kind.TASK);
        }

        /// <summary>
        /// Shows the access-failure text on the UI thread and waits for the box to close. The
        /// storage's last error is appended on a new line when there is one. It returns true only
        /// when the box closes with OK. While ClosingTimer runs it shows nothing and returns false.
        /// It is also the failure callback given to RequestFileList.
        /// </summary>
        private bool ShowFailerMessage()
        {
            bool result = false;
            if (!IsFinishing)
            {
                string message = GallaVan.Properties.Resources.DialogMessageFailedAccessFolder;
                string serverMessage = Information.Storage.GetLastErrorMessage();
                if (!string.IsNullOrEmpty(serverMessage))
                {
                    message += Environment.NewLine;
                    message += serverMessage;
                }
                MessageBoxResult Result = MessageBoxResult.OK;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Result = Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(message, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                });
                if (Result == MessageBoxResult.OK)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// 現在の表示をソートして変更する
        /// </summary>
        public void SetSortFileData(CustomFileDialog.FileSortType sortKind)
        {
            // Re-sorts what is already shown. It copies the current collection and passes the copy
            // to the private overload, which also stores the new order.
            List<FileInfoData> list = new List<FileInfoData>(Information.fileDataCollection.ToList());
            SetSortFileData(sortKind, list);
         }

        private void SetSortFileData(CustomFileDialog.FileSortType sortKind, List<FileInfoData> listData)
        {
            // Storing the order here makes the next first batch in Storage_ResultFileInfo sort the
            // same way.
            Information.FileSoftTypeOrder = sortKind;
            List<FileInfoData> FileDatas = Sharp.CustomDialog.GallaVanUtility.Utility.sortFile(listData, sortKind);
            SetListViewData(FileDatas);
        }

        /// <summary>
        /// 変更する場合はこちらのメソッドで変更する
        /// </summary>
        private void SetListViewData(List<FileInfoData> fileDataList, bool IsAdditional = false)
        {
            // The lock serializes writes from the result handler and the sort calls. Without
            // IsAdditional the collection is cleared first, so the call replaces the list rather
            // than adding to it. A null collection ignores the data.
            lock (locker)
            {
                if (Information.fileDataCollection != null)
                {
                    if (!IsAdditional)
                    {
                        Information.fileDataCollection.Clear();
                    }
                    Information.fileDataCollection.AddRange(fileDataList);
                }
            }
        }

        /// <summary>
        /// 保存か上書き保存の処理
        /// 
        /// 上記のケースの前段として拡張子の変更や、入力された名前をチェックして保存できるか、１ファイルデータを作成して後続メソッドへ
        /// 渡す事を行っている
        /// </summary>
        public Collection<FileInfoData> SaveAction(string fileName, UserControl control)
        {
            // 入力ボックスにファイル名が入力されているか確認する。
            try
            {
                // Each failed check shows its own message box and returns null. null means nothing
                // is to be saved; a one-item collection means the save may go ahead.
                if (string.IsNullOrEmpty(fileName))
                {
                    Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(GallaVan.Properties.Resources.DialogMessageNotEnteredFileName, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }

                //入力した文字が使用不能文字であるかチェック
                ErrorCode bufCode = Information.Storage.CheckIllegalCharactor(fileName, false);
                // The storage decides which characters are illegal and supplies the matching
                // message text.
                if (bufCode != ErrorCode.Error_None)
                {
                    Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(Information.Storage.GetErrorMessage(bufCode), null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }

                //拡張子を除いたファイル名が空白のみでないか確認する
                if (string.IsNullOrWhiteSpace(Path.GetFileNameWithoutExtension(fileName)))
                {
                    Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(GallaVan.Properties.Resources.DialogMessageCannotUseOnlySpace, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }

                //保存先のフォルダが存在しているか確認
                bool existFolder = Information.Storage.ExistsDirectory(currentFileInfoData.CurrentDirectory);
                // currentFileInfoData comes from the last successful SetListView. The storage is
                // asked again here whether that folder still exists.
                if (existFolder == false)
                {
                    Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(GallaVan.Properties.Resources.DialogMessageNotFoundFolder, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return null;
                }

                //入力された名称の前後の空白を取り除いて保存
                fileName = fileName.Trim();

                Collection<FileInfoData> resultData = new Collection<FileInfoData>();

                //拡張子判定
                string extension = !String.IsNullOrEmpty(Path.GetExtension(fileName)) ? Path.GetExtension(fileName).TrimStart(new char[] { '.' }) : ""; //'.'が先頭につくのでトリムして取る

                // 拡張子が指定の拡張子と一致しない場合は付与する
                if (string.IsNullOrEmpty(extension) || !Information.Extension.Any(x => string.Equals(x.TrimStart(new char[] { '.' }), extension, StringComparison.OrdinalIgnoreCase)))
                {
                    // A missing or unlisted extension gets the first filter appended, without its
                    // leading dot. Example: with filters [.docx, .doc], 'memo' becomes 'memo.docx'
                    // and 'memo.txt' becomes 'memo.txt.docx'. 'memo.DOC' is kept, since the match
                    // ignores case and leading dots.
                    if (Information.Extension != null && Information.Extension.Count > 0)
                    {
                        //リストの一番始めに登録されている拡張子を付ける
                        extension = Information.Extension.First();
                        extension = extension.TrimStart(new char[] { '.' });

                        fileName = fileName + "." + extension;
                    }
                }

                // checkFileExist is given only the bare file name, because it compares against the
                // names in the current list.
                string path = Information.Storage.CombinePath(currentFileInfoData.CurrentDirectory, fileName);
                //上書き保存のケース
                if (!checkFileExist(fileName, control))
                {
                    return null;
                }

                // Cuts the name off the end of the path to get the folder part. Example: if
                // CombinePath gives 'Docs/memo.docx', removing the 9 characters of 'memo.docx'
                // leaves 'Docs/'.
                string folderPath = path.Remove(path.Length - fileName.Length);
                FileInfoData data = new FileInfoData(path, fileName, false, false, path, folderPath, path, extension);
                resultData.Add(data);

                return resultData;
            }
            catch (PathTooLongException)
            {
                // A combined path that is too long gets its own message. Any other failure shows
                // the generic cannot-save message. Both return null.
                Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(GallaVan.Properties.Resources.DialogMessagePathTooLong, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
            catch
            {
                Sharp.CustomDialog.GallaVanUtility.Utility.ShowMessageBox(GallaVan.Properties.Resources.DialogMessageCannotSave, null, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
        }

        /// <summary>
        /// 同名のファイルの存在をチェックしてコールバック呼ぶ
        /// </summary>
        public bool checkFileExist(string filePath, UserControl control)
        {
            // Returns false without a prompt when there is no list. Otherwise the names of the
            // files in the current view, with folders left out, go to onExistsFileDisplay, and its
            // answer is returned unchanged.
            if (this.Information.fileDataCollection == null) return false;

            Collection<string> checkFiles = new Collection<string>(Information.fileDataCollection.Where(x => x.IsFolder == false).Select(x => x.FileName).ToList());

            // The window given to the callback is the one hosting the control's parent, cast to
            // CustomFileDialog.
            CustomFileDialog win = (CustomFileDialog)Window.GetWindow(System.Windows.Media.VisualTreeHelper.GetParent(control));
            if (!Information.onExistsFileDisplay(win, filePath, Information.StorageType, checkFiles))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 戻ることが出来る状態か
        /// </summary>
        public bool CanUndo()
        {
            // Going back needs position 1 or higher, because GetUndoPath reads the entry one below
            // the current one. Example: history [A, B, C] at position 2 can go back to B.
            bool Result = false;
            if ((0 < currentPosition) && !(currentPosition > historyDataList.Count))
            {
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// すすむことが出来る状態か
        /// </summary>
        public bool CanRedo()
        {
            // Going forward needs an entry after the current one. With history [A, B, C],
            // positions 0 and 1 allow it and position 2 does not.
            bool Result = false;
            if ((0 <= currentPosition) && (currentPosition < historyDataList.Count - 1))
            {
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// 戻る際に表示したいフォルダの階層
        /// </summary>
        public string GetUndoPath()
        {
            // Stays an empty string, not null, when going back is not possible.
            string Result = string.Empty;
            if (CanUndo())
            {
                Result = historyDataList[currentPosition - 1].FolderPath;
            }
            return Result;
        }

        /// <summary>
        /// すすむ際に表示したいフォルダの階層
        /// </summary>
        public string GetRedoPath()
        {
            // Stays an empty string when going forward is not possible.
            string Result = string.Empty;
            if (CanRedo())
            {
                Result = historyDataList[currentPosition + 1].FolderPath;
            }
            return Result;
        }

        /// <summary>
        /// 現在の表示フォルダの情報を返す
        /// </summary>
        public FileInfoData GetCurrentDirectory()
        {
            // null until the first successful listing. A failed listing restores the previous
            // value.
            return currentFileInfoData;
        }

        /// <summary>
        /// ダイレクト移動が有効かチェックして返す
        /// </summary>
        public bool AllowDirectMove()
        {
            // Returns false for DcoStorage, GoogleDriveStorage, SharePointStorage and
            // OneDriveStorage, and true for any other storage.
            bool Result = true;
            //ストレージの関係性でローカルはどこでも移動可能なのでそのまま
            if ((Information.Storage is DcoStorage) || (Information.Storage is GoogleDriveStorage) || (Information.Storage is SharePointStorage) || (Information.Storage is OneDriveStorage))
            {
                //但しDCOもしくはGoogleドライブ、SharePoint, OneDriveの場合は移動可能なフォルダを限定する
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// お気に入り機能の使用可能可不可をストレージの関係上返す
        /// </summary>
        public bool AllowFavoriteFunction()
        {
            // Uses the same storage test as AllowDirectMove, so favourites are turned off for the
            // same four types.
            bool Result = true;
            if ((Information.Storage is DcoStorage) || (Information.Storage is GoogleDriveStorage) || (Information.Storage is SharePointStorage) || (Information.Storage is OneDriveStorage))
            {
                Result = false;
            }
            return Result;
        }


        /// <summary>
        /// スレッドが終了していれば閉じてよい
        /// </summary>
        private bool Finish(Action PreparedCallback)
        {
            // Unhooks the result handler. If RequestThread has already finished, it returns true
            // and leaves the thread, the singleton and PreparedCallback alone. Otherwise it
            // returns false, and on the first such call it starts a 100 ms timer; once the thread
            // finishes, the timer stops, disposes the thread, clears the singleton and calls
            // PreparedCallback. While the timer runs, later calls just return false.
            bool result = true;
            if (Information != null)
            {
                Information.Storage.ResultFileInfo -= Storage_ResultFileInfo;
            }
            RequestThread thread = RequestThread.GetInstance();
            if (thread.IsFinished == false)
            {
                result = false;
                if (!IsFinishing)
                {
                    ClosingTimer.Interval = TimeSpan.FromMilliseconds(100);
                    ClosingTimer.Tick += new EventHandler((sender, e) =>
                                               {
                                                   if (thread.IsFinished)
                                                   {
                                                       ClosingTimer.Stop();
                                                       ClosingTimer = null;
                                                       thread.Dispose();
                                                       control = null;
                                                       PreparedCallback();
                                                   }
                                               });
                    ClosingTimer.Start();
                    thread.IsFinishing = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Built at Loaded priority on the dispatcher of the thread that creates the instance. Its
        /// IsEnabled doubles as the closing flag IsFinishing.
        /// </summary>
        private DispatcherTimer ClosingTimer = new DispatcherTimer(DispatcherPriority.Loaded);
        private bool IsFinishing { get { return ClosingTimer.IsEnabled; } }

        /// <summary>
        /// 直接 Dispose を呼ばないでこちらを呼んでいく
        /// </summary>
        public static bool PrepareFinish(Action PreparedCallback)
        {
            // Entry point for closing. With no instance there is nothing to wait for, so it
            // returns true. Otherwise Finish's answer says whether closing can happen now or must
            // wait for PreparedCallback.
            if (control != null)
            {
                return control.Finish(PreparedCallback);
            } else
            {
                return true;
            }
        }

        #endregion

        #region 内部利用クラス

        /// <summary>
        /// One visited folder: its path, its FileInfoData and the list contents captured when the
        /// entry was recorded. GetUndoPath and GetRedoPath read only FolderPath.
        /// </summary>
        internal class HistoryData
        {
            public string FolderPath
            {
                get;
                private set;
            }

            public FileInfoData FileInfo
            {
                get;
                private set;
            }

            public List<FileInfoData> FileList
            {
                get;
                private set;
            }

            public HistoryData(string folderPath, FileInfoData fileInfo, List<FileInfoData> fileList)
            {
                FolderPath = folderPath;
                FileInfo = fileInfo;
                this.FileList = fileList;
            }

        }

        /// <summary>
        /// Index of the shown folder in historyDataList. -1 means nothing has been recorded, and a
        /// successful listing keeps it at 0 or above.
        /// </summary>
        private int currentPosition = -1;
        /// <summary>
        /// Guards the fileDataCollection updates in SetListViewData.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// 前の履歴に更新を掛けるかをチェックし後続の処理へ
        /// </summary>
        private void AddHistoryData(int position, HistoryData data)
        {
            // An out-of-range position just appends. An in-range position first removes that entry
            // and everything after it, so forward history is dropped and the new entry lands
            // exactly at position.
            if (position < 0 || (!(historyDataList.Count > position)))
            {
                position = historyDataList.Count;
            }
            else if (position < historyDataList.Count)
            {
                for (int index = historyDataList.Count - 1; (!(position > index)); index--)
                {
                    historyDataList.RemoveAt(index);
                }
            }
            historyDataList.Add(data);
        }

        private bool CheckMovableForUSB(string movePath)
        {
            // 移動可能かどうか？
            bool canMove = true;
            // Decides whether a USB navigation may go to movePath; false makes onRedirection
            // return true. It compares upper-cased path roots: the same root is allowed, and a
            // different root containing C: or D: is refused. With no current folder, every move is
            // allowed.
            string[] searchFolders = { "C:", "D:" };
            string from = string.Empty;
            string dest = string.Empty;
            if (currentFileInfoData == null || currentFileInfoData.CurrentDirectory == null)
            {
                return canMove;
            }
            else {
                {
                    try
                    {
                        // If reading the current root fails, from stays empty and the full-path
                        // check below is used. If reading the target root fails, the move is
                        // refused, although the MYNETWORK branch can still allow it.
                        from = System.IO.Path.GetPathRoot(currentFileInfoData.CurrentDirectory).ToUpper();
                    }
                    catch { }
                    try
                    {
                        dest = System.IO.Path.GetPathRoot(movePath).ToUpper();
                    }
                    catch
                    {
                        canMove = false;
                    }
                    if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(dest))
                    {
                        // Example: from E:\ to D:\Data the roots differ and D: matches, so the
                        // move is refused. From E:\ to F:\ it is allowed.
                        if (!dest.Equals(from))
                        {
                            foreach (string s in searchFolders)
                            {
                                if (dest.Contains(s))
                                {
                                    canMove = false;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // ドライブ同士の移動は可能
                        }
                    }
                    else
                    {
                        // Reached when either root is empty. MYNETWORK is always allowed.
                        // Otherwise the move is refused when the upper-cased target path contains
                        // C: or D: and the current folder path does not.
                        if (movePath == AccessPointData.MYNETWORK)
                        {
                            // マイネットワークは移動可能
                            canMove = true;
                        }
                        else if (!string.IsNullOrEmpty(movePath))
                        {
                            string fullFrom = currentFileInfoData.CurrentDirectory.ToUpper();
                            movePath = movePath.ToUpper();
                            foreach (string searchFolder in searchFolders)
                            {
                                if (movePath.Contains(searchFolder) && (!fullFrom.Contains(searchFolder)))
                                {
                                    canMove = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                return canMove;
            }
        }

        #endregion
    }
}
