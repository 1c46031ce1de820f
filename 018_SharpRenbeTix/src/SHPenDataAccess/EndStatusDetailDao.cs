/*
 * Reads and writes the end-status table of one note database, with a one-entry cache in front of
 * single-row lookups. Writes build RequestQuery objects from EndStatusDetail maps and post them as
 * a ModifyMessage to AsyncDataController, so they return before the change is made. Reads go
 * synchronously through SyncDataController. Every write calls ClearCacheData first, so a later
 * Select(statusId) cannot return a cached row older than the queued change. Select, Count and
 * Update consider only rows whose removed column is 0.
 */
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    internal class EndStatusDetailDao : BaseDao
    {
        /// <summary>
        /// Must equal EndStatusDetail.TableName.
        /// </summary>
        private const string TABLE_NAME = "end_status_table";

        private string noteId;

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public EndStatusDetailDao(string noteId, string dataSource)
            : base(dataSource, 7)
        {
            this.noteId = noteId;
        }

        #region BaseDao

        /// <summary>
        /// BaseDao calls this for version conversion; it uses the same DataUtility routine as the
        /// bookmark DAO.
        /// </summary>
        protected override void Compatible(long previous, long current)
        {
            DataUtility.CompatibleNoteData(DatabasePath, previous, current);
        }

        #endregion

        #region CRUD

        public void Create(bool isUpdate = false)
        {
            // テーブルの作成
            string createQuery = GetCreateQuery(noteId, DatabasePath, TABLE_NAME, EndStatusDetail.Colums, false);
            // Runs synchronously, unlike the queued writes below.
            SyncDataController.Create(DatabasePath, createQuery);
        }

        public void Insert(EndStatusDetail data)
        {
            // The cache is dropped before queueing, so a cached lookup cannot hide the new row.
            ClearCacheData();
            // 辞書の作成
            var insertObj = data.ToDb();

            // Queryの作成
            Collection<RequestQuery> querys = new Collection<RequestQuery>();

            querys.Add(GetInsertQuery(TABLE_NAME, insertObj));
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
        }

        public void Update(EndStatusDetail data, params EndStatusDetail.Selector[] selectors)
        {
            ClearCacheData();

            // 辞書の作成
            var updateObj = data.ToDb(selectors);
            // 検索条件
            var conditions = new Dictionary<string, object>()
            {
                {EndStatusDetail.Selector.status_id.ToString(), data.StatusId},
                {EndStatusDetail.Selector.removed.ToString(), 0},
            };
            // Queryの作成
            Collection<RequestQuery> querys = new Collection<RequestQuery>();
            // The conditions match the status id and removed = 0, so a row flagged as removed is
            // left unchanged; only the columns in selectors are set.
            querys.Add(GetUpdateQuery(TABLE_NAME, updateObj, conditions));
            // 非同期で処理
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
        }

        public Collection<EndStatusDetail> Select()
        {
            // Enum.GetNames returns the members in declaration order, which is also the column
            // order of Colums.
            string[] tableColumns = Enum.GetNames(typeof(EndStatusDetail.Selector));
            // Only rows not flagged as removed are returned; this method neither uses nor fills
            // the cache.
            Dictionary<string, object> conditions = new Dictionary<string, object>()
            {
                {EndStatusDetail.Selector.removed.ToString(), 0},
            };

            Collection<EndStatusDetail> list = new Collection<EndStatusDetail>();
            using (SyncDataController dataController = new SyncDataController(DatabasePath))
            {
                RequestQuery requestQuery = GetReadQuery(TABLE_NAME, tableColumns, conditions);
                IEnumerable<IDataRecord> readers = dataController.DataReader(requestQuery.Query, requestQuery.Condition);
                var noteDirectory = DatabaseDirectory;
                foreach (IDataRecord reader in readers)
                {
                    list.Add(new EndStatusDetail(reader, noteDirectory));
                }
            }
            return list;
        }

        public EndStatusDetail Select(string statusId)
        {
            string[] tableColumns = Enum.GetNames(typeof(EndStatusDetail.Selector));
            Dictionary<string, object> conditions = new Dictionary<string, object>()
            {
                {EndStatusDetail.Selector.status_id.ToString(), statusId},
                {EndStatusDetail.Selector.removed.ToString(), 0},
            };

            EndStatusDetail data = null;
            // A hit needs both the note id and the status id to match the cached keys, and a
            // cached record must exist.
            if (IsHitCache(noteId, statusId))
            {
                // Filters the cached collection on StatusId and takes the first match, or null
                // when nothing matches.
                data = new Collection<EndStatusDetail>(LoadCacheData().Where(x => statusId.Equals(x.StatusId)).ToList()).FirstOrDefault();
            }
            else
            {
                using (SyncDataController dataController = new SyncDataController(DatabasePath))
                {
                    RequestQuery requestQuery = GetReadQuery(TABLE_NAME, tableColumns, conditions);
                    // Only the first matching record is used; when there is none, data stays null
                    // and null is returned.
                    IDataRecord reader = dataController.DataReader(requestQuery.Query, requestQuery.Condition).FirstOrDefault();
                    if (reader != null)
                    {
                        data = new EndStatusDetail(reader, base.DatabaseDirectory);
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// 終端があるか判定する
        /// </summary>
        /// <param name="statusId">IDで検索、設定がない場合は0以上のカウントを返す</param>
        /// <returns>だめ時0以上</returns>
        public long Count(string statusId)
        {
            var conditions = new Dictionary<string, object>()
            {
                {EndStatusDetail.Selector.status_id.ToString(), statusId},
                {EndStatusDetail.Selector.removed.ToString(), 0},
            };

            RequestQuery requestQuery = GetCountQuery(TABLE_NAME, conditions);
            // The scalar is cast to long, so the method returns the number of matching rows not
            // flagged as removed; 0 means no such end status exists.
            return (long)SyncDataController.Scalar(DatabasePath, requestQuery.Query, requestQuery.Condition);
        }

        /// <summary>
        /// 終端ステータスデータを消す
        /// </summary>
        /// <param name="statusId">IDで検索、設定がない場合は全て削除</param>
        public void Delete(string statusId = null)
        {
            ClearCacheData();

            // 検索条件
            var conditions = new Dictionary<string, object>() { };
            // A null, empty or whitespace-only id adds no condition. Unlike the reads, no removed
            // condition is added either, so rows flagged as removed are matched too.
            if (!string.IsNullOrWhiteSpace(statusId))
            {
                conditions.Add(EndStatusDetail.Selector.status_id.ToString(), statusId);
            }

            Collection<RequestQuery> querys = new Collection<RequestQuery>();
            querys.Add(GetDeleteQuery(TABLE_NAME, conditions));

            // 非同期で処理
            AsyncDataController.PostMessage(new ModifyMessage(noteId, DatabasePath, querys));
        }

        #endregion CRUD

        #region キャッシュ処理

        /// <summary>
        /// cacheKey1, cacheKey2 and cacheObjectRecord are inherited state that all four cache
        /// methods share.
        /// </summary>
        protected bool IsHitCache(string noteId, string statusId)
        {
            bool result = false;
            // noteIdの一致を確認
            if (noteId.Equals(cacheKey1)
                // statusIdの一致を確認
                && statusId.Equals(cacheKey2)
                // キャッシュに情報があるか確認
                && cacheObjectRecord != null)
            {
                result = true;
            }
            return result;
        }

        protected void SaveCacheData(string noteId, string statusId, Collection<EndStatusDetail> data)
        {
            // The previous collection is emptied in place before it is replaced, so any caller
            // still holding it sees it empty.
            if (cacheObjectRecord != null && cacheObjectRecord is Collection<EndStatusDetail>)
            {
                (cacheObjectRecord as Collection<EndStatusDetail>).Clear();
            }
            cacheKey1 = noteId;
            cacheKey2 = statusId;
            cacheObjectRecord = data;
        }

        protected void ClearCacheData()
        {
            // Keys and record are reset only when the record is a Collection<EndStatusDetail>; a
            // record of any other type is left as it is.
            if (cacheObjectRecord != null && cacheObjectRecord is Collection<EndStatusDetail>)
            {
                (cacheObjectRecord as Collection<EndStatusDetail>).Clear();
                cacheKey1 = null;
                cacheKey2 = null;
                cacheObjectRecord = null;
            }
        }

        protected Collection<EndStatusDetail> LoadCacheData()
        {
            Collection<EndStatusDetail> data = null;
            // Returns null when nothing is cached or the cached object is of another type.
            if (cacheObjectRecord != null && cacheObjectRecord is Collection<EndStatusDetail>)
            {
                data = cacheObjectRecord as Collection<EndStatusDetail>;
            }
            return data;
        }

        #endregion キャッシュ処理
    }
}
