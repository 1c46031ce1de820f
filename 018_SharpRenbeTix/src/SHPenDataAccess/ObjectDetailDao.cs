/*
 * Manages the object table inside the database of one note, whose id is stored at construction and
 * attached to every ModifyMessage sent from here. Create builds the table and, unless isUpdate is
 * true, adds indexes on object_id and page_id, the columns the reads filter on. Insert, Update and
 * Delete post their queries to AsyncDataController, while UpdateSync runs the same update message
 * directly. Delete can instead append its query to a caller's list so it can go out in one batch.
 * The reads filter by page, object, group or type, always with removed = 0, and build each
 * ObjectDetail with DatabaseDirectory; Count uses its own count-query builder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections.ObjectModel;
using System.Linq;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// オブジェクトデータDao
    /// </summary>
    internal class ObjectDetailDao : BaseDao
    {
        /// <summary>
        /// バージョンアップ
        /// </summary>
        /// <param name="previous">旧バージョン</param>
        /// <param name="current">現バージョン</param>
        protected override void Compatible(long previous, long current)
        {
            // Unlike NoteDetailDao, which uses CompatibleAppData, this DAO migrates through
            // DataUtility.CompatibleNoteData.
            DataUtility.CompatibleNoteData(DatabasePath, previous, current);
        }

        /// <summary>
        /// ノートID
        /// </summary>
        private string noteId;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="noteId">ノートId</param>
        /// <param name="dataSource">データフォルダ</param>
        public ObjectDetailDao(string noteId, string dataSource)
            : base(dataSource)
        {
            // This id is passed to GetCreateQuery and to every ModifyMessage this DAO creates.
            this.noteId = noteId;
        }


        /// <summary>
        /// objectテーブルの作成
        /// </summary>
        public void Create(bool isUpdate = false)
        {
            // The note id is passed as the first argument, which NoteDetailDao leaves empty.
            var createSchemeQuery = GetCreateQuery(this.noteId, this.DatabasePath, ObjectDetail.TableName, ObjectDetail.Colums, false);

            Collection<string> indexQueries = null;
            // When isUpdate is true, indexQueries stays null and only the table query is passed
            // on.
            if (!isUpdate)
            {
                // Index names and columns come from the Selector enum names, e.g. "create index
                // idx_page_id on <table>(page_id)" with the table name from
                // ObjectDetail.TableName.
                indexQueries = new Collection<string>()
                {
                    "create index idx_object_id on " + ObjectDetail.TableName + "(" + ObjectDetail.Selector.object_id + ")",
                    "create index idx_page_id on " + ObjectDetail.TableName + "(" + ObjectDetail.Selector.page_id + ")"
                };
            }
            SyncDataController.Create(this.DatabasePath, createSchemeQuery, indexQueries);
        }

        /// <summary>
        /// オブジェクト登録
        /// </summary>
        /// <param name="data">オブジェクトデータ</param>
        /// <param name="notification">通知</param>
        public void Insert(ObjectDetail data, INotifiable notification = null)
        {
            var values = data.ToDb();
            var querys = new Collection<RequestQuery>();
            // The optional notification is attached to the insert query itself.
            querys.Add(GetInsertQuery(ObjectDetail.TableName, values, notification));
            AsyncDataController.PostMessage(
                new ModifyMessage(this.noteId, this.DatabasePath, querys));
        }

        /// <summary>
        /// 登録クエリを返す
        /// </summary>
        /// <param name="data">オブジェクトデータ</param>
        /// <param name="notification">notify</param>
        /// <returns>登録クエリ</returns>
        public static RequestQuery GetInsertRequest(ObjectDetail data, INotifiable notification = null)
        {
            // Builds the same insert query as Insert but returns it unsent, so the caller can put
            // it in its own list.
            var values = data.ToDb();
            var where = new Dictionary<string, object>();
            return GetInsertQuery(ObjectDetail.TableName, values, notification);
        }

        /// <summary>
        /// オブジェクトデータの更新
        /// </summary>
        /// <param name="data">オブジェクトデータ</param>
        /// <param name="selectors">更新対象データを絞込み</param>
        public void Update(ObjectDetail data, params ObjectDetail.Selector[] selectors)
        {
            // The update is only posted; the call returns without waiting for it to run.
            AsyncDataController.PostMessage(GetUpdateMessage(data, selectors));
        }
        /// <summary>
        /// オブジェクトデータの同期更新
        /// </summary>
        /// <param name="data">オブジェクトデータ</param>
        /// <param name="selectors">更新対象データを絞込み</param>
        public void UpdateSync(ObjectDetail data, ObjectDetail.Selector[] selectors)
        {
            // Builds the same message that Update posts, but runs it on the calling thread.
            var message = GetUpdateMessage(data, selectors);

            try
            {
                message.Run();
            }
            catch (Exception ex)
            {
                // Any exception from Run goes to SHPenException.Get and is not rethrown here, so
                // the caller sees no exception from this method.
                SHPenException.Get(ex);
            }
        }

        /// <summary>
        /// Shared by Update and UpdateSync: the selectors choose the columns written, and the where
        /// clause picks the row by data.ObjectId.
        /// </summary>
        private ModifyMessage GetUpdateMessage(ObjectDetail data, ObjectDetail.Selector[] selectors)
        {
            var values = data.ToDb(selectors);
            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.object_id.ToString(), data.ObjectId);

            var querys = new Collection<RequestQuery>();
            querys.Add(GetUpdateQuery(ObjectDetail.TableName, values, where, null));

            return new ModifyMessage(noteId, this.DatabasePath, querys);
        }

        /// <summary>
        /// 削除されていないデータをページIDより取得する
        /// </summary>  
        /// <param name="pageId">ページID</param>
        /// <returns>削除されていないオブジェクトデータ</returns>
        public Collection<ObjectDetail> Select(string pageId)
        {
            // Column names are the ObjectDetail.Selector enum names, so those names must match the
            // table columns.
            string[] columns = Enum.GetNames(typeof(ObjectDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
            where.Add(ObjectDetail.Selector.removed.ToString(), 0); //未削除データのみ

            Collection<ObjectDetail> results = null;

            results = new Collection<ObjectDetail>();

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(ObjectDetail.TableName, columns, where);

                // The directory is read once and passed to every ObjectDetail built in the loop.
                var directory = this.DatabaseDirectory;
                foreach (var item in accessor.DataReader(query.Query, query.Condition))
                {

                    var details = new ObjectDetail(item, directory);


                    results.Add(details);
                }
            }

            // Returns an empty collection, not null, when the page has no undeleted objects.
            return results;
        }

        /// <summary>
        /// objectIdのデータをページIDより取得する
        /// </summary>
        /// <param name="pageId">ページID</param>
        /// <param name="objectId">オブジェクトID</param>
        /// <returns>削除されていないオブジェクトデータ1件</returns>
        public ObjectDetail Select(string pageId, string objectId)
        {
            string[] columns = Enum.GetNames(typeof(ObjectDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
            where.Add(ObjectDetail.Selector.object_id.ToString(), objectId);
            where.Add(ObjectDetail.Selector.removed.ToString(), (int)0); //未削除データのみ

            ObjectDetail results = null;

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(ObjectDetail.TableName, columns, where);
                // Only the first row for this page and object is used; null is returned when there
                // is none.
                var item = accessor.DataReader(query.Query, query.Condition).FirstOrDefault();

                if (item != null)
                {
                    results = new ObjectDetail(item, DatabaseDirectory);
                }
            }

            return results;
        }

        /// <summary>
        /// グループデータをページIDより取得する
        /// </summary>
        /// <param name="pageId">ページID</param>
        /// <param name="groupId">グループId</param>
        /// <returns>削除されていないオブジェクトデータ</returns>
        public Collection<ObjectDetail> SelectGroup(string pageId, string groupId)
        {
            // Same read as Select(pageId), with an added group_id condition.
            string[] columns = Enum.GetNames(typeof(ObjectDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
            where.Add(ObjectDetail.Selector.group_id.ToString(), groupId);
            where.Add(ObjectDetail.Selector.removed.ToString(), 0); //未削除データのみ

            Collection<ObjectDetail> results = null;
            results = new Collection<ObjectDetail>();

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(ObjectDetail.TableName, columns, where);

                var directory = this.DatabaseDirectory;
                foreach (var item in accessor.DataReader(query.Query, query.Condition))
                {

                    var details = new ObjectDetail(item, directory);


                    results.Add(details);
                }
            }

            return results;
        }

        /// <summary>
        /// 指定データをオブジェクトの種類より取得する
        /// </summary>
        /// <param name="type">オブジェクトの種類</param>
        /// <returns>削除されていないオブジェクトデータ</returns>
        public Collection<ObjectDetail> SelectType(int type)
        {
            // This filter has no page_id condition, so it matches objects of this type on any page
            // in the note's database.
            string[] columns = Enum.GetNames(typeof(ObjectDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.object_type.ToString(), type);
            where.Add(ObjectDetail.Selector.removed.ToString(), 0); //未削除データのみ

            Collection<ObjectDetail> results = null;
            results = new Collection<ObjectDetail>();

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(ObjectDetail.TableName, columns, where);

                var directory = this.DatabaseDirectory;
                foreach (var item in accessor.DataReader(query.Query, query.Condition))
                {

                    var details = new ObjectDetail(item, directory);


                    results.Add(details);
                }
            }

            return results;
        }

        /// <summary>
        /// 指定ページの削除されていないオブジェクト数を取得する
        /// </summary>
        /// <param name="pageId">ページID</param>
        /// <returns>データの登録数</returns>
        public long Count(string pageId)
        {
            var where = new Dictionary<string, object>();
            where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
            where.Add(ObjectDetail.Selector.removed.ToString(), 0); //未削除のみカウント

            // The condition dictionary is not empty, so GetPageIdCountQuery does not throw.
            var query = GetPageIdCountQuery(ObjectDetail.TableName, where);

            // The count runs at once, unlike the writes, which are posted as messages.
            return SyncDataController.Scalar(this.DatabasePath, query.Query, query.Condition);
        }

        /// <summary>
        /// オブジェクトデータの削除
        /// </summary>
        /// <param name="deleteNotify">削除通知</param>
        /// <param name="pageId">ページID（null：全件削除。それ以外は、指定ページのみ削除）</param>
        /// <param name="objectId">オブジェクトID（null：指定ページの全件削除。それ以外は、指定ページの指定オブジェクトを削除）</param>
        /// <param name="querys">クエリの追加先（null：即時に削除要求を送る）</param>
        public void Delete(INotifiable deleteNotify = null, string pageId = null, string objectId = null, Collection<RequestQuery> querys = null)
        {
            var where = new Dictionary<string, object>();
            // Example: pageId "p1" with no objectId deletes by page_id only; "p1" with "o1"
            // matches both; a blank pageId leaves where empty whatever objectId is, since objectId
            // is only checked inside this branch.
            if (!string.IsNullOrWhiteSpace(pageId))
            {
                if (string.IsNullOrWhiteSpace(objectId))
                {
                    where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
                }
                else
                {
                    where.Add(ObjectDetail.Selector.page_id.ToString(), pageId);
                    where.Add(ObjectDetail.Selector.object_id.ToString(), objectId);
                }
            }

            // With a caller list, the query is only appended and nothing is posted; the caller
            // must send that list.
            if (querys != null)
            {
                querys.Add(GetDeleteQuery(ObjectDetail.TableName, where, deleteNotify));
            }
            else
            {
                var qr = new Collection<RequestQuery>();
                qr.Add(GetDeleteQuery(ObjectDetail.TableName, where, deleteNotify));

                AsyncDataController.PostMessage(
                    new ModifyMessage(this.noteId, this.DatabasePath, qr));
            }
        }

        /// <summary>
        /// ページIDのカウント取得するクエリを返す
        /// </summary>
        /// <param name="table">テーブル名</param>
        /// <param name="whereParam">キー</param>
        /// <returns>要求クエリ</returns>
        protected static RequestQuery GetPageIdCountQuery(string table, Dictionary<string, object> whereParam = null)
        {
            // Null or empty conditions throw a Parameter error, so this builder never produces an
            // unconditioned count.
            if (whereParam == null || whereParam.Count == 0)
            {
                throw new SHPenException(SHPenException.Errors.Parameter);
            }

            // where 句の作成
            string where = "where " + string.Join(" and ", whereParam.Keys.Select(p => p + "=@w_" + p));

            // For keys page_id and removed this yields "select count(page_id) from <table> where
            // page_id=@w_page_id and removed=@w_removed"; every parameter name is the key with the
            // @w_ prefix.
            string query = string.Format("select count(page_id) from {0} {1}", table, where);

            // The condition dictionary goes out unchanged as the parameter source, so its keys
            // must equal the column names used in the where text.
            return new RequestQuery(Types.CommandTypes.Reader, query, whereParam, null, null);
        }
    }
}
