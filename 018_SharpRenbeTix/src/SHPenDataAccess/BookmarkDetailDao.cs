/*
 * Reads and writes the bookmark table of one note database. Insert, Update and Delete build
 * RequestQuery objects from BookmarkDetail maps and post them as a ModifyMessage to
 * AsyncDataController, so they return before the database has changed. Select reads synchronously
 * through SyncDataController and first creates the table if it is missing. The noteId given at
 * construction tags every queued message and the create query, and DatabasePath from BaseDao
 * locates the database file.
 */
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal class BookmarkDetailDao : BaseDao
    {
        /// <summary>
        /// Holds the same string as BookmarkDetail.TableName; the two must stay equal.
        /// </summary>
        private const string TABLE_NAME = "bookmark_table";

        private string noteId;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public BookmarkDetailDao(string noteId, string dataSource)
            : base(dataSource, 7)
        {
            this.noteId = noteId;
        }

        #region BaseDao

        /// <summary>
        /// BaseDao calls this to convert data from the stored version to the current one; the
        /// conversion itself is done by DataUtility.
        /// </summary>
        protected override void Compatible(long previous, long current)
        {
            DataUtility.CompatibleNoteData(DatabasePath, previous, current);
        }

        #endregion

        #region CRUD

        public void Create()
        {
            // テーブルの作成
            string createQuery = GetCreateQuery(noteId, DatabasePath, TABLE_NAME, BookmarkDetail.Colums);
            // Runs synchronously, unlike the queued writes below.
            SyncDataController.Create(DatabasePath, createQuery);
        }

        /// <summary>
        /// Always returns 0, because the insert has only been queued at that point; notification,
        /// when given, is passed into the insert query.
        /// </summary>
        public int Insert(BookmarkDetail data, INotifiable notification = null)
        {
            // 辞書の作成
            var insertObj = data.ToDb();
            // Queryの作成
            Collection<RequestQuery> querys = new Collection<RequestQuery>();
            querys.Add(GetInsertQuery(TABLE_NAME, insertObj, notification));
            // 非同期で処理
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
            return 0;
        }

        /// <summary>
        /// Only the columns in selectors are written, and the row is found by data.BookmarkIndex;
        /// for example selectors {page_scale} with index 3 change the scale of bookmark 3 alone.
        /// </summary>
        public void Update(BookmarkDetail data, BookmarkDetail.Selector[] selectors, INotifiable handleImage = null)
        {
            // 辞書の作成
            var updateObj = data.ToDb(selectors);
            // 検索条件
            var conditions = new Dictionary<string, object>()
            {
                {BookmarkDetail.Selector.bookmark_index.ToString(), data.BookmarkIndex},
            };
            // Queryの作成
            Collection<RequestQuery> querys = new Collection<RequestQuery>();
            querys.Add(GetUpdateQuery(TABLE_NAME, updateObj, conditions, handleImage));
            // 非同期で処理
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
        }

        /// <summary>
        /// 指定された列だけを更新する（通知先なし）
        /// </summary>
        public void Update(BookmarkDetail data, params BookmarkDetail.Selector[] selectors)
        {
            // The three-argument call resolves to the overload above, with no notification target.
            Update(data, selectors, null);
        }

        public Collection<BookmarkDetail> Select()
        {
            // Table がない場合にバージョンアップ処理で作っていなければ作る
            if (SyncDataController.TableExists(DatabasePath, TABLE_NAME) == 0)
            {
                Create();
            }

            string[] tableColumns = BookmarkDetail.GetNames();
            // The empty condition map puts no restriction on the rows read.
            Dictionary<string, object> conditions = new Dictionary<string, object>();

            Collection<BookmarkDetail> list = new Collection<BookmarkDetail>();
            using (SyncDataController dataController = new SyncDataController(DatabasePath))
            {
                RequestQuery requestQuery = GetReadQuery(TABLE_NAME, tableColumns, conditions);
                IEnumerable<IDataRecord> readers = dataController.DataReader(requestQuery.Query, requestQuery.Condition);
                // Read once outside the loop and handed to each entity constructor.
                var noteDirectory = DatabaseDirectory;
                foreach (IDataRecord reader in readers)
                {
                    list.Add(new BookmarkDetail(reader, noteDirectory));
                }
            }
            return list;
        }

        /// <summary>
        /// ブックマーク情報を削除する
        /// </summary>
        /// <param name="deleteNotify">削除の通知先</param>
        /// <param name="bookmarkIndex">削除対象のインデックス（−1の場合は何もしない）</param>
        /// <param name="querys">有ったらQueryを追加するだけ、無いならデフォルトの処理</param>
        public void Delete(INotifiable deleteNotify, int bookmarkIndex, Collection<RequestQuery> querys = null)
        {
            var updateObj = new Dictionary<string, object>() { };
            // -1 adds no index condition, but the delete query is still built and used with
            // whatever conditions remain, which here is none.
            if (-1 != bookmarkIndex)
            {
                updateObj.Add(BookmarkDetail.Selector.bookmark_index.ToString(), bookmarkIndex);
            }

            // With a caller-supplied collection the query is only appended, so the caller can post
            // it together with other queries in one message.
            if (querys != null)
            {
                querys.Add(GetDeleteQuery(TABLE_NAME, updateObj, deleteNotify));
            }
            else
            {
                Collection<RequestQuery> q = new Collection<RequestQuery>();
                q.Add(GetDeleteQuery(TABLE_NAME, updateObj, deleteNotify));
                // 非同期で処理
                AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, q));
            }
        }

        /// <summary>
        /// ブックマーク情報を削除する（通知先なし）
        /// </summary>
        /// <param name="pageId">指定した場合はそのページのブックマークだけが対象</param>
        /// <param name="bookmarkIndex">削除対象のインデックス（−1の場合は条件にしない）</param>
        /// <param name="pageIndex">ブックマークテーブルにページ番号の列はないため条件にしない</param>
        public void Delete(string pageId, int bookmarkIndex, int? pageIndex)
        {
            // Conditions combine: an index and a page id together restrict the delete to that
            // bookmark on that page.
            var updateObj = new Dictionary<string, object>() { };
            if (-1 != bookmarkIndex)
            {
                updateObj.Add(BookmarkDetail.Selector.bookmark_index.ToString(), bookmarkIndex);
            }
            if (pageId != null)
            {
                updateObj.Add(BookmarkDetail.Selector.page_id.ToString(), pageId);
            }
            Collection<RequestQuery> q = new Collection<RequestQuery>();
            // No notification target is passed for this delete.
            q.Add(GetDeleteQuery(TABLE_NAME, updateObj, null));
            // 非同期で処理
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, q));
        }

        #endregion CRUD
    }
}
