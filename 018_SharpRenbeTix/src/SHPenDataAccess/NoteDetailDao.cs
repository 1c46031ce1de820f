/*
 * Reads and writes rows of the note table in the database file at DatabasePath. Create builds the
 * table from NoteDetail.Colums. Insert, Update and Delete do not run SQL here: each wraps its
 * query in a ModifyMessage keyed by a note id and hands it to AsyncDataController. The two Select
 * overloads run at once through a SyncDataController, return only rows whose removed column is 0,
 * and turn each record into a NoteDetail.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData.Types;
using System.IO;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// ノートDao
    /// </summary>
    internal class NoteDetailDao : BaseDao
    {
        /// <summary>
        /// バージョンアップ
        /// </summary>
        /// <param name="previous">旧バージョン</param>
        /// <param name="current">現バージョン</param>
        protected override void Compatible(long previous, long current)
        {
            // Hands migration of this DAO's database file to DataUtility.CompatibleAppData,
            // passing the old and new version numbers.
            DataUtility.CompatibleAppData(DatabasePath, previous, current);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dataSource">データフォルダ</param>
        public NoteDetailDao(string dataSource)
            : base(dataSource, 6L)
        {
        }


        /// <summary>
        /// noteテーブルの作成
        /// </summary>
        public void Create()
        {
            // The first argument is an empty string here, whereas ObjectDetailDao passes its note
            // id in the same position.
            var createSchemeQuery = GetCreateQuery(string.Empty, this.DatabasePath, NoteDetail.TableName, NoteDetail.Colums, false);

            // Null is passed for the index statements, so no indexes are requested for the note
            // table.
            SyncDataController.Create(this.DatabasePath, createSchemeQuery, null);
        }

        /// <summary>
        /// ノートデータの登録
        /// </summary>
        /// <param name="data">ノートデータ</param>
        public void Insert(NoteDetail data)
        {
            // With no selectors, ToDb returns every column of the note.
            var values = data.ToDb();
            var querys = new Collection<RequestQuery>();
            querys.Add(GetInsertQuery(NoteDetail.TableName, values, null));
            // The message carries data.NoteId together with the path and the one-query list.
            AsyncDataController.PostMessage(
                new ModifyMessage(data.NoteId, this.DatabasePath, querys));
        }

        /// <summary>
        /// ノートデータの更新
        /// </summary>
        /// <param name="data">ノートデータ</param>
        /// <param name="selectors">更新対象データを絞込み</param>
        public void Update(NoteDetail data, params NoteDetail.Selector[] selectors)
        {
            var querys = new Collection<RequestQuery>();
            // The query comes from the public static GetUpdateRequest, so other code can build the
            // same update and batch it itself.
            querys.Add(GetUpdateRequest(data, selectors));
            UpdateRequest(querys, data.NoteId);
        }

        public static RequestQuery GetUpdateRequest(NoteDetail data, params NoteDetail.Selector[] selectors)
        {
            var values = data.ToDb(selectors);
            // The where clause has only note_id, so the update targets the row whose id equals
            // data.NoteId; the selectors limit which columns are written, not which rows.
            var where = new Dictionary<string, object>();
            where.Add(NoteDetail.Selector.note_id.ToString(), data.NoteId);

            return GetUpdateQuery(NoteDetail.TableName, values, where, null);           
        }
        /// <summary>
        /// 削除されていないノートデータを取得する
        /// </summary>  
        /// <returns>削除されていないノートデータ</returns>
        public Collection<NoteDetail> Select()
        {

            // The read columns are the Selector enum names, so each enum member must match a
            // column name in the table.
            string[] columns = Enum.GetNames(typeof(NoteDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(NoteDetail.Selector.removed.ToString(), 0);

            var results = new Collection<NoteDetail>();

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(NoteDetail.TableName, columns, where);

                // Every record is turned into a NoteDetail inside the using block, while the
                // accessor is still open.
                foreach (var item in accessor.DataReader(query.Query, query.Condition))
                {

                    results.Add(new NoteDetail(item));
                }
            }

            // If nothing matches, an empty collection is returned, never null.
            return results;
        }


        /// <summary>
        /// noteIdのデータをノートテーブルより取得する
        /// </summary>
        /// <param name="noteId">NoteId</param>
        /// <returns>noteIdのノートデータ</returns>
        public NoteDetail Select(string noteId)
        {
            string[] columns = Enum.GetNames(typeof(NoteDetail.Selector));

            var where = new Dictionary<string, object>();
            where.Add(NoteDetail.Selector.note_id.ToString(), noteId);
            where.Add(NoteDetail.Selector.removed.ToString(), (int)0); //未削除データのみ

            NoteDetail results = null;

            using (var accessor = new SyncDataController(this.DatabasePath))
            {
                var query = GetReadQuery(NoteDetail.TableName, columns, where);
                // Only the first matching record is used; any further rows with the same note_id
                // are ignored.
                var item = accessor.DataReader(query.Query, query.Condition).FirstOrDefault();

                if (item != null)
                {
                    results = new NoteDetail(item);
                }
            }

            // Null means there is no undeleted note with this id.
            return results;
        }

        /// <summary>
        /// ノートデータの削除
        /// </summary>
        /// <param name="noteId">ノートID（null：全件削除。それ以外は、指定ノートIDのデータを削除）</param>
        public void Delete(string noteId = null)
        {
            var where = new Dictionary<string, object>();
            // Null, empty and whitespace ids all leave where empty, so the delete has no note_id
            // condition; noteId is set to empty so the message still gets a non-null key.
            if (string.IsNullOrWhiteSpace(noteId))
            {
                noteId = string.Empty;
            }
            else
            {
                where.Add(NoteDetail.Selector.note_id.ToString(), noteId);
            }

            var querys = new Collection<RequestQuery>();
            querys.Add(GetDeleteQuery(NoteDetail.TableName, where, null));
            AsyncDataController.PostMessage(
                new ModifyMessage(noteId, this.DatabasePath, querys));
        }
    }
}
