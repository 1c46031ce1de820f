/*
 * Keeps one process-wide registry of notes keyed by NoteId. It is backed by a static
 * DataConnection, which holds the application, backup and temporary folder paths, and by a
 * NoteContents store built on that connection. Initialize sets the folder paths and rebuilds the
 * application database when it is missing or when loading fails. It then registers each note
 * listed in the backup folder and drops any whose folder lacks index.xml. Create, import, add,
 * duplicate and restore all register notes through GetNewNote, which gives each note its own clone
 * of the connection; the note is then opened, filled with pages, given a manifest, placed in the
 * order with Reordering, and closed. finalize removes unedited notes, stops undo, waits for
 * background work and clears the singleton.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenObject;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// The constructor is private, so instances come only from GetInstance. Because finalize sets
    /// self back to null, the next GetInstance call builds a new manager, which replaces the static
    /// connection and contents.
    /// </summary>
    internal class NoteManager
    {
        #region 変数

        /// <summary>
        /// Holds the single instance handed out by GetInstance; finalize resets it to null.
        /// </summary>
        static NoteManager self;

        /// <summary>ＵＮＤＯ・ＲＥＤＯ管理</summary>
        static UndoManager undo;

        /// <summary>
        /// Static and shared by every instance and by the static path helpers. GetNewNote and
        /// AddNote clone it so that each note can carry its own NoteFolderPath without changing
        /// these shared folder paths.
        /// </summary>
        static DataConnection connection;
        /// <summary>
        /// Content store bound to connection in the constructor. Initialize, the Search methods,
        /// DeleteNote, Reorder and the backup and restore code all go through it.
        /// </summary>
        static NoteContents contents;

        /// <summary>
        /// The registry of loaded notes, compared by an ID instance. It is added to only in
        /// GetNewNote, removed from in DeleteNote, and cleared in DeleteNoteAll and RestoreNote.
        /// </summary>
        Dictionary<NoteId, Note> notes;
        /// <summary>
        /// Guards reads and writes of notes in the lookup, count, sort and registration methods.
        /// </summary>
        private object locker = new object();
        /// <summary>Undo保存後事に作り直したPageIdを元のPageIdに変換する為の連想配列(Key=新PageId,Value=元PageId)</summary>
        private Dictionary<string, string> newCopiedPageIds = new Dictionary<string, string>();
        /// <summary>
        /// Guards only bitmapImageForTransparecyBackGround, so that the getter and setter do not
        /// interleave a Clone with a replacement.
        /// </summary>
        private object lockerErase = new object();
        /// <summary>
        /// Passed to every Note that is constructed here, and used by ErrorDispatcher to raise
        /// exceptions on its thread.
        /// </summary>
        internal Dispatcher Dispatcher;
        /// <summary>
        /// Passed to each Note constructor. When Initialize is called without the argument, it
        /// holds a 0 by 0 size.
        /// </summary>
        System.Drawing.Size SaveThumbnailSize;


        /// <summary>
        /// Set by Initialize. When false, CleanBackup returns at once, so neither startup nor
        /// finalize removes unedited notes.
        /// </summary>
        private bool IsUseBackup; //Backup機能が使用されるかどうか決定

        #region グラフ用紙

        /// <summary>
        /// The instance property exposes a static field, so every manager instance reports the same
        /// value that the last SetBackgroundGrid call stored.
        /// </summary>
        public int GridInterval
        {
            get { return gridInterval; }
        }
        /// <summary>
        /// Holds 0 until SetBackgroundGrid stores an interval.
        /// </summary>
        static int gridInterval;

        /// <summary>
        /// Returns the stored list itself, not a copy. Changes a caller makes to it therefore also
        /// change what SetBackgroundGrid compares against.
        /// </summary>
        public List<double> GridDash
        {
            get { return gridDash; }
        }
        /// <summary>
        /// Holds null until the first SetBackgroundGrid call, which makes that first call always
        /// count as a change.
        /// </summary>
        static List<double> gridDash;

        #endregion

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// 例外発生
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NoteManager_RevertException(object sender, RevertEventArgs e)
        {
        }

        #endregion

        /// <summary>コンストラクタ(use with GetInstance)</summary>
        private NoteManager()
        {
            // The registry is created empty here. Notes are added only when Initialize scans the
            // backup folder or when a note is created or imported.
            notes = new Dictionary<NoteId, Note>(new ID());

            // A fresh connection has no folder paths yet. Initialize or SetConnection must assign
            // them before any path is built from it.
            connection = new DataConnection();
            // Binds the content store to the same connection object, so later path assignments on
            // connection are visible to contents.
            contents = new NoteContents(connection);
        }

        /// <summary>インスタンス生成</summary>
        /// <returns></returns>
        public static NoteManager GetInstance()
        {
            // Lazy creation: the first call, or the first call after finalize, constructs a new
            // manager.
            if (self == null)
            {
                self = new NoteManager();
            }
            return self;
        }

        /// <summary>ノートマネージャーの初期化</summary>
        /// <param name="isUseBackup">ノートのバックアップを行うかどうか</param>
        /// <param name="limitUndo"></param>
        /// <param name="isUndoByStroke"></param>
        /// <param name="appDBDirectoryPath"></param>
        /// <param name="workingDirectoryPath"></param>
        /// <param name="noteDBDirectoryPath"></param>
        /// <returns></returns>
        public global::ElnoVo.ElnoVo.Data.InitializeResult Initialize(
            bool isUseBackup, int limitUndo, bool isUndoByStroke,
            string appDBDirectoryPath, string workingDirectoryPath, string noteDBDirectoryPath, Dispatcher dispatcher, System.Drawing.Size saveThumbnailSize = default(System.Drawing.Size))
        {
            // Stays null unless ReCreateAppDatabase runs. At the end, a null result becomes
            // InitializeResult(false).
            var result = (global::ElnoVo.ElnoVo.Data.InitializeResult)null;

            // Stored before CleanBackup runs later in this method, because CleanBackup reads it.
            IsUseBackup = isUseBackup;

            // Maps the arguments onto the connection: the app DB directory becomes AppFolderPath,
            // the note DB directory becomes BackupFolderPath, and the working directory becomes
            // TempFolderPath. ReCreateAppDatabase below depends on them.
            connection.AppFolderPath = appDBDirectoryPath;
            connection.BackupFolderPath = noteDBDirectoryPath;
            connection.TempFolderPath = workingDirectoryPath;

            //UNDO管理
            undo = UndoManager.InitialPage(limitUndo, isUndoByStroke);

            // Must be set before any note is created below, because GetNewNote passes Dispatcher
            // into each Note.
            Dispatcher = dispatcher;
            // Copies the width and height into a new Size. The default argument gives 0 by 0.
            SaveThumbnailSize = new System.Drawing.Size(saveThumbnailSize.Width, saveThumbnailSize.Height);

            // The handler has an empty body, so revert exceptions reach this class without any
            // action being taken.
            SHPenException.RevertException += NoteManager_RevertException;

            // A missing application database triggers a full rebuild from the note folders that
            // contain index.xml. That rebuild's result becomes the return value unless loading
            // fails later.
            if (!contents.ExistsAppDatabase())
            {
                result = ReCreateAppDatabase();
            }

            // Runs after a possible rebuild, so it always works on an existing application
            // database.
            contents.Initialize();

            //もし、バックアップ用データベースフォルダを探せなかったら
            var noteDBFolder = connection.BackupFolderPath;
            // Creates the backup folder on first run, so that the page scan and later note folder
            // creation have a parent directory.
            if (!Directory.Exists(noteDBFolder))
            {
                Directory.CreateDirectory(noteDBFolder);
            }

            // Any exception from the scan or from CleanBackup is handled by the catch below, which
            // logs it and rebuilds the database.
            try
            {
                //どのメモが正しく読み込めまれていないかを調べ、消去している
                foreach (var page in contents.GetNotePages(connection.BackupFolderPath))
                {
                    // The && short-circuits. GetNewNote runs only for a note id not yet
                    // registered, and it registers that id with isLoadBackup true. If the new note
                    // folder has no index.xml, the entry is removed again. Example: pages listing
                    // note A twice register A once, and the second row is skipped by Contains.
                    if (!Contains(page.noteId) && !File.Exists(Path.Combine(GetNewNote(page.noteId, page.pageData, page.noteData, true).NoteFolderPath, "index.xml")))
                    {
                        // Removes the id from the registry and from contents.
                        DeleteNote(page.noteId);
                    }
                }

                // Removes the just-loaded notes whose IsEdited is false, but only when backup is
                // enabled.
                CleanBackup();
            }
            catch (Exception e)
            {
                // Logs the failure before the rebuild, because the rebuild replaces whatever
                // result was set earlier.
                Logger.Exception(e);
                // Deletes and recreates the application database, then re-registers every note
                // folder that has index.xml.
                result = ReCreateAppDatabase();
            }

            // A null result means no rebuild happened, and that is reported as
            // InitializeResult(false).
            if (result == null)
            {
                return new global::ElnoVo.ElnoVo.Data.InitializeResult(false);
            }
            return result;
        }

        /// <summary>終了処理</summary>
        public void finalize()
        {
            // Any exception in the shutdown steps goes to SHPenException.Get and is not rethrown,
            // so finalize returns normally.
            try
            {
                // Runs while the undo manager and the registry are still intact, removing unedited
                // notes when backup is enabled.
                CleanBackup();

                // Finishes undo once, then nulls it, so a second finalize skips this step.
                if (undo != null)
                {
                    undo.Finish();
                    undo = null;
                }

                // The log shutdown and the deletion of the temporary folder run on a pool thread
                // while this thread waits for the request threads below.
                var taskCleaning = System.Threading.Tasks.Task.Factory.StartNew(
                    () =>
                    {
                        try
                        {
                            // Failures in the cleanup task are swallowed by the empty catch, so
                            // taskCleaning.Wait never rethrows them.
                            Logger.Fin();
                            //BackUp保存用一時フォルダ削除
                            DataUtility.DeleteDirectory(connection.TempFolderPath);
                        }
                        catch
                        {
                        }
                    });

                // Blocks until both request threads have run a queued message, while still pumping
                // the dispatcher.
                WaitRequestTask();

                // Waits for the content store's background processing before the temporary-folder
                // task is joined.
                contents.WaitProcess();
                taskCleaning.Wait();

                // Cleared last, so GetInstance still returns this instance during the shutdown
                // steps above.
                self = null;
            }
            catch (Exception e)
            {
                SHPenException.Get(e);
            }
        }

        /// <summary>
        /// 非同期処理（バッググラウンド実行中のもの）が終了するまで待機する
        /// </summary>
        void WaitRequestTask()
        {
            // Both flags start true. Each flag is set to false by a lambda that the matching
            // request thread runs when it reaches the message, so the loop ends only after both
            // queues have drained up to that point.
            var IsTaskEnd = true;
            var IsWaitEnd = true;

            // Queues a marker onto the GetTask request thread. IsTaskEnd turns false only when the
            // marker executes.
            DataRequestThread.GetTask().SendMessage(() => { IsTaskEnd = false; });
            DataRequestThread.WaitTask().SendMessage(() => { IsWaitEnd = false; });

            // The non-short-circuit | evaluates both flags. The loop continues while either marker
            // has not yet run.
            while (IsTaskEnd | IsWaitEnd)
            {
                //UIスレッドを止まらないように待機
                DispatcherFrame frame = new DispatcherFrame();
                // Schedules ExitFrames at Background priority. PushFrame then processes the
                // pending work above that priority before the frame exits, which keeps the UI
                // responsive during each turn of the loop.
                Dispatcher.CurrentDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                        new DispatcherOperationCallback(ExitFrames), frame);
                Dispatcher.PushFrame(frame);
            }
        }


        /// <summary>
        /// Callback for WaitRequestTask: it ends the pushed DispatcherFrame, so PushFrame returns.
        /// </summary>
        public object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// バックアップファイルをクリーンアップする
        /// </summary>
        void CleanBackup()
        {
            // When backup is off, nothing is deleted.
            if (IsUseBackup)
            {
                //編集中却下のファイルを掃除する
                foreach (var noteId in notes.Keys.ToList())
                {
                    // Takes locker for each entry. DeleteNote locks the same object again, which a
                    // Monitor allows on the same thread.
                    lock (locker)
                    {
                        // Only notes whose IsEdited is false are removed. Edited notes stay
                        // registered.
                        if (!notes[noteId].IsEdited)
                        {
                            DeleteNote(noteId);
                        }
                    }

                    // Stops early once the registry is empty, so remaining keys in the snapshot
                    // are not looked up in an empty dictionary.
                    if (notes == null || notes.Count == 0)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>DBバックアップフォルダを変更する</summary>
        /// <param name="backup"></param>
        /// <param name="temp"></param>
        public void SetConnection(string backup, string temp)
        {
            // Only the backup and temporary paths change here. AppFolderPath keeps the value set
            // by Initialize.
            connection.BackupFolderPath = backup;
            connection.TempFolderPath = temp;
        }

        /// <summary>ＤＢ再作成</summary>
        /// <returns>初期化結果</returns>
        global::ElnoVo.ElnoVo.Data.InitializeResult ReCreateAppDatabase()
        {
            //以下は可能な限りサムネイルファイル等を読み込みＤＢを作成
            var result = (global::ElnoVo.ElnoVo.Data.InitializeResult)null;

            //ＤＢ再作成
            contents.DeleteAppDatabase();
            // The database is deleted and then recreated empty before the scan, so every
            // registered note comes from the folders found below.
            contents.CreateAppDatabase();

            //index.xmlを持っているフォルダ（つまりnote.dbが無くなったときノートフォルダ）を読む
            var directorys = Directory.EnumerateFiles(connection.BackupFolderPath, "index.xml",
                SearchOption.AllDirectories);
            var tmpConnection = (DataConnection)connection.Clone();

            // Indices assigned to recovered notes start at 1 and follow the enumeration order.
            var cnt = 1;
            // Count() enumerates the search once, and the foreach below enumerates it again.
            if (directorys.Count() > 0)
            {
                foreach (var directory in directorys)
                {
                    // The note id is the name of the folder that directly contains index.xml.
                    // Example: BackupFolderPath\abc\index.xml gives "abc".
                    var tmpId = Path.GetFileName(Path.GetDirectoryName(directory));
                    // A folder that fails to load is skipped. If GetNewNote throws, cnt is not
                    // advanced. If SetNoteIndex throws, cnt has already been incremented.
                    try
                    {
                        GetNewNote(new NoteId(tmpId)).SetNoteIndex(cnt++);
                    }
                    catch { }
                }
                // Reports false when at least one index.xml was found.
                result = new global::ElnoVo.ElnoVo.Data.InitializeResult(false);
            }
            else
            {
                // Reports true when no index.xml exists under the backup folder.
                result = new global::ElnoVo.ElnoVo.Data.InitializeResult(true);
            }
            return result;
        }

        /// <summary>外部使用可能なユニークIDを指定したソートで一覧化</summary>
        /// <param name="sortType"></param>
        /// <returns></returns>
        public Collection<NoteId> GetNoteIds(NoteSortTypes sortType = NoteSortTypes.None)
        {
            // Held for the whole sort, so the registry cannot change while GetData is read from
            // each note.
            lock (locker)
            {
                switch (sortType)
                {
                    case NoteSortTypes.NameAscending:
                        // Each case builds a new Collection from a sorted snapshot of the keys, so
                        // callers may change the result without affecting the registry.
                        return new Collection<NoteId>(notes.OrderBy(x => x.Value.GetData().NoteName).Select(x => x.Key).ToList());
                    case NoteSortTypes.NameDescending:
                        return new Collection<NoteId>(notes.OrderByDescending(x => x.Value.GetData().NoteName).Select(x => x.Key).ToList());
                    case NoteSortTypes.ViewDateAscending:
                        return new Collection<NoteId>(notes.OrderBy(x => x.Value.GetData().ViewDate).Select(x => x.Key).ToList());
                    case NoteSortTypes.ViewDateDescending:
                        return new Collection<NoteId>(notes.OrderByDescending(x => x.Value.GetData().ViewDate).Select(x => x.Key).ToList());
                    case NoteSortTypes.UpdateDateAscending:
                        return new Collection<NoteId>(notes.OrderBy(x => x.Value.GetData().UpdateDate).Select(x => x.Key).ToList());
                    case NoteSortTypes.UpdateDateDescending:
                        return new Collection<NoteId>(notes.OrderByDescending(x => x.Value.GetData().UpdateDate).Select(x => x.Key).ToList());
                    case NoteSortTypes.None:
                    default:
                        // None, and any unlisted value, sorts by the stored NoteIndex. That is the
                        // order Reordering edits.
                        return new Collection<NoteId>(notes.OrderBy(x => x.Value.GetData().NoteIndex).Select(x => x.Key).ToList());
                }
            }
        }

        /// <summary>順序を変更する</summary>
        /// <param name="id"></param>
        /// <param name="position">１開始</param>
        /// <returns>新たな順序</returns>
        public Collection<NoteId> Reordering(NoteId id, int position)
        {
            // Starts from the current NoteIndex order.
            var ids = GetNoteIds(NoteSortTypes.None);
            Collection<NoteId> newIds = null;

            // position is 1-based. Zero or a negative value returns the current order unchanged
            // and writes nothing.
            if (position > 0)
            {
                // Removes every entry whose Value string equals that of id, then inserts id at
                // position-1. Example: [A,B,C] with Reordering(C,1) becomes [A,B] and then
                // [C,A,B].
                newIds = new Collection<NoteId>(ids.Where(x => !x.Value.ToString().Equals(id.Value.ToString())).ToList());
                // A position greater than the list length plus 1 makes Collection.Insert throw
                // ArgumentOutOfRangeException.
                newIds.Insert(position - 1, id);
                //順序を書き換える
                contents.Reorder(newIds);
            }
            else
            {
                newIds = ids;
            }

            return newIds;
        }

        /// <summary>ソート順序を更新</summary>
        /// <param name="ids"></param>
        public void UpdateReordering(Collection<NoteId> ids)
        {
            // A null or empty collection writes nothing.
            if (ids != null && ids.Count != 0)
                contents.Reorder(ids);
        }

        /// <summary>ページサムネイル</summary>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public System.Windows.Media.Imaging.BitmapSource GetThumbnail(NoteId noteId)
        {
            //Note Get.
            Note note = null;
            // Only the lookup is locked. Fetching the page and the thumbnail happens outside the
            // lock.
            lock (locker)
            {
                if (notes.ContainsKey(noteId))
                {
                    note = notes[noteId];
                }
            }

            // Stays null when the note is not registered.
            System.Windows.Media.Imaging.BitmapSource bitmap = null;

            if (note != null)
            {
                //先頭ページを取得(無ければノートのプレビュー)
                var id = note.GetSortedPages(SortTypes.Ascending).FirstOrDefault();
                // A note with no pages falls back to its note preview image.
                if (id == null)
                {
                    bitmap = note.GetNotePreview();
                }
                else
                {
                    bitmap = note.GetPageThumbnail(id);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// ページのサムネイルを上書きコピー
        /// </summary>
        /// <param name="srcId"></param>
        /// <param name="dstId"></param>
        /// <param name="src"></param>
        public void CopyThumbnail(PageId srcId, PageId dstId, Note src = null)
        {
            // src is used as the source note only when srcId.ParentId is not registered. AddNote
            // relies on this for its temporary, unregistered note.
            Note note = src, copyNote = null;

            lock (locker)
            {
                if (notes.ContainsKey(srcId.ParentId))
                {
                    note = notes[srcId.ParentId];
                }
                if (notes.ContainsKey(dstId.ParentId))
                {
                    copyNote = notes[dstId.ParentId];
                }
            }

            // Nothing is copied unless both notes are found, and the destination must be
            // registered.
            if (note != null && copyNote != null)
            {
                var srcPath = note.GetThumbnailPath(srcId);
                var dstPath = copyNote.GetThumbnailPath(dstId);

                // A missing source thumbnail is silently skipped.
                if (File.Exists(srcPath))
                {
                    // Overwrites any existing destination thumbnail.
                    File.Copy(srcPath, dstPath, true);
                }
            }
        }

        public bool Contains(NoteId id)
        {
            // A plain key lookup using the registry's comparer.
            return notes.ContainsKey(id);
        }

        /// <summary>ユニークIDからノートを取得</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Note GetNote(NoteId id)
        {
            Note result;
            lock (locker)
            {
                // An unregistered id throws a Parameter SHPenException rather than returning null.
                if (notes.ContainsKey(id))
                {
                    result = notes[id];
                }
                else
                {
                    throw new SHPenException(SHPenException.Errors.Parameter);
                }
            }
            return result;
        }

        public int GetNoteCount()
        {
            var count = 0;
            lock (locker)
            {
                // Reads the count under locker, so it matches the state of the registry at that
                // moment.
                count = notes.Count();
            }

            return count;
        }

        /// <summary>ノートを新規作成</summary>
        /// <param name="noteData">作成位置</param>
        /// <param name="pageData">背景画紙データ</param>
        /// <param name="number">作成ページ数</param>
        /// <returns>ユニークＩＤ</returns>
        public NoteId CreateNote(NoteData noteData, PageData pageData, int number)
        {
            // NoteIndex must lie between 1 and the current count plus 1. Example: with 3 notes, 1
            // to 4 are accepted.
            if (noteData.NoteIndex > GetNoteCount() + 1)//数値がおかしかったら例外発生
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }
            else if (noteData.NoteIndex < 1)//数値がおかしかったら例外発生
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }

            // A new id, so GetNewNote always constructs and registers a new Note here.
            var id = new NoteId();
            var note = GetNewNote(id, pageData, noteData);

            note.OpenNote();
            // Clamps the requested page count to MaxPageCount. Zero or a negative number creates
            // no pages.
            if (number > SHPenController.GetInstance().GetBasicInfoData().MaxPageCount)
            {
                number = SHPenController.GetInstance().GetBasicInfoData().MaxPageCount;
            }

            for (var i = 0; i < number; i++)
            {
                note.CreatePage(pageData);
            }

            var pageIds = note.GetSortedPages(SortTypes.Ascending);
            // The manifest lists the pages in ascending order, so the folder gets an index.xml.
            note.CreateManifest(pageIds, false);
            // Cleared after the manifest is written, so the new note starts unedited and
            // CleanBackup can remove it if it is never edited.
            note.ClearEdited();

            var retureId = note.GetNoteId();

            // Moves the new note, already registered, to the 1-based NoteIndex position.
            Reordering(id, noteData.NoteIndex);

            note.CloseNote();


            return retureId;
        }

        /// <summary>
        /// ノートを新規作成
        /// フォルダインポートやPDFインポートに使用する
        /// </summary>
        /// <param name="pdfPath"></param>
        /// <param name="folderPath"></param>
        /// <param name="insertNotePosition"></param>
        /// <returns></returns>
        public Note MuPdfImportNote(string pdfPath, string folderPath, int openPageNo, int insertNotePosition, double minPageSize, double maxPageSize)
        {
            var id = new NoteId();
            Note note = null;
            try
            {
                // Requires a .pdf extension (compared in upper case), an existing PDF file, and an
                // existing folder of rendered images. Otherwise a Parameter exception is raised
                // and handled by the catch below.
                if (Path.GetExtension(pdfPath).ToUpper().Equals(".PDF") && File.Exists(pdfPath) && Directory.Exists(folderPath))
                {
                    // The note name is the PDF name without extension, with index 0, and the
                    // creation, view and update dates all set to the current UTC ticks.
                    var noteData = new NoteData(
                        Path.GetFileNameWithoutExtension(pdfPath),
                        0,
                        DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks,
                        FileTypes.Pdf, System.IO.Path.GetFileName(pdfPath));

                    //ノートを作成
                    int page = 1;

                    // The note folder is created under the backup folder before the note itself
                    // exists, so the copied PDF has a home.
                    var directoryNote = NoteManager.CreateNoteFolderPath(id);
                    Directory.CreateDirectory(directoryNote);

                    var filePath = Path.Combine(directoryNote, Path.GetFileName(pdfPath));
                    File.Copy(pdfPath, filePath, true);
                    DirectoryInfo directory = new DirectoryInfo(folderPath);
                    // Only .png files become pages. getSortFileInfos orders them by the number
                    // after the last underscore.
                    FileInfo[] directoryImagePath = directory.GetFiles("*.png");
                    directoryImagePath = getSortFileInfos(directoryImagePath);
                    // The note is created lazily, with the first page's data. If no page succeeds,
                    // note stays null and the method returns null.
                    foreach (var imagePath in directoryImagePath.Select(x => x.FullName))
                    {
                        var size = ImageUtility.GetImageSize(imagePath);
                        BackgroundSettingWhite back = null;
                        try
                        {
                            back = new BackgroundSettingWhite(System.Windows.Media.Colors.Transparent, FitTypes.Center, new BitmapReference(imagePath));
                            // page++ numbers the pages 1, 2, 3 in file order.
                            var pageData = new PageData(page++, new Size(size.Width, size.Height), back, DateTime.UtcNow.Ticks);

                            if (note == null)
                            {
                                note = GetNewNote(id, pageData, noteData);
                                note.OpenNote();
                            }
                            note.CreatePage(pageData);
                        }
                        catch { }
                    }

                    if (note != null)
                    {
                        var pageIds = note.GetSortedPages(SortTypes.Ascending);
                        note.CreateManifest(pageIds, false);
                        // Places the new note at the requested position. A position of 0 or less
                        // leaves it wherever it already sorts.
                        Reordering(note.GetNoteId(), insertNotePosition);

                        note.CloseNote();
                    }
                }
                else
                {
                    throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
                }
            }
            catch (Exception e)
            {
                // On any failure the image folder that was passed in is deleted, and the error is
                // rethrown through SHPenException.Get.
                DataUtility.DeleteDirectory(folderPath);
                throw SHPenException.Get(e);
            }

            return note;
        }

        public Note ImportNote(FileTypes fileType, string filePath, int position, Size minPageSize, Size maxPageSize, FitTypes photoFitType)
        {
            // The new id is kept except in the Swsx and Swso path, which may adopt the id stored
            // in the archive.
            var id = new NoteId();
            Note note = null;
            // Becomes true only in the Swsx and Swso path, so only those imports register search
            // text after the manifest is written.
            var editedFlag = false;
            var tempFolderPath = string.Empty;
            try
            {
                switch (fileType)
                {
                    // Sws files are converted in memory. A null conversion result is reported as a
                    // FileFormat error.
                    case FileTypes.Sws:
                        var fileAccess01 = new SwsFileAccess();
                        var noteObj = SwsFileAccess.ImportConvert(fileAccess01.Import(filePath), filePath);
                        if (noteObj == null)
                        {
                            throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                        }
                        var no = 1;

                        // The note is created from the first imported page's PageData and the
                        // file's NoteData.
                        note = GetNewNote(id, noteObj.PageDatas[0].PageData, noteObj.NoteData);
                        note.OpenNote();

                        // The pastes are bracketed in one undo operation on the new note.
                        UndoManager.Page().StartOperation(note.GetNoteId(), true);

                        foreach (var obj in noteObj.PageDatas)
                        {
                            // Pages are pasted at positions 1, 2, 3 in the order they appear in
                            // the file.
                            note.PastePage(obj, no, true);
                            no++;
                        }

                        UndoManager.Page().EndOperation();

                        fileAccess01.Clear();
                        break;
                    case FileTypes.Swsx:
                    case FileTypes.Swso:
                        // The archive is expanded into a folder under TempFolderPath named after
                        // the current tick.
                        tempFolderPath = createTempFolder();
                        if (CabFileAccess.ExpandFiles(tempFolderPath, filePath))
                        {
                            // If the archive's note id is already registered, the expanded files
                            // are rewritten to the new id. Otherwise the archive's own id is used.
                            var readNoteId = NoteProperties.ReadNoteId(tempFolderPath);
                            if (GetInstance().Contains(readNoteId))
                            {
                                NoteProperties.UpdateNoteId(tempFolderPath, id);
                            }
                            else
                            {
                                id = readNoteId;
                            }

                            // The resulting folder must be a direct child of the backup folder. An
                            // id containing a path separator or ".." would resolve elsewhere, and
                            // it is rejected as a FileFormat error.
                            if (!isNoteFolderInLibrary(id))
                            {
                                throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                            }

                            var libraryFolderPath = CreateNoteFolderPath(id);
                            // Any existing unregistered folder with that id is deleted so that
                            // Directory.Move can succeed.
                            if (Directory.Exists(libraryFolderPath))
                            {
                                Directory.Delete(libraryFolderPath, true);
                            }
                            Directory.Move(tempFolderPath, libraryFolderPath);//Copy Libraryflder

                            // No PageData or NoteData is given, so the note is built from the
                            // moved folder's contents.
                            note = GetNewNote(id);
                            note.OpenNote();
                            editedFlag = true;
                        }
                        else
                        {
                            throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                        }
                        break;
                    case FileTypes.Pdf:
                        // The PDF copy goes into the new note's folder under the backup folder.
                        var folderPath = CreateNoteFolderPath(id);
                        Directory.CreateDirectory(folderPath);

                        var copyFilePath = System.IO.Path.Combine(folderPath, System.IO.Path.GetFileName(filePath)); //作成するノートフォルダのパスを取得する
                        // The original file name is kept for the note title, even when the copy is
                        // renamed below.
                        var saveFileName = System.IO.Path.GetFileName(copyFilePath);
                        // When IsLetter returns false for the copy path, the copy gets a random
                        // name that keeps the original extension.
                        if (!SHPenUtility.PageCanvasUtility.IsLetter(copyFilePath))
                        {
                            copyFilePath = System.IO.Path.Combine(folderPath, System.IO.Path.GetRandomFileName() + System.IO.Path.GetExtension(filePath));
                        }

                        File.Copy(filePath, copyFilePath, true);

                        var noteData = new NoteData(saveFileName, 0,
                    DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks,
                    FileTypes.Pdf, Path.GetFileName(copyFilePath));

                        var pdfFileAccess = new PdfFileAccess();
                        // A false result from Import is reported as a FileFormat error.
                        if (pdfFileAccess.Import(copyFilePath))
                        {
                            var directoryImagePaths = pdfFileAccess.GetImportFileList();
                            var page = 1;
                            var bgImageOffCount = 0;
                            // Each rendered image becomes one page, and the note is created with
                            // the first page's data.
                            foreach (var imagePath in directoryImagePaths)
                            {
                                BitmapData image;
                                var imageProperties = ImageUtility.GetImageProperties(imagePath);
                                var dpix = imageProperties.DpiX;
                                var dpiy = imageProperties.DpiY;
                                var width = imageProperties.Size.Width;
                                var height = imageProperties.Size.Height;
                                BackgroundSettingWhite back = null;

                                // The rendered image is used as-is only when its DPI equals
                                // DotsPerInch and its size lies strictly between the minimum and
                                // maximum. Example: a width exactly equal to maxPageSize.Width
                                // fails the check and is re-imported.
                                if (dpix == DotsPerInch.X && dpiy == DotsPerInch.Y
                                    && width < maxPageSize.Width && height < maxPageSize.Height
                                    && width > minPageSize.Width && height > minPageSize.Height)
                                {
                                    back = new BackgroundSettingWhite(System.Windows.Media.Colors.Transparent, FitTypes.Center,
                                         new BitmapReference(imagePath));
                                    image = back.BgImage;
                                }
                                else
                                {
                                    // Counts pages whose background no longer matches the PDF's
                                    // own rendering.
                                    bgImageOffCount++;
                                    // The image is re-imported at 96 dpi within the given size
                                    // bounds.
                                    image = ImageFileAccess.Import96dpi(imagePath, minPageSize, maxPageSize);
                                    back = new BackgroundSettingWhite(System.Windows.Media.Colors.Transparent, FitTypes.Center, image);
                                }

                                // The page size is the pixel size of whichever image was chosen
                                // above.
                                var pageData = new PageData(page++, image.PixelSize, back,
                                    DateTime.UtcNow.Ticks);
                                // The local references are dropped before GC.Collect, so the
                                // bitmap data can be collected after each page.
                                image = null;
                                back = null;

                                if (note == null)
                                {
                                    note = GetNewNote(id, pageData, noteData);
                                    note.OpenNote();
                                }

                                note.CreatePage(pageData);
                                //変な癖付けるから終了後Flashするようにした。
                                GC.Collect();
                                // Rendering is flushed after each page during long PDF imports.
                                ThreadUtility.FlushWindowsRendering();

                                pageData = null;
                            }

                            // If any page was re-imported, the note drops its original file name
                            // and the copied PDF is deleted. A failure here goes to
                            // SHPenException.Get and is not rethrown.
                            if (bgImageOffCount > 0)
                            {
                                try
                                {
                                    note.SetOriginalFileName(string.Empty);
                                    if (File.Exists(copyFilePath))
                                    {
                                        File.Delete(copyFilePath);
                                    }
                                }
                                catch (Exception e)
                                {
                                    SHPenException.Get(e);
                                }
                            }
                            // Removes the rendered page images once all pages have been created.
                            pdfFileAccess.DeleteFiles();
                        }
                        else
                        {
                            throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                        }
                        break;
                    case FileTypes.Bmp:
                    case FileTypes.Png:
                    case FileTypes.Jpeg:
                    case FileTypes.Tiff:
                        // The photo note is named after the file name and stores the full source
                        // path as its original file.
                        var noteDataPhoto = new NoteData(
                            System.IO.Path.GetFileName(filePath),
                            0,
                            DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks, DateTime.UtcNow.Ticks,
                            fileType, filePath);

                        var writableBitmap = ImageFileAccess.Import96dpiImage(filePath);

                        // The page size is computed from the 96 dpi bitmap before any FitSheet
                        // resize.
                        var pageSize = SHPenUtility.PageCanvasUtility.GetBGImagePageSize(writableBitmap, minPageSize, maxPageSize);

                        // FitSheet resizes the bitmap itself to fit within the minimum and maximum
                        // bounds. Other fit types keep it unchanged.
                        if (photoFitType == FitTypes.FitSheet)
                        {
                            writableBitmap = SHPenUtility.PageCanvasUtility.ResizeBGImage(writableBitmap, minPageSize, maxPageSize);
                        }

                        var backgroundSettingWhite = new BackgroundSettingWhite(System.Windows.Media.Colors.White, photoFitType, writableBitmap);

                        // A photo import always produces one page, numbered 1.
                        var pageDataPhoto = new PageData(1, pageSize, backgroundSettingWhite, DateTime.UtcNow.Ticks);

                        note = GetNewNote(id, pageDataPhoto, noteDataPhoto);
                        note.OpenNote();
                        note.CreatePage(pageDataPhoto);
                        break;

                    // Unknown leaves note null, so nothing is registered and null is returned.
                    case FileTypes.Unknown:
                        break;
                }

                // The finishing steps run only when a note was produced: write the manifest,
                // register search text for archives, reorder, clear the edit flag, then close.
                if (note != null)
                {
                    var pageIds = note.GetSortedPages(SortTypes.Ascending);
                    note.CreateManifest(pageIds, false);
                    if (editedFlag)
                    {
                        note.RegistSearchText();
                    }
                    // position is 1-based. Zero or a negative value keeps the existing order.
                    Reordering(note.GetNoteId(), position);

                    note.ClearEdited();

                    note.CloseNote();
                }
            }
            catch (Exception e)
            {
                // Removes the temporary expansion folder, then rethrows the error through
                // SHPenException.Get.
                DataUtility.DeleteDirectory(tempFolderPath);
                throw SHPenException.Get(e);
            }

            return note;
        }

        /// <summary>ユーザのノートを追加する</summary>
        /// <returns></returns>
        public Collection<PageId> AddNote(NoteId dstId, FileTypes fileType, string filePath, Size minPageSize, Size maxPageSize, FitTypes photoFitType, out bool isMaxStickyNote)
        {
            var pageIds = new Collection<PageId>();

            var hackFoldor = "";

            // An unregistered dstId throws here, before the try block.
            var note = GetNote(dstId);
            // Set when the page limit stops the copy. After the note is closed this turns into a
            // PageCountOver exception, and the collected page ids are not returned.
            var isMaxExeptionFlag = false;
            var isMaxAddStickyNote = false;
            int limitPageMaxCount = ElnoVo.SHPenController.GetInstance().GetBasicInfoData().MaxPageCount;
            int limitStickyNoteMaxCount = ElnoVo.SHPenController.GetInstance().GetBasicInfoData().MaxStickyNoteCount;

            try
            {
                // Opened before the switch and closed after it, so every format appends to an open
                // note.
                note.OpenNote();

                switch (fileType)
                {
                    case FileTypes.Sws:
                        var fileAccess = new SwsFileAccess();
                        var noteObj = SwsFileAccess.ImportConvert(fileAccess.Import(filePath), filePath);
                        foreach (var obj in noteObj.PageDatas)
                        {
                            // Checked before each paste. Example: with a limit of 100, a note with
                            // 99 pages and a 3-page file gets one page added, then the flag is
                            // set.
                            if (note.GetPageCount() >= limitPageMaxCount)
                            {
                                isMaxExeptionFlag = true;
                                break;
                            }

                            // Each page is appended at the end, at position count plus 1.
                            var id = note.PastePage(obj, note.GetPageCount() + 1, true);
                            pageIds.Add(id);
                        }
                        break;
                    case FileTypes.Swsx:
                    case FileTypes.Swso:
                        hackFoldor = createTempFolder();
                        if (CabFileAccess.ExpandFiles(hackFoldor, filePath))
                        {
                            // An archive id that is already registered is replaced by a new id in
                            // the expanded files.
                            var id = NoteProperties.ReadNoteId(hackFoldor);
                            if (GetInstance().Contains(id))
                            {
                                id = new NoteId();
                                NoteProperties.UpdateNoteId(hackFoldor, id);
                            }

                            // A local clone that shadows the static field and points at the
                            // expanded temporary folder. The shared connection is left unchanged.
                            var connection = (DataConnection)NoteManager.connection.Clone();
                            connection.NoteFolderPath = hackFoldor;
                            // Constructed directly, so this source note is never added to the
                            // registry.
                            var addNote = new Note(id, connection, SaveThumbnailSize, Dispatcher, null, null, true);
                            addNote.OpenNote();

                            // The sticky note count the destination note already has, which is
                            // used for the cumulative limit below.
                            var stickyNoteCount = note.GetStickyNotePageCount();
                            var currentCount = 0;

                            foreach (var pId in addNote.GetSortedPages(SortTypes.Ascending))
                            {
                                if (note.GetPageCount() >= limitPageMaxCount)
                                {
                                    isMaxExeptionFlag = true;
                                    break;
                                }

                                // Adds this page's sticky notes to a running total. The page is
                                // skipped, and the loop ends, if the total would exceed the limit.
                                // Example: with 8 existing and a limit of 10, pages with 1 and 2
                                // sticky notes: the first gives 9 and is added; the second gives
                                // 11 and stops the copy.
                                currentCount += addNote.GetStickyNotePages(pId).Count();
                                if ((stickyNoteCount + currentCount) > limitStickyNoteMaxCount)
                                {
                                    isMaxAddStickyNote = true;
                                    break;
                                }
                                // Each source page is opened only long enough to copy it.
                                addNote.GetPage(pId).OpenPage(false);
                                var pobj = addNote.GetPage(pId).Copy(true);
                                addNote.GetPage(pId).ClosePage(false);
                                // The copy is appended at the end of the destination note, and its
                                // new id is collected.
                                var pid = note.PastePage(pobj, note.GetPageCount() + 1, false);
                                pageIds.Add(pid);

                                // The sticky note pages follow their parent. ParentPageID is set
                                // to the parent's new id before pasting.
                                foreach (var snId in addNote.GetStickyNotePages(pId))
                                {
                                    addNote.GetPage(snId).OpenPage(false);
                                    var snobj = addNote.GetPage(snId).Copy(true);
                                    snobj.PageData.ParentPageID = pid.Value.ToString();
                                    addNote.GetPage(snId).ClosePage(false);
                                    var snpid = note.PastePage(snobj, note.GetPageCount() + 1, false);
                                    pageIds.Add(snpid);
                                }

                                if (!isMaxExeptionFlag)
                                {
                                    // The source note is passed explicitly because it is not
                                    // registered, so CopyThumbnail could not find it by id.
                                    CopyThumbnail(pId, pid, addNote);
                                }
                            }

                            // Sets the out value before the temporary note is closed.
                            isMaxStickyNote = isMaxAddStickyNote;
                            addNote.CloseNote();
                        }
                        else
                        {
                            throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                        }
                        break;
                    case FileTypes.Pdf:
                        // The PDF is rendered under a temporary folder named after the destination
                        // note, which is deleted after the pages are added.
                        var addFoderPath = CreateTemporaryNoteFolderPath(dstId);
                        Directory.CreateDirectory(addFoderPath);

                        // The copy gets a random file name that keeps the original extension.
                        var srcFilePath = System.IO.Path.GetRandomFileName() + System.IO.Path.GetExtension(filePath);
                        var copyFilePath = System.IO.Path.Combine(addFoderPath, srcFilePath); //作成するノートフォルダのパスを取得する
                        File.Copy(filePath, copyFilePath, true);
                        var pdfFileAccess = new PdfFileAccess();
                        if (pdfFileAccess.Import(copyFilePath))
                        {
                            var directoryImagePaths = pdfFileAccess.GetImportFileList();
                            // Numbering continues from the current page count, so ++page gives
                            // count plus 1 onward.
                            var page = note.GetPageCount();
                            foreach (var imagePath in directoryImagePaths)
                            {
                                if (note.GetPageCount() >= limitPageMaxCount)
                                {
                                    isMaxExeptionFlag = true;
                                    break;
                                }

                                // Every rendered image is re-imported at 96 dpi within the bounds.
                                // Unlike ImportNote, there is no as-is path here.
                                var image = ImageFileAccess.Import96dpi(imagePath, minPageSize, maxPageSize);
                                var back = new BackgroundSettingWhite(System.Windows.Media.Colors.Transparent, FitTypes.Center, image);
                                var pageData = new PageData(++page, image.PixelSize, back, DateTime.UtcNow.Ticks);
                                image = null;
                                back = null;

                                // CreatePage returns the new page id, which is collected for the
                                // caller.
                                pageIds.Add(note.CreatePage(pageData));

                                //変な癖付けるから終了後Flashするようにした。
                                GC.Collect();
                                ThreadUtility.FlushWindowsRendering();

                                pageData = null;
                            }

                            pdfFileAccess.DeleteFiles();
                        }
                        else
                        {
                            throw new ElnoVo.SHPenException(SHPenException.Errors.FileFormat);
                        }
                        try
                        {
                            // Failing to delete the temporary folder is passed to
                            // SHPenException.Get and does not fail the add.
                            DataUtility.DeleteDirectory(addFoderPath);
                        }
                        catch (Exception e)
                        {
                            SHPenException.Get(e);
                        }
                        break;
                    case FileTypes.Bmp:
                    case FileTypes.Png:
                    case FileTypes.Jpeg:
                    case FileTypes.Tiff:
                        // A single image adds at most one page and is refused once the note is
                        // already at the limit.
                        if (note.GetPageCount() >= limitPageMaxCount)
                        {
                            isMaxExeptionFlag = true;
                        }
                        else
                        {
                            var writableBitmap = ImageFileAccess.Import96dpiImage(filePath);
                            var pageSize = SHPenUtility.PageCanvasUtility.GetBGImagePageSize(writableBitmap, minPageSize, maxPageSize);

                            if (photoFitType == FitTypes.FitSheet)
                            {
                                writableBitmap = SHPenUtility.PageCanvasUtility.ResizeBGImage(writableBitmap, minPageSize, maxPageSize);
                            }

                            var back = new BackgroundSettingWhite(System.Windows.Media.Colors.White, photoFitType, writableBitmap);
                            // The new page is numbered after the current pages.
                            var pageData = new PageData(note.GetPageCount() + 1, pageSize, back, DateTime.UtcNow.Ticks);
                            pageIds.Add(note.CreatePage(pageData));
                        }
                        break;

                    case FileTypes.Unknown:
                        break;
                }

                // Closed before the limit check, so the note is closed even when PageCountOver is
                // thrown next.
                note.CloseNote();
                ThreadUtility.FlushWindowsRendering();

                if (isMaxExeptionFlag)
                {
                    throw new ElnoVo.SHPenException(SHPenException.Errors.PageCountOver);
                }
                // Assigned on the only return path, as the out parameter requires.
                isMaxStickyNote = isMaxAddStickyNote;
                return pageIds;
            }
            catch (Exception e)
            {
                // Every failure, including PageCountOver, leaves through SHPenException.Get.
                throw SHPenException.Get(e);
            }
        }

        /// <summary>ノートを削除</summary>
        /// <param name="id"></param>
        public void DeleteNote(NoteId id)
        {
            // Removing an id that is not registered leaves the registry unchanged. contents.Remove
            // still runs for it.
            lock (locker)
            {
                notes.Remove(id);
            }
            contents.Remove(id);
        }

        /// <summary>
        /// Empties the registry under locker, then removes everything from the content store.
        /// </summary>
        public void DeleteNoteAll()
        {
            lock (locker)
            {
                notes.Clear();
            }
            contents.RemoveAll();
        }

        /// <summary>ノートを保存</summary>
        /// <param name="note"></param>
        /// <param name="saveType"></param>
        /// <param name="savePath"></param>
        public void SaveNote(Note note, FileTypes saveType, string savePath, Collection<PageId> pageIds, System.Windows.Media.Imaging.BitmapSource transparentBoardBackgroundImage = null, bool isEditClear = true)
        {
            object pdfObj;
            // Every path ends at EndSave through goto default, so each PrepareSave is paired with
            // EndSave(isEditClear).
            note.PrepareSave();
            switch (saveType)
            {
                case FileTypes.Swsx:
                case FileTypes.Swso:
                    // The manifest for the chosen pages is written into the note folder before it
                    // is archived.
                    note.CreateManifest(pageIds, true);
                    // Ends the open transaction first. SQLite cannot VACUUM inside a transaction,
                    // and the archive should hold the committed, compacted note.db.
                    using (var command = new SQLiteAccess(note.NoteFolderPath + "\\note.db"))
                    {
                        command.Execute(" End Transaction ");
                        command.Execute(" VACUUM ");
                    }

                    // Packs the whole note folder into savePath.
                    CabFileAccess.CompressFiles(savePath, note.NoteFolderPath, false);
                    goto default;

                case FileTypes.Pdf:
                    // A null conversion result skips the export, but EndSave still runs.
                    pdfObj = PdfFileAccess.ExportConvert(note, pageIds, connection.TempFolderPath, transparentBoardBackgroundImage);
                    if (pdfObj != null)
                    {
                        var pdfFileAccess = new PdfFileAccess();
                        try
                        {
                            pdfFileAccess.Export(savePath, connection.TempFolderPath, pdfObj);
                        }
                        catch (Exception e)
                        {
                            // If the export fails while PDF write-back is on, it is retried once
                            // with write-back off. The first error goes to SHPenException.Get and
                            // is not rethrown. Without write-back, the error is rethrown.
                            if (note.IsPDFWriteBack)
                            {
                                note.IsPDFWriteBack = false;
                                pdfObj = PdfFileAccess.ExportConvert(note, pageIds, connection.TempFolderPath, transparentBoardBackgroundImage);
                                pdfFileAccess.Export(savePath, connection.TempFolderPath, pdfObj);

                                SHPenException.Get(e);
                            }
                            else
                            {
                                throw SHPenException.Get(e);
                            }
                        }
                        finally
                        {
                            // Always restores the write-back flag from the basic info data,
                            // whether the export succeeded, was retried or failed.
                            note.IsPDFWriteBack = ElnoVo.SHPenController.GetInstance().GetBasicInfoData().IsPdfWriteBack;
                        }
                    }
                    goto default;

                case FileTypes.Bmp:
                case FileTypes.Png:
                case FileTypes.Jpeg:
                    // Every exported page is written next to savePath. Tiff has no case here, so
                    // it only reaches EndSave.
                    var folderPath = System.IO.Path.GetDirectoryName(savePath);

                    foreach (var pageId in pageIds)
                    {
                        var page = note.GetPage(pageId);
                        page.OpenPage(true);

                        // The grid is hidden while the bitmap is captured, so exports contain no
                        // grid, and it is shown again after capture.
                        page.BackgroundGridVisibility = System.Windows.Visibility.Hidden;
                        var pageBackGroundSettingWhite = page.GetBackGround() as BackgroundSettingWhite;
                        page.UpdateImagePreview();
                        //描画領域取得
                        var bitmap = page.GetDrawBitmap();

                        //Bmp・Jpg保存時、透明背景色なら白色背景にする
                        if (pageBackGroundSettingWhite != null)
                        {
                            // Only Bmp and Jpeg pages with a centered, transparent white
                            // background get a white fill. Png keeps the transparency.
                            if ((saveType == FileTypes.Bmp || saveType == FileTypes.Jpeg) &&
                                pageBackGroundSettingWhite.BgFitType ==
                                FitTypes.Center &&
                                pageBackGroundSettingWhite.GetColor().Color == System.Windows.Media.Colors.Transparent)
                            {
                                bitmap = ImageUtility.GetWhiteBackgroundBitmapSource(bitmap, DotsPerInch.X, DotsPerInch.Y);
                            }
                        }
                        else if (transparentBoardBackgroundImage != null)
                        {
                            // Pages on a transparent board with no image of their own are
                            // composited onto the supplied board background.
                            var pageBackGroundSettingTransparent = page.GetBackGround() as BackgroundSettingTransparent;
                            if (pageBackGroundSettingTransparent != null &&
                            pageBackGroundSettingTransparent.BgImage == null)
                            {
                                bitmap = ImageUtility.GetSpecifiedBackgroundBitmapSource(bitmap, transparentBoardBackgroundImage, DotsPerInch.X, DotsPerInch.Y);
                            }
                        }
                        page.BackgroundGridVisibility = System.Windows.Visibility.Visible;

                        page.ClosePage(true);

                        var fileName = System.IO.Path.GetFileName(savePath);
                        // Appends the page index, zero-padded to four digits. Example: savePath
                        // memo.png and page index 3 give memo_0003.png.
                        var outputFileName = System.IO.Path.GetFileNameWithoutExtension(fileName) + "_" +
                            page.GetPageIndex().ToString("D4") + System.IO.Path.GetExtension(fileName);

                        ImageFileAccess.Export(bitmap, folderPath, outputFileName, saveType);
                        ThreadUtility.FlushWindowsRendering();
                    }
                    goto default;

                case FileTypes.Unknown:
                default:
                    note.EndSave(isEditClear);
                    break;
            }
        }

        /// <summary>指定したNoteの複写を作成</summary>
        public NoteId DuplicateNote(NoteId noteId, int position)
        {
            // The source must be registered, and position must lie between 1 and the current count
            // plus 1.
            if (!notes.ContainsKey(noteId))
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }
            if (position <= 0)
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }
            if (position > GetNoteCount() + 1)
            {
                throw new ElnoVo.SHPenException(SHPenException.Errors.Parameter);
            }

            //新しいフォルダを作る
            var id = new NoteId();
            // GetNote throws for an unregistered id, but the check above has already ruled that
            // out.
            var src = GetNote(noteId).NoteFolderPath;
            var dst = NoteManager.CreateNoteFolderPath(id);
            // The destination folder sits under the backup folder and is named after the new id.
            System.IO.Directory.CreateDirectory(dst);

            //元と同じフォルダを作りコピー
            Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(src, dst);
            // Rewrites the copied folder's stored id, so the copy loads as a separate note rather
            // than as the source.
            NoteProperties.UpdateNoteId(dst, id);

            //Get New NoteInterface
            var note = GetNewNote(id);
            if (note != null)
            {
                note.OpenNote();
                // The copy's text is registered for search before it is placed at the requested
                // position.
                note.RegistSearchText();
                Reordering(note.GetNoteId(), position);
                note.CloseNote();
            }

            return id;
        }

        #region Static Helper

        /// <summary>NoteIdからノートフォルダパスを作成</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string CreateNoteFolderPath(NoteId id)
        {
            // Static and built on the shared connection. Example: a backup folder D:\lib and an id
            // value x give D:\lib\x.
            return System.IO.Path.Combine(connection.BackupFolderPath, id.Value.ToString());
        }


        /// <summary>NoteIdから一時的に利用ノートフォルダパスを作成</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string CreateTemporaryNoteFolderPath(NoteId id = null)
        {
            // Without an id this returns the temporary folder itself. With an id, it returns a
            // subfolder named after the id's value.
            var path = connection.TempFolderPath;
            if (id != null)
            {
                path = System.IO.Path.Combine(connection.TempFolderPath, id.Value.ToString());
            }
            return path;
        }

        #endregion

        #region Search

        #region NoteObject

        /// <summary>ノートを探す</summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public Collection<ObjectId> SearchNotes(string word)
        {
            Collection<ObjectId> objIds = null;
            // If waiting for background processing does not succeed, no search runs and null is
            // returned.
            if (contents.WaitProcess())
            {
                // A null note id searches all notes.
                objIds = contents.SearchObject(word, null);
            }
            return objIds;
        }

        /// <summary>指定ノートから検索</summary>
        /// <param name="word"></param>
        /// <param name="noteId"></param>
        /// <returns></returns>
        public Collection<ObjectId> SearchNote(string word, NoteId noteId)
        {
            Collection<ObjectId> objIds = null;
            if (contents.WaitProcess())
            {
                // Limits the object search to the given note.
                objIds = contents.SearchObject(word, noteId);
            }
            return objIds;
        }

        #endregion

        #region NoteId

        /// <summary>ノートタイトルから検索</summary>
        /// <param name="word"></param>
        /// <returns></returns>
        public Collection<NoteId> SearchNoteTitle(string word)
        {
            Collection<NoteId> resultIds = null;
            if (contents.WaitProcess())
            {
                // Matches note titles only, returning note ids rather than object ids.
                resultIds = contents.SearchNoteTitle(word);
            }
            return resultIds;
        }

        #endregion

        /// <summary>検索キャンセル</summary>
        public void SearchCancel()
        {
            // Cancels the content store's pending wait, which can make a running search return
            // null.
            contents.WaitProcessCancel(); // Task Cancel
        }

        #endregion Search

        /// <summary>背景グリッドを設定する</summary>
        /// <param name="interval"></param>
        /// <param name="dash"></param>
        public void SetBackgroundGrid(int interval, List<double> dash)
        {
            // isDashSame becomes true when the interval differs, when no dash is stored yet, when
            // the dash counts differ, or when any element differs. Only then are the values stored
            // and pages redrawn.
            bool isDashSame = false;

            if (gridInterval != interval)
            {
                isDashSame = true;
            }

            if (!isDashSame)
            {
                if (gridDash != null && gridDash.Count == dash.Count)
                {
                    for (int i = 0; i < dash.Count; i++)
                    {
                        // Example: stored [2,2] and a new [2,3] differ at index 1, which counts as
                        // a change.
                        if (gridDash.ElementAt(i) != dash.ElementAt(i))
                        {
                            isDashSame = true;
                            break;
                        }
                    }
                }
                else
                {
                    isDashSame = true;
                }
            }

            if (isDashSame)
            {
                gridInterval = interval;
                gridDash = dash;

                // Only pages that are currently open and have a White background are updated.
                // Closed pages pick up the stored values later through the static fields.
                foreach (var note in notes.Values)
                {
                    foreach (var pId in note.GetSortedPages(SortTypes.Ascending))
                    {
                        var page = note.GetPage(pId);
                        if (page.IsOpened)
                        {
                            var data = page.GetPageData(true);
                            var background = data.Background;
                            if (background != null && background.BackgroundType == BackgroundTypes.White)
                            {
                                page.SetBackgroundGrid(interval, dash);
                            }
                        }
                    }
                    // Each note's eraser preview is refreshed after its open pages are updated.
                    note.UpdateEraserPreview();
                }
            }
        }

        #region バックアップ

        /// <summary>アプリケーションフォルダのバックアップを作成する</summary>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public bool BackupAllicationFiles(string savePath)
        {
            // Archives the application folder to savePath and returns the archive call's result.
            return CabFileAccess.CompressPmdbFiles(savePath, connection.AppFolderPath, true);
        }

        /// <summary>アプリケーションフォルダのリストア用フォルダを作成する</summary>
        /// <param name="srcFilePath"></param>
        /// <returns></returns>
        public string ExtractApplicationFiles(string srcFilePath)
        {
            // The restore files are extracted to a fixed RestoreFileTmp folder under
            // TempFolderPath.
            var backupFolderPath = connection.TempFolderPath + "\\RestoreFileTmp";
            if (CabFileAccess.ExpandPmdbFiles(backupFolderPath, srcFilePath))
            {
                return backupFolderPath;
            }

            // If extraction fails, the partial folder is removed, and an empty string tells the
            // caller that nothing was extracted.
            DataUtility.DeleteDirectory(backupFolderPath);
            return string.Empty;
        }

        /// <summary>
        /// バックアップ用比較情報クラスを作成する
        /// </summary>
        /// <param name="dstNotePath">比較を行うノートフォルダパス</param>
        /// <returns></returns>
        public BackUpNoteData GetCompareNoteData(string dstNotePath)
        {
            var dstNoteFolderPath = dstNotePath;
            // A folder without index.xml is not treated as a note and yields null.
            if (!File.Exists(Path.Combine(dstNoteFolderPath, "index.xml")))
            {
                return null;
            }

            NoteXml noteObj = null;
            using (var manifest = new NoteManifest(dstNoteFolderPath))
            {
                noteObj = manifest.Read(0);
            }

            if (noteObj == null)
            {
                // An unreadable manifest is reported as a FileAccess error, not as null.
                throw new SHPenException(SHPenException.Errors.FileAccess);
            }

            var note = noteObj.Note;
            if (note != null)
            {
                // The comparison data uses the first preview entry's path inside the backed-up
                // note folder.
                return new BackUpNoteData(note.NoteId, note.NoteName, dstNotePath + "\\" + noteObj.PreviewList.First(), note.ViewDate);
            }

            return null;
        }

        /// <summary>バックアップからノートを復元する</summary>
        /// <param name="dstNotePath"></param>
        /// <param name="noteIds"></param>
        /// <returns></returns>
        public bool RestoreNote(string dstNotePath, List<string> noteIds)
        {
            try
            {
                // The application database is backed up first so that the catch block can roll it
                // back.
                contents.BackupAppDatabase();

                foreach (var item in noteIds)
                {
                    // Each listed note folder in the library is deleted and replaced with the copy
                    // from dstNotePath.
                    var restoreNoteFolderPath = Path.Combine(connection.BackupFolderPath, item);
                    var backupNoteFolderPath = Path.Combine(dstNotePath, item);
                    DataUtility.DeleteDirectory(restoreNoteFolderPath);
                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(backupNoteFolderPath, restoreNoteFolderPath);
                }

                // The source folder is deleted once every listed note has been copied.
                DataUtility.DeleteDirectory(dstNotePath);

                // The registry is cleared so that ReCreateAppDatabase registers every library note
                // again and renumbers NoteIndex from 1 in folder enumeration order.
                notes.Clear();
                ReCreateAppDatabase();

                // The database backup is removed only after the rebuild succeeds.
                contents.DeleteBackupAppDatabase();

                return true;
            }
            catch
            {
                // On any failure the saved application database is put back, and false is
                // returned.
                contents.RestoreAppDatabase();
                return false;
            }
        }

        #endregion バックアップ

        #region Private Method

        /// <summary>ノートを取得する。未登録なら生成して登録する</summary>
        /// <param name="id"></param>
        /// <returns></returns>
        Note GetNewNote(NoteId id, PageData pageData = null, NoteData data = null, bool isLoadBackup = false)
        {
            Note result = null;
            // An id that is already registered returns the existing note, and pageData, data and
            // isLoadBackup are ignored.
            if (Contains(id))
            {
                result = GetNote(id);
            }
            else
            {
                // A per-note clone of the shared connection, whose NoteFolderPath points at the
                // note's folder under the backup folder.
                var connection = (DataConnection)NoteManager.connection.Clone();
                connection.NoteFolderPath = NoteManager.CreateNoteFolderPath(id);
                result = new Note(id, connection, SaveThumbnailSize, Dispatcher, pageData, data, isLoadBackup);
                lock (locker)
                {
                    // Registered under locker. Adding a duplicate key would throw.
                    notes.Add(id, result);
                }
            }

            return result;
        }

        /// <summary>ノートフォルダがバックアップフォルダ直下に位置するかを確認する</summary>
        private static bool isNoteFolderInLibrary(NoteId id)
        {
            // Both paths are normalized to full paths with trailing separators removed, so
            // "C:\Lib\" and "C:\Lib" compare equal.
            var separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var basePath = Path.GetFullPath(connection.BackupFolderPath).TrimEnd(separators);
            var parentPath = Path.GetDirectoryName(Path.GetFullPath(CreateNoteFolderPath(id)));
            // Example: a backup folder C:\Lib and id abc give parent C:\Lib, which matches. An id
            // of ..\abc gives parent C:\, which does not.
            return parentPath != null &&
                string.Equals(parentPath.TrimEnd(separators), basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>一時フォルダを作成する</summary>
        private string createTempFolder()
        {
            // The folder is named after the current UTC tick. If a folder with that name already
            // exists, it is reused.
            var currentTick = DateTime.UtcNow.Ticks;
            var folderPath = Path.Combine(connection.TempFolderPath, currentTick.ToString());
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            return folderPath;
        }

        private FileInfo[] getSortFileInfos(FileInfo[] fileInfos)
        {
            // Sorts the array in place by the integer between the last underscore and the last
            // dot. Example: page_3.png comes before page_12.png, although text order would put it
            // after.
            Array.Sort(fileInfos, (f1, f2) =>
            {
                var f1No = 0;
                var f2No = 0;
                var f1FileNameLastIndex01 = f1.Name.LastIndexOf("_");
                var f1FileNameLastIndex02 = f1.Name.LastIndexOf(".");

                var f2FileNameLastIndex01 = f2.Name.LastIndexOf("_");
                var f2FileNameLastIndex02 = f2.Name.LastIndexOf(".");

                var f1NameLength = 0;
                var f2NameLength = 0;

                string f1Name = "";
                string f2Name = "";

                // A number is read only when there is at least one character between the
                // underscore and the dot.
                if (f1FileNameLastIndex02 >= 0 && f1FileNameLastIndex01 >= 0 && f1FileNameLastIndex02 - f1FileNameLastIndex01 >= 2)
                {

                    f1NameLength = f1FileNameLastIndex02 - f1FileNameLastIndex01 - 1;

                    f1Name = f1.Name.Substring(f1FileNameLastIndex01 + 1, f1NameLength);
                }
                if (f2FileNameLastIndex02 >= 0 && f2FileNameLastIndex01 >= 0 && f2FileNameLastIndex02 - f2FileNameLastIndex01 >= 2)
                {

                    f2NameLength = f2FileNameLastIndex02 - f2FileNameLastIndex01 - 1;

                    f2Name = f2.Name.Substring(f2FileNameLastIndex01 + 1, f2NameLength);
                }

                // If either name does not parse, both numbers become 0, so that pair compares
                // equal.
                try
                {
                    f1No = int.Parse(f1Name);
                    f2No = int.Parse(f2Name);
                }
                catch { f1No = 0; f2No = 0; }

                // The subtraction gives the sign of the order: negative puts f1 first.
                return f1No - f2No;
            });

            return fileInfos;
        }
        #endregion

        #region 共通処理系

        /// <summary>
        /// 非同期処理を待つ
        /// </summary>
        public bool WaitProcess()
        {
            // Returns the content store's wait result, which the Search methods also check before
            // searching.
            return contents.WaitProcess();
        }

        /// <summary>
        /// 非同期処理待機キャンセル
        /// </summary>
        public void WaitProcessCancel()
        {
            // Cancels the content store's pending wait.
            contents.WaitProcessCancel();
        }
        #endregion
        /// <summary>
        /// The getter returns a clone, so callers cannot change the stored image.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BitmapImageForTransparecyBackGround
        {
            get
            {
                lock (lockerErase)
                {
                    return bitmapImageForTransparecyBackGround == null ? null : bitmapImageForTransparecyBackGround.Clone();
                }
            }
            set
            {
                try
                {
                    // A null value is ignored, and the previous image is kept.
                    if (value != null)
                    {
                        lock (lockerErase)
                        {
                            // A clone is stored, so later changes by the caller do not affect it.
                            bitmapImageForTransparecyBackGround = value.Clone();
                        }
                        // Each registered note's eraser preview is refreshed to use the new image.
                        foreach (var n in notes.Values)
                        {
                            n.UpdateEraserPreview();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is passed to SHPenException.Get and is not rethrown from the
                    // setter.
                    SHPenException.Get(ex);
                }
            }
        }
        /// <summary>
        /// Backing field for the property above, read and written under lockerErase.
        /// </summary>
        System.Windows.Media.Imaging.BitmapImage bitmapImageForTransparecyBackGround;


        #region エラー表示

        /// <summary>
        /// バックグラウンドから呼ばれるメソッドであるため、UIスレッドでExceptionを表示する
        /// </summary>
        /// <param name="e"></param>
        public void ErrorDispatcher(Exception e)
        {
            // Without a Dispatcher, the exception is dropped.
            if (this.Dispatcher != null)
            {
                // The exception is thrown inside a callback on the dispatcher's thread, so it
                // surfaces there rather than on the background thread that reported it.
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        throw SHPenException.Get(e);
                    }));
            }
        }
        #endregion
    }
}
