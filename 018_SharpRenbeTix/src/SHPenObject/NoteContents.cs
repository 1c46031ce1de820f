/*
 * Keeps the note database and the search database behind short-lived data-access objects opened on
 * AppDataPath and SearchDataPath, and holds a static registry of note controls keyed by NoteId.
 * Initialize must run first: it creates both databases, then messages the data access thread, and
 * finalize sends the closing message. Read and search methods each open a DAO in a using block and
 * turn its rows into NoteId or ObjectId values. Reorder and NoticeUpdate reach only notes
 * registered through RegistNoteControl. The backup methods move the note database file to a ".bak"
 * sibling and back, returning false on failure.
 */
using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;
using Sharp.RenbeTix.SHPenUtility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// ノートコンテンツ
    /// </summary>
    class NoteContents : Objectable
    {
        ////////////////////////////////////////////////////////////
        /// <summary>ノートの格納ディクショナリ</summary>
        ////////////////////////////////////////////////////////////
        private static Dictionary<NoteId, INoteOperator> notes
            = new Dictionary<NoteId, INoteOperator>(new ID());

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <seealso cref="Sharp.PenSoft.SHPenControl.DataConnection"/>
        /// <param name="connection">入出力用コンストラクタ</param>
        ////////////////////////////////////////////////////////////
        public NoteContents(DataConnection connection)
            : base(connection)
        {
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベース初期化
        /// </summary>
        ////////////////////////////////////////////////////////////
        public void Initialize()
        {
            // Both databases are created before the data access thread is sent its initial
            // message.
            DataUtility.CreateAppDatabase(this.AppDataPath);
            DataUtility.CreateSearchDatabase(this.SearchDataPath);
            DataAccessThread.GetInstance().SendMessage(new InitialMessage());
            // The returned instance is not kept, so the call is made only for what GetInstance
            // does when it runs.
            MonitorManager.GetInstance();
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// 終了処理
        /// </summary>
        ////////////////////////////////////////////////////////////
        public void finalize()
        {
            // Only the final message is sent; the static notes registry is not cleared here.
            DataAccessThread.GetInstance().SendMessage(new FinalMessage());
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートディクショナリを得る
        /// </summary>
        /// <returns>ノートディクショナリ</returns>
        ////////////////////////////////////////////////////////////
        public Dictionary<NoteId, NoteData> GetNotes()
        {
            Dictionary<NoteId, NoteData> data = null;
            using (var dao = new NoteDetailDao(this.AppDataPath))
            {
                // Keys use NoteId's own equality, not the ID comparer that the notes registry
                // uses. A NoteId repeated in the rows makes ToDictionary throw.
                data = dao.Select().ToDictionary(x => new NoteId(x.NoteId), y => y.GetData());
            }
            return data;
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートのページ情報を得る
        /// </summary>
        /// <param name="notePath">ノートディレクトリパス</param>
        /// <returns>ページ情報</returns>
        ////////////////////////////////////////////////////////////
        public Collection<DefaultNotePageData> GetNotePages(string notePath)
        {
            // This stays null if the DAO returns null, and becomes an empty collection if the DAO
            // returns no rows.
            Collection<DefaultNotePageData> data = null;
            using (var dao = new NoteDetailDao(this.AppDataPath))
            {
                var details = dao.Select();
                if (details != null)
                {
                    data = new Collection<DefaultNotePageData>();
                    foreach (var detail in details)
                    {
                        DefaultNotePageData ndata = new DefaultNotePageData();
                        ndata.noteId = new NoteId(detail.NoteId);
                        ndata.noteData = detail.GetData();
                        // Page data for each note comes from the note's own directory under
                        // notePath. For example, notePath "notes" and NoteId "12" give "notes" and
                        // "12" joined with the platform separator.
                        ndata.pageData = detail.MakeDefaultPageData(Path.Combine(notePath,detail.NoteId));
                        data.Add(ndata);
                    }
                }
            }
            return data;
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノート情報を得る
        /// </summary>
        /// <param name="id">ノートID</param>
        /// <returns>ノート情報</returns>
        ////////////////////////////////////////////////////////////
        public NoteData GetNoteData(NoteId id)
        {
            NoteData data = null;
            using (var dao = new NoteDetailDao(this.AppDataPath))
            {
                // The row is looked up by the string form of id.Value, and null is returned when
                // no row matches.
                var detail = dao.Select(id.Value.ToString());
                if (detail != null) { data = detail.GetData(); }
            }
            return data;
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートの並び順を更新する
        /// </summary>
        /// <param name="noteIds">ノートID一覧</param>
        ////////////////////////////////////////////////////////////
        public void Reorder(Collection<NoteId> noteIds)
        {
            NoteDetail.Selector[] selector = new NoteDetail.Selector[]
            {
                NoteDetail.Selector.note_index
            };
            Collection<RequestQuery> queries = new Collection<RequestQuery>();
            // Positions start at 1 and follow the order of noteIds. idx advances even for
            // unregistered ids, so each id keeps its slot. With [A, B, C] and B unregistered, A
            // gets 1 and C gets 3.
            int idx = 1;
            foreach (var id in noteIds)
            {
                if (notes.ContainsKey(id))
                {
                    // A null query means the note has nothing to write, and it is left out of the
                    // batch.
                    RequestQuery query = notes[id].ProvisionalReorder(idx);
                    if (query != null) { queries.Add(query); }
                }
                idx++;
            }
            // All collected queries go out in one UpdateNote call. No call is made when no
            // registered note produced a query, for example when noteIds is empty.
            if (queries.Count > 0) { UpdateNote(queries); }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// 指定したノートを削除する
        /// </summary>
        /// <param name="id">削除するノートのID</param>
        ////////////////////////////////////////////////////////////
        public void Remove(NoteId id)
        {
            // The stored note is removed first, then its control is dropped from the registry by
            // the same id.
            RemoveNote(id.Value.ToString());
            RemoveNoteControl(id);
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// 全てのノートを削除する
        /// </summary>
        ////////////////////////////////////////////////////////////
        public void RemoveAll()
        {
            // Passing null to RemoveNote is how every note is targeted, after which the whole
            // control registry is emptied.
            RemoveNote(null);
            notes.Clear();
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートのタイトルをテキスト検索する
        /// </summary>
        /// <param name="word">検索ワード</param>
        /// <returns>検索結果</returns>
        ////////////////////////////////////////////////////////////
        public Collection<NoteId> SearchNoteTitle(string word)
        {
            Collection<NoteId> data = new Collection<NoteId>();
            // A null or empty word returns an empty collection without opening the search
            // database.
            if (string.IsNullOrEmpty(word)) { return data; }
            using (var dao = new TextSearchDao(this.SearchDataPath))
            {
                // Only Key1 of each hit is used, taken as the note id, so two hits in one note
                // yield that NoteId twice.
                data = new Collection<NoteId>(
                    dao.SearchNoteTitle(word).Select(
                        x => new NoteId(x.Key1)).ToList());
            }
            return data;
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// 手書きテキストをテキスト検索する
        /// </summary>
        /// <param name="word">検索キーワード</param>
        /// <param name="id">検索対象のノートID</param>
        /// <returns>検索結果</returns>
        ////////////////////////////////////////////////////////////
        public Collection<ObjectId> SearchObject(string word, NoteId id = null)
        {
            Collection<ObjectId> data = new Collection<ObjectId>();
            // A null or empty word returns an empty collection without opening the search
            // database.
            if (string.IsNullOrEmpty(word)) { return data; }
            using (var dao = new TextSearchDao(this.SearchDataPath))
            {
                // A null id passes null as the note filter, and otherwise the string form of
                // id.Value is passed. In each hit, Key1 is the note, Key2 the page and Key3 the
                // object, typed here as Pen.
                Collection<ObjectId> pen = new Collection<ObjectId>(
                    dao.SearchInkAnalysis(
                            word,
                            (id == null ? null : id.Value.ToString()),
                            null)
                    .Select(
                        x => new ObjectId(
                            new PageId(
                                new NoteId(x.Key1),
                                x.Key2),
                                ObjectTypes.Pen,
                                x.Key3))
                    .ToList());
                // Each Concat builds a new collection, so pen hits come first, followed by text
                // hits, with no duplicates removed.
                data = new Collection<ObjectId>(data.Concat(pen).ToList());
                // This search uses the same filter and key layout as the ink search, but its
                // objects are typed as Text.
                Collection<ObjectId> text = new Collection<ObjectId>(
                    dao.SearchTextInput(
                            word,
                            (id == null ? null : id.Value.ToString()),
                            null)
                    .Select(
                        x => new ObjectId(
                            new PageId(
                                new NoteId(x.Key1),
                                x.Key2),
                                ObjectTypes.Text,
                                x.Key3))
                    .ToList());
                data = new Collection<ObjectId>(data.Concat(text).ToList());
            }
            return data;
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートコントロールを登録する
        /// </summary>
        /// <param name="id">ノートID</param>
        /// <param name="note">登録するノートコントロール</param>
        ////////////////////////////////////////////////////////////
        public static void RegistNoteControl(NoteId id, INoteOperator note)
        {
            // The first control registered for an id is kept. A later registration with an equal
            // id under the ID comparer is ignored, not replaced.
            if (!notes.ContainsKey(id)) { notes.Add(id, note); }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// ノートコントロールを削除する
        /// </summary>
        /// <param name="id">ノートID</param>
        ////////////////////////////////////////////////////////////
        public static void RemoveNoteControl(NoteId id)
        {
            // Removing an id with no registered control does nothing.
            if (notes.ContainsKey(id)) { notes.Remove(id); }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データの更新を通知する
        /// </summary>
        /// <param name="noteId">ノートID</param>
        /// <param name="isUndoable">Undo可能か？</param>
        ////////////////////////////////////////////////////////////
        public static void NoticeUpdate(string noteId, bool isUndoable = true)
        {
            // The string is wrapped in a new NoteId and matched through the ID comparer. A note
            // with no registered control gets no notice.
            NoteId id = new NoteId(noteId);
            if (notes.ContainsKey(id))
            {
                notes[id].NoticeUpdate(isUndoable);
            }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースを新規に作成
        /// </summary>
        ////////////////////////////////////////////////////////////
        public void CreateAppDatabase()
        {
            // Only the note database is created here; the search database is left as it is.
            DataUtility.CreateAppDatabase(AppDataPath);
        }  

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースを削除する
        /// </summary>
        ////////////////////////////////////////////////////////////
        public void DeleteAppDatabase()
        {
            // Only the file at AppDataPath is deleted; the ".bak" backup and the search database
            // are untouched.
            DataUtility.DeleteFile(AppDataPath);
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースの存在を確認する
        /// </summary>
        /// <returns>存在するか</returns>
        ////////////////////////////////////////////////////////////
        public bool ExistsAppDatabase()
        {
            // Only the note database file is checked, not the backup or the search database.
            return System.IO.File.Exists(AppDataPath);
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースのバックアップを作成
        /// </summary>
        /// <returns>作成の成否</returns>
        ////////////////////////////////////////////////////////////
        public bool BackupAppDatabase()
        {
            try
            {
                // File.Move throws if the destination exists, so a leftover ".bak" makes the
                // backup return false. After a successful move, no file remains at AppDataPath
                // until CreateAppDatabase or RestoreAppDatabase runs.
                System.IO.File.Move(AppDataPath, AppDataPath + ".bak");

                return true;
            }
            catch
            {
                // Any exception, including a missing source file, is reported only as false.
                return false;
            }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースのバックアップを削除
        /// </summary>
        /// <returns>削除の成否</returns>
        ////////////////////////////////////////////////////////////
        public bool DeleteBackupAppDatabase()
        {
            try
            {
                // The result is false only when DataUtility.DeleteFile throws.
                DataUtility.DeleteFile(AppDataPath + ".bak");

                return true;
            }
            catch
            {
                return false;
            }
        }

        ////////////////////////////////////////////////////////////
        /// <summary>
        /// データベースをバックアップから復元
        /// </summary>
        /// <returns>作成の成否</returns>
        ////////////////////////////////////////////////////////////
        public bool RestoreAppDatabase()
        {
            try
            {
                // The move fails and returns false if a file already exists at AppDataPath. A
                // database created after the backup must be deleted with DeleteAppDatabase before
                // restoring.
                System.IO.File.Move(AppDataPath + ".bak", AppDataPath);

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
