/*
 * Holds one note's metadata as a NoteDetail guarded by a lock, and mirrors each change to the note
 * database. Setters update the in-memory field, then pass a clone to UpdateNote along with a
 * selector naming the one changed column. Both constructors end by loading the note's end-status
 * rows, either from a folder's manifest or from supplied NoteData. Edit tracking keeps a
 * three-state value that is stored only as the 0/1 Edited flag: NoticeUpdate raises it, and
 * ClearEdited resets it on DataRequestThread. A static map shared by every instance links page ids
 * to page operators so Reorder can renumber pages. Preview, bookmark and end-status methods each
 * open a short-lived manifest or DAO for one call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;

using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// ノート単体の操作を提供する
    /// </summary>
    class NoteProperties : Notable, INotifiable, INoteOperator, ISearchControl
    {
        // 背景画像の既定値を表す文字列
        public const string BgImageName = "DEFAULT_TMEPLATE";
        /// <summary>
        /// Shared by every instance and not persisted. It is incremented on each non-null
        /// background image assignment, so each saved file gets a new suffix; the third assignment
        /// in a process produces BgImageName + "_3" + extension.
        /// </summary>
        private static int counter = 0;
        /// <summary>
        /// Only None versus the other two states survives in data.Edited, as 0 or 1. After a
        /// reload, a nonzero flag therefore comes back as Permanent through the EditState getter,
        /// never as Undoable.
        /// </summary>
        private enum EditStatus
        {
            None,
            Undoable,
            Permanent
        };

        //Noteクラスの値はこのクラスのみで管理する
        private NoteDetail data;
        // 削除表示フラグ情報(保存しない)
        private Collection<EndStatusData> endStatusData;
        // UNDOフラグ情報(保存しない)
        private EditStatus edit = EditStatus.None;

        /// <summary>
        /// Guards reads and writes of data's fields. DAO and manifest calls outside the lock work
        /// on clones or on values read under it.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// 一時的なページの更新遅延を表すフラグ
        /// </summary>
        private bool holdingUpdate = false;
        /// <summary>
        /// 一時的なページの更新遅延を表す値を取得または設定する
        /// </summary>
        public bool HoldingUpdate
        {
            get { return this.holdingUpdate; }
            set
            {
                // The assignment and any flush run inside the action handed to DataRequestThread's
                // SendMessage. An exception there goes to NoteManager's ErrorDispatcher instead of
                // back to the caller.
                DataRequestThread.GetInstance().SendMessage(new Action(() =>
                {
                    try
                    {
                        this.holdingUpdate = value;
                        // Switching holding off writes the current state once through UpdateEdit,
                        // catching up on the writes NoticeUpdate skipped while holding was on.
                        // Switching it on writes nothing.
                        if (!this.HoldingUpdate)
                            UpdateEdit(data.Clone() as NoteDetail);
                    }
                    catch (Exception ex)
                    {
                        NoteManager.GetInstance().ErrorDispatcher(ex);
                    }
                }));
            }
        }

        /// <summary>
        /// 一時中断状態を表すフラグ
        /// </summary>
        private bool isSuspended = false;
        /// <summary>
        /// Poll period for SuspendProcess's wait loop, in milliseconds because it is passed to
        /// Thread.Sleep.
        /// </summary>
        private const int interval = 100;

        /// <summary>
        /// ノートの保持する値を参照する
        /// </summary>
        private static Dictionary<PageId, IPageOperator> pages
            = new Dictionary<PageId, IPageOperator>(new PageId());

        /// <summary>
        /// Builds a new NoteId from data's string on every read. It throws SHPenException System
        /// when that string is null, empty or whitespace, so ID and noteId throw in the same case.
        /// </summary>
        protected RenbeTix.SHPenData.NoteId id
        {
            get
            {
                lock (this.locker)
                {
                    if (string.IsNullOrWhiteSpace(this.data.NoteId))
                        throw new SHPenException(SHPenException.Errors.System);
                    else
                        return new RenbeTix.SHPenData.NoteId(this.data.NoteId);
                }
            }
        }

        /// <summary>
        /// String form of the id's Value. It is the note key handed to every DAO constructor here
        /// and to AsyncDataController.
        /// </summary>
        protected override string noteId { get { return id.Value.ToString(); } }

        /// <summary>
        /// ノートの保存されたフォルダ名でノートを所持する
        /// </summary>
        public NoteProperties(DataConnection connection, PageData pageData, bool isBackupLoad = false) : base(connection)
        {
            //ファイルの存在する場所から
            string noteFolderPath = connection.NoteFolderPath;
            // The note folder must already contain index.xml. Without it the constructor throws
            // FileNotFound before reading anything.
            if (!File.Exists(Path.Combine(noteFolderPath, "index.xml")))
            {
                throw new SHPenException(SHPenException.Errors.FileNotFound);
            }

            //ノートオブジェクトを生成する
            NoteXml noteXml = null;
            using (NoteManifest xml = new NoteManifest(noteFolderPath))
            {
                noteXml = xml.Read();
            }

            //すぐにnoteIdが必要
            if (noteXml == null)
            {
                // The id is needed at once by InsertNote and RegistNoteControl, so a failed
                // manifest read stops construction with FileAccess.
                throw new SHPenException(SHPenException.Errors.FileAccess);
            }

            this.data = noteXml.Note;
            // A backup load keeps the manifest data in memory but neither inserts it into the
            // database nor registers with NoteContents. End-status rows are still loaded in both
            // cases.
            if (!isBackupLoad)
            {
                //ユーザデータベースへ挿入する
                this.InsertNote(this.data.Clone() as NoteDetail);
                NoteContents.RegistNoteControl(this.ID, this);
            }
            // 消したセリフデータを読み込みます
            this.endStatusData = LoadEndStatus();
        }

        /// <summary>
        /// ノート情報でノートを所持する
        /// </summary>
        public NoteProperties(DataConnection connection, PageData pageData, NoteData data, NoteId id, bool isBackupLoad = false)
            : base(connection)
        {
            // Creates the note database at NoteDataPath before either branch, so both branches and
            // LoadEndStatus have a database to open.
            DataUtility.CreateNoteDatabase(id, this.NoteDataPath);
            // 展開のみ
            if (isBackupLoad)
            {
                // Expansion only: unlike the create branch there is no database insert, background
                // file or search entry. Unlike the folder constructor's backup path, this one
                // still registers with NoteContents further down.
                this.data = new NoteDetail(id, data, pageData);
            }
            // 作成
            else
            {
                this.data = new NoteDetail(id, data, pageData);
                // InsertNote gets its own NoteDetail built from the same arguments, so the
                // database copy and this.data do not share an instance.
                this.InsertNote(new NoteDetail(id, data, pageData));

                // A background file is written only when a fit type is set and an image is
                // present. The file name comes from this.data, so it matches what
                // PageDefaultBgImage will later read.
                if (pageData.Background.BgFitType != FitTypes.NONE
                    && pageData.Background.BgImage != null)
                {
                    //ファイルの存在する場所から
                    string noteFolderPath = connection.NoteFolderPath;
                    string imageName = this.data.PageDefaultBgFileName;
                    string backgroundImagePath = System.IO.Path.Combine(noteFolderPath, imageName);

                    pageData.Background.BgImage.Save(backgroundImagePath);
                }

                //新しくノートを生成時のみ追加
                //検索テキストへの登録
                InsertSearch(this, NoteName, id.Value.ToString());
            }
           
            NoteContents.RegistNoteControl(this.ID, this);
            // 消したセリフデータを読み込みます
            this.endStatusData = LoadEndStatus();
        }

        //-----------------public interface-------------------------
        public NoteId ID { get { return this.id; } }

        public string NoteName
        {
            get { lock (this.locker) { return this.data.NoteName; } }
            set
            {
                // Only the field write is locked. The database then receives a clone with just
                // note_name selected, and the search index is refreshed with the new name read
                // back through the getter.
                lock (this.locker) { this.data.NoteName = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[]{NoteDetail.Selector.note_name});

                //検索テキストへの更新
                UpdateSearch(this, NoteName, id.Value.ToString());
            }
        }

        public int NoteIndex
        {
            get { lock (this.locker) { return this.data.NoteIndex; } }
            set
            {
                // Same pattern as NoteName without a search update. The other setters below differ
                // only in the selector they pass.
                lock (this.locker) { this.data.NoteIndex = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.note_index });
            }
        }

        public string Version
        {
            get { lock (this.locker) { return this.data.Version; } }
            set
            {
                lock (this.locker) { this.data.Version = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.version });
            }
        }

        public long CreateDate { get { lock (this.locker) { return this.data.CreateDate; } } }

        public long ViewDate
        {
            get { lock (this.locker) { return this.data.ViewDate; } }
            set
            {
                // The only setter here that passes false as UpdateNote's third argument. Every
                // other setter uses the default.
                lock (this.locker) { this.data.ViewDate = value; }
                //データベースへの保存(INACTIVE)
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.view_date }, false);
            }
        }

        public long UpdateDate { get { lock (this.locker) { return this.data.UpdateDate; } } }

        private EditStatus EditState
        {
            get
            {
                // Lazy promotion: a stored nonzero Edited flag with an in-memory None becomes
                // Permanent. A note loaded as edited therefore cannot be cleared by UndoEdited.
                lock (this.locker)
                {
                    if (edit == EditStatus.None && data.Edited != 0)
                        edit = EditStatus.Permanent;
                }

                return edit;
            }

            set
            {
                // None stores 0, while Undoable and Permanent both store 1. The difference between
                // the last two lives only in the edit field.
                edit = value;

                lock (this.locker)
                {
                    switch (edit)
                    {
                        case EditStatus.None: this.data.Edited = 0; break;
                        case EditStatus.Undoable:
                        case EditStatus.Permanent: this.data.Edited = 1; break;
                        default: break;
                    }
                }
            }
        }

        public bool IsEdited
        {
            get
            {
                // Goes through the getter, so a loaded note whose Edited flag is set reports true
                // even before any NoticeUpdate.
                return EditState != EditStatus.None;
            }
        }
        public FileTypes OriginalType { get { lock (this.locker) { return (FileTypes)this.data.OriginalType; } } }

        public string OriginalFileName
        {
            get { lock (this.locker) { return this.data.OriginalFileName; } }
            set
            {
                lock (this.locker) { this.data.OriginalFileName = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.original_filename });
            }
        }

        public BackgroundTypes PageDefaultBgType
        {
            get { lock (this.locker) { return (BackgroundTypes)this.data.PageDefaultBgType; } }
            set
            {
                lock (this.locker) { this.data.PageDefaultBgType = (int)value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_bg_type });
            }
        }

        public double PageDefaultWidth
        {
            get { lock (this.locker) { return this.data.PageDefaultWidth; } }
            set
            {
                lock (this.locker) { this.data.PageDefaultWidth = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_width });
            }
        }

        public double PageDefaultHeight
        {
            get { lock (this.locker) { return this.data.PageDefaultHeight; } }
            set
            {
                lock (this.locker) { this.data.PageDefaultHeight = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_height });
            }
        }

        public double PageDefaultGridInterval
        {
            get { lock (this.locker) { return this.data.PageDefaultGridInterval; } }
            set
            {
                lock (this.locker) { this.data.PageDefaultGridInterval = value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_grid_interval });
            }
        }

        public List<double> PageDefaultGridDash
        {
            // The dash pattern is stored as text and converted on every read. Changing the
            // returned list does not change the stored string until the list is assigned back
            // through the setter.
            get { lock (this.locker) { return DataUtility.TextToListStyle(this.data.PageDefaultGridDash); } }
            set
            {
                lock (this.locker) { this.data.PageDefaultGridDash = DataUtility.ListStyleToText(value); }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_grid_dash });
            }
        }

        public ColorData PageDefaultBgColor
        {
            // Rebuilt from the stored color string on every read. The setter stores
            // value.Color.ToString(), so the getter's input is that same text form.
            get { lock (this.locker) { return new ColorData(this.data.PageDefaultBgColor); } }
            set
            {
                lock (this.locker) { this.data.PageDefaultBgColor = value.Color.ToString(); }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_bg_color });
            }
        }

        public FitTypes PageDefaultBgFitType
        {
            get { lock (this.locker) { return (FitTypes)this.data.PageDefaultBgFitType; } }
            set
            {
                lock (this.locker) { this.data.PageDefaultBgFitType = (int)value; }
                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_bg_fittype });
            }
        }

        public BitmapData PageDefaultBgImage
        {
            get
            {
                lock (this.locker)
                {
                    try
                    {
                        // Builds a reference to the stored file name inside the note folder. Any
                        // exception while doing so makes the getter return null instead of
                        // throwing.
                        string filename = this.data.PageDefaultBgFileName;
                            return new BitmapReference(Path.Combine(this.connection.NoteFolderPath, filename));
                    }
                    catch (Exception)
                    {
                        return null;
                    }
                }
            }
            set
            {
                lock (this.locker)
                {
                    // A null value only clears the stored name to empty; no file is deleted in
                    // that case.
                    if (value == null)
                        this.data.PageDefaultBgFileName = string.Empty;
                    else
                    {
                        //拡張子が異なる場合があるため、同名ファイルがないか検索して削除する
                        //ファイルの存在する場所から
                        counter++;
                        // The counter is bumped and old background files are deleted before the
                        // new file is saved. If GetExtention returns ".png" while the counter is
                        // 2, the saved name is BgImageName + "_2.png", and that name is stored for
                        // the getter.
                        DataUtility.DeleteFiles(this.connection.NoteFolderPath, BgImageName + ".*");
                        string filename = BgImageName+"_"+Convert.ToString(counter) + ImageUtility.GetExtention(value.ImageType);
                        value.Save(Path.Combine(this.connection.NoteFolderPath, filename));
                        this.data.PageDefaultBgFileName = filename;
                    }
                }

                //データベースへの保存
                UpdateNote(this.data.Clone() as NoteDetail, new NoteDetail.Selector[] { NoteDetail.Selector.pagedefault_bg_filename });
            }
        }

        /// <summary>
        /// Reads the id straight from a folder's manifest without constructing an instance or
        /// touching the database.
        /// </summary>
        public static NoteId ReadNoteId(string directory)
        {
            return new NoteId(
                NoteManifest.ReadNoteId(directory));
        }

        public static void UpdateNoteId(string directory, NoteId id)
        {
            // Writes the id's Value string into the manifest in the given directory.
            new NoteId(
            NoteManifest.UpdateNoteId(directory, id.Value.ToString()));
        }

        public NoteData GetData()
        {
            lock (this.locker)
            {
                return this.data.GetData();
            }
        }

        public PageData GetPageData()
        {
            lock (this.locker)
            {
                // Combines the stored page defaults with the note folder path, which locates the
                // background file named in the defaults.
                return this.data.MakeDefaultPageData(this.connection.NoteFolderPath);
            }
        }

        /// <summary>
        /// 全ページの情報を取得する
        /// </summary>
        public Dictionary<PageId, PageDetail> GetPages()
        {
            Dictionary<PageId, PageDetail> rst = null;

            //全ページの情報を取得する
            using (PageDetailDao dao = new PageDetailDao(this.noteId, this.NoteDataPath))
            {
                // Keys pair this note's id with each row's page id, and values are clones, so
                // callers can change them freely. ToDictionary throws ArgumentException if two
                // rows produce equal keys.
                rst = dao.Select().ToDictionary(
                    x => new PageId(id, x.PageId),
                    y => y.Clone() as PageDetail);
            }

            return rst;
        }

        public void Reorder(Collection<PageId> pageIds)
        {
            PageDetail.Selector[] selectors = new PageDetail.Selector[] { PageDetail.Selector.page_index };
            Collection<RequestQuery> queries = new Collection<RequestQuery>();
            // Positions are 1-based and follow list order. Ids missing from the static pages map
            // still use up a position: for [A, B, C] with B unregistered, A gets 1 and C gets 3.
            int inc = 1;
            foreach (var id in pageIds)
            {
                if (pages.ContainsKey(id))
                {
                    var query = pages[id].ProvisionalReorder(inc);
                    // ProvisionalReorder returns null when the index is unchanged. Only real
                    // changes are batched, and UpdatePage is skipped when there are none.
                    if (query != null)
                        queries.Add(query);
                }
                inc++;
            }

            //ページ並び順の変更
            if (queries.Count > 0)
                UpdatePage(queries);
        }

        public void SuspendProcess()
        {
            // Blocks the calling thread, polling every interval milliseconds. It returns only
            // after Notify, reached through the INotifiable passed to AsyncDataController, clears
            // the flag.
            this.isSuspended = true;
            AsyncDataController.Suspend(this.noteId, this);
            while (this.isSuspended)
                System.Threading.Thread.Sleep(interval);
        }

        public void ResumeProcess()
        {
            // Leaves isSuspended alone, since that flag is already cleared by Notify when
            // SuspendProcess returns.
            AsyncDataController.Resume(this.noteId);
        }

        public void Clear()
        {
            // Only unregisters this note from NoteContents; data and the database are left as they
            // are.
            NoteContents.RemoveNoteControl(new NoteId(this.data.NoteId));
            return;
        }

        /// <summary>
        /// マニフェストデータとして保存する
        /// </summary>
        /// <param name="preview"></param>
        public void SaveManifest(Collection<PageId> preview)
        {
            // The manifest goes in NoteDataPath's parent directory. Preview ids are stored as
            // strings in the given order, and LoadPreviewFirst later reads the first of them.
            lock (this.locker)
            {
                //保存先の特定
                var directory = Path.GetDirectoryName(this.NoteDataPath);
                //インデックス情報の作成
                Collection<string> previews = new Collection<string>(
                    preview.Select(
                    x => x.Value.ToString()).ToList());
                //マニフェストの保存
                using (NoteManifest xml = new NoteManifest(directory))
                {
                    NoteXml data = new NoteXml(this.data, previews);
                    xml.Write(data, NoteDataName);
                }

                return;
            }
        }

        /// <summary>
        /// 簡易情報のパスを返す
        /// </summary>
        public string GetThumbnailPath(PageId id)
        {
            // Same directory as the manifest, with the file name taken from NoteManifest for that
            // page id.
            return Path.Combine(Path.GetDirectoryName(NoteDataPath), NoteManifest.GetPreviewFileName(id));
        }

        /// <summary>
        /// マニフェストデータとして保存する
        /// </summary>
        public void SavePreview(PageId id, BitmapSource preview, System.Drawing.Size saveThumbnailSize)
        {
            // Each preview method opens a NoteManifest on the directory for a single call and
            // disposes it right away.
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                xml.SavePreview(id, preview, saveThumbnailSize);
            }

            return;
        }

        /// <summary>
        /// しおりの簡易情報を保存する
        /// </summary>
        public void SaveBookMarkPreview(PageId id, BitmapSource preview, System.Drawing.Size saveThumbnailSize, int bookMarkIndex)
        {
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                xml.SaveBookMarkPreview(id, preview, saveThumbnailSize, bookMarkIndex);
            }
        }

        /// <summary>
        /// 画像データを全消去する
        /// </summary>
        public void ClearPreview()
        {
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                xml.ClearPreview();
            }

            return;
        }

        /// <summary>
        /// マニフェストデータの最初のIndexの簡易情報を返す
        /// </summary>
        public BitmapImage LoadPreviewFirst()
        {
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                // Re-reads the manifest and asks for the first listed preview id. With an empty
                // list, FirstOrDefault passes the type's default value to LoadPreview.
                NoteXml data = xml.Read();
                return xml.LoadPreview(data.PreviewList.FirstOrDefault());
            }
        }

        /// <summary>
        /// 指定のIDの簡易情報を返す
        /// </summary>
        public BitmapImage LoadPreview(PageId id)
        {
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                return xml.LoadPreview(id);
            }
        }

        /// <summary>
        /// 指定のIDとしおり番号の簡易情報を返す
        /// </summary>
        public BitmapImage LoadBookMarkPreview(PageId id, int bookMarkIndex)
        {
            using (NoteManifest xml = new NoteManifest(Path.GetDirectoryName(NoteDataPath)))
            {
                return xml.LoadBookMarkPreview(id, bookMarkIndex);
            }
        }

        
        public void RegistSearchText()
        {
            //検索テキストへの登録
            InsertSearch(this, NoteName, ID.Value.ToString());

            Collection<ObjectDetail> objectList = new Collection<ObjectDetail>();
            using (ObjectDetailDao dao = new ObjectDetailDao(noteId, this.NoteDataPath))
            {
                objectList = new Collection<ObjectDetail>(dao.SelectType((int)SHPenData.Types.ObjectTypes.Text).Concat(dao.SelectType((int)SHPenData.Types.ObjectTypes.ExtractedText)).ToList());
            }
            //全オブジェクトの情報を渡す
            InsertSearch(noteId, objectList);
        }

        public void Remove(Collection<PageId> ids)
        {
            // Drops page operators from the static map before deleting the stored pages, whose ids
            // are converted to strings.
            RemovePageOperator(ids);
            RemovePage(new Collection<string>(ids.Select(x => x.Value.ToString()).ToList()));
        }

        /// <summary>
        /// 保存しているものを返す
        /// </summary>
        public Collection<EndStatusData> LoadEndStatus()
        {
            Collection<EndStatusDetail> c = null;
            Collection<EndStatusData> rst = null;

            using (EndStatusDetailDao d = new EndStatusDetailDao(this.noteId, this.NoteDataPath))
            {

                c = d.Select();
                // Maps each stored row field for field: status id, type and the ten columns, in
                // database order.
                rst = new Collection<RenbeTix.SHPenData.EndStatusData>(c.Select(x => new EndStatusData(x.StatusId, x.StatusType, x.Column1, x.Column2, x.Column3, x.Column4, x.Column5, x.Column6, x.Column7, x.Column8, x.Column9, x.Column10)).ToList());
              
            }
            return rst;
        }

        public void SaveEndStatus(Collection<EndStatusData> statusDatas)
        {
            
            using (EndStatusDetailDao dao = new EndStatusDetailDao(this.noteId, this.NoteDataPath))
            {
                foreach (EndStatusData data in statusDatas)
                {
                    List<EndStatusData> endStatuslist = new List<EndStatusData>();
                    if (this.endStatusData != null)
                    {
                        // Existence is checked against the cached endStatusData, not the database,
                        // and by StatusId only.
                        endStatuslist = this.endStatusData.Where(x => x.StatusId == data.StatusId).ToList();
                    }
                        EndStatusDetail detail = new EndStatusDetail(data, this.NoteDataPath);
                        // An existing id updates the type and all ten columns, and any other id
                        // inserts a row. With a cache of {1,2} and input {2,3}, 2 is updated, 3 is
                        // inserted, and row 1 stays in the database.
                        if (endStatuslist.Count() > 0)
                        {
                            dao.Update(detail, EndStatusDetail.Selector.status_type, EndStatusDetail.Selector.column1, EndStatusDetail.Selector.column2, EndStatusDetail.Selector.column3, EndStatusDetail.Selector.column4,
                                EndStatusDetail.Selector.column5, EndStatusDetail.Selector.column6, EndStatusDetail.Selector.column7, EndStatusDetail.Selector.column8, EndStatusDetail.Selector.column9, EndStatusDetail.Selector.column10);
                        }
                        else
                        {
                            dao.Insert(detail);
                        }
                }
            }
            // The input replaces the cache even for ids it leaves out, so the next call compares
            // against exactly this collection.
            this.endStatusData = statusDatas;
        }
        public void ClearEndStatus()
        {
            using (EndStatusDetailDao dao = new EndStatusDetailDao(this.noteId, this.NoteDataPath))
            {
                // Deletes every saved status row for this note. The in-memory endStatusData is
                // cleared too.
                dao.Delete();
                // With an empty cache, the next SaveEndStatus inserts every entry it receives.
                this.endStatusData = new Collection<EndStatusData>();
            }
        }

        /// <summary>
        /// 一つ前の動作がUndoableであればすべて元に戻す
        /// </summary>
        public void UndoEdited()
        {
            // Acts only on Undoable. Permanent edits and unedited notes are left as they are, and
            // the reset itself runs asynchronously in ClearEdited.
            if (EditState == EditStatus.Undoable)
            {
                ClearEdited();
            }
        }

        public void ClearEdited()
        {
            DataRequestThread.GetInstance().SendMessage(new Action(() =>
            {
                try
                {
                    // Sets None, so Edited becomes 0, and writes the state through UpdateEdit even
                    // while HoldingUpdate is on.
                    EditState = EditStatus.None;
                    var noteData = GetData();
                    UpdateEdit(data.Clone() as NoteDetail);
                }
                catch (Exception ex)
                {
                    NoteManager.GetInstance().ErrorDispatcher(ex);
                }
            }));
        }

        /// <summary>
        /// ページオプレータへのアクセスを行う
        /// </summary>
        /// <param name="id"></param>
        /// <param name="page"></param>
        public static void RegistPageOperator(PageId id, IPageOperator page)
        {
            // The first registration for an id wins, and later calls with an equal id are ignored.
            // Equality comes from the PageId comparer the static map was built with.
            if (!pages.ContainsKey(id))
                pages.Add(id, page);
        }
        /// <summary>
        /// ページ削除によるアクセスを行う
        /// </summary>
        /// <param name="id"></param>
        public static void RemovePageOperator(IEnumerable<PageId> ids)
        {
            foreach (var id in ids)
            {
                // Ids not in the map are skipped, so repeated or unknown ids are harmless.
                if (pages.ContainsKey(id))
                    pages.Remove(id);
            }
        }

        //---------------interface---------------------
        public void Notify()
        {
            // Callback that releases SuspendProcess's wait loop.
            this.isSuspended = false;
        }

        public void NoticeUpdate(bool isUndoable)
        {
            lock (this.locker)
            {
                // Stamps the update time as UTC ticks, which count 100-nanosecond intervals.
                this.data.UpdateDate = DateTime.UtcNow.Ticks;
            }

            // Permanent never drops back to Undoable here. None plus undoable gives Undoable,
            // Undoable plus not undoable gives Permanent, and Permanent plus undoable stays
            // Permanent.
            if (isUndoable && EditState != EditStatus.Permanent)
                EditState = EditStatus.Undoable;
            else
                EditState = EditStatus.Permanent;

            // While holding is on the write is skipped, and turning HoldingUpdate off flushes it
            // later.
            if (!this.HoldingUpdate)
                UpdateEdit(data.Clone() as NoteDetail);

        }

        public RequestQuery ProvisionalReorder(int index)
        {
            RequestQuery query = null;

            lock (this.locker)
            {
                // Changes NoteIndex only in memory and returns an unexecuted update request for
                // that column. It returns null when the index already matches, and the caller runs
                // the request.
                if (this.data.NoteIndex != index)
                {
                    this.data.NoteIndex = index;
                    query = NoteDetailDao.GetUpdateRequest(this.data, NoteDetail.Selector.note_index);
                }
            }
            return query;
        }

        public RenbeTix.SHPenDataAccess.Types.SearchTypes SearchType { get { return RenbeTix.SHPenDataAccess.Types.SearchTypes.NoteTitle; } }

        /// <summary>
        /// ノートの情報を検索分ける文字列に渡す
        /// </summary>
        /// <returns></returns>
        public string GetSearchText(object sentence)
        {
            // A string argument is returned as is, and any other object yields an empty string.
            string rst = String.Empty;
            if (sentence is string)
                rst = sentence as string;
            return rst;
        }

        public void SetBookmarkData(BookmarkData bookmarkData)
        {
            using (BookmarkDetailDao dao = new BookmarkDetailDao(this.noteId, this.NoteDataPath))
            {
                BookmarkDetail data = new BookmarkDetail(bookmarkData);
                // Inserts a new bookmark row with no existence check.
                dao.Insert(data);
            }
        }

        public void UpdateBookmarkData(BookmarkData bookmarkData)
        {
            using (BookmarkDetailDao dao = new BookmarkDetailDao(this.noteId, this.NoteDataPath))
            {
                BookmarkDetail data = new BookmarkDetail(bookmarkData);
                // Rewrites the index, page id, position and scale of the row the DAO matches for
                // this detail.
                dao.Update(data,
                    BookmarkDetail.Selector.bookmark_index,
                    BookmarkDetail.Selector.page_id,
                    BookmarkDetail.Selector.page_x,
                    BookmarkDetail.Selector.page_y,
                    BookmarkDetail.Selector.page_scale);
            }
        }

        public void DeleteBookmarkData(BookmarkData bookmarkData)
        {
            using (BookmarkDetailDao dao = new BookmarkDetailDao(this.noteId, this.NoteDataPath))
            {
                BookmarkDetail data = new BookmarkDetail(bookmarkData);
                // Deletes by bookmark index alone, with the page id and page index filters left
                // null.
                dao.Delete(
                    pageId: null,
                    bookmarkIndex: data.BookmarkIndex,
                    pageIndex: null
                    );
            }
        }

        /// <summary>
        /// positionで指定した位置のしおりを返す
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public BookmarkData GetBookmarkDataAt(int position)
        {
            using (BookmarkDetailDao dao = new BookmarkDetailDao(this.noteId, this.NoteDataPath))
            {
                // Linear scan that returns the first row whose index equals position, or null when
                // none matches.
                foreach (var current in dao.Select())
                {
                    if (current.BookmarkIndex == position)
                        return current.GetData();
                }
            }
            return null;
        }

        public BookmarkData[] GetBookmarkData()
        {
            BookmarkData[] rst = null;
            using (BookmarkDetailDao dao = new BookmarkDetailDao(this.noteId, this.NoteDataPath))
            {
                var data = dao.Select();
                // The array is sized to the row count and filled in DAO order, with each row's
                // fields copied into a new BookmarkData.
                rst = new BookmarkData[data.Count];
                int i = 0;
                foreach (var current in data)
                {
                    rst[i] = new BookmarkData(current.BookmarkIndex, current.PageId, current.PageX, current.PageY, current.PageScale);
                    i++;
                }
            }
            return rst;
        }


    }
}
