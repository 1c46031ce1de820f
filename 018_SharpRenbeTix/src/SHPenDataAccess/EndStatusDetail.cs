/*
 * Maps end-status rows between the database and the EndStatusCode and EndStatusList values.
 * Selector lists the columns in the order of their SQL definitions in Colums. The IDataRecord
 * constructor reads a row by column name, and ToDb turns the entity back into a column-keyed map
 * for DAO queries, storing the user data as bytes and the removed flag as 1 or 0. The static
 * helpers build an EndStatusCode from an entity and drop duplicate UUIDs from a list.
 */
using ProtoBuf;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// 終端ステータス詳細テーブルのエンティティクラスです。
    /// </summary>
    [Serializable]
    internal class EndStatusDetail : BaseEntity
    {
        /// <summary>
        /// Member names are the column names; the DAO's reads, counts and updates filter on removed
        /// = 0.
        /// </summary>
        public enum Selector
        {
            status_id,        // ステータス識別子
            user_data,        // ユーザデータ(セッションIDマップ？)
            card_uid,         // 対象を特定するためのユーザデータ
            removed,          // 削除するしない(0/1)
            tenant_id,        // テナントID
        }

        // 列名・属性の配列
        // 追加する場合、ENUM と同じ順番で設定する
        public static readonly string[] Colums = new string[]
        {
            /* "列名 属性", */
            Selector.status_id +  " text primary key",
            Selector.user_data + " text not null",
            Selector.card_uid + " text not null",
            Selector.removed + " int default 0",
            Selector.tenant_id + " text not null default '" + AccessPenCommon.DEFAULT_TENANT_ID + "'",
        };

        /// <summary>
        /// Must match EndStatusDetailDao.TABLE_NAME.
        /// </summary>
        public const string TableName = "end_status_table";

        public string StatusId { get; set; }

        /// <summary>
        /// 終端ステータスのUUID
        /// </summary>
        public string Uuid
        {
            // Uuid is an alias, so reading or writing it uses StatusId and the two always agree.
            set { StatusId = value; }
            get { return StatusId; }
        }
        public UserDataMap UserData { get; set; }
        public string CardUid { get; set; }

        /// <summary>
        /// 終端ステータスを複数保持したコレクションから
        /// 重複する終端ステータスを削除する
        /// </summary>
        /// <param name="list">終端ステータスのコレクション</param>
        /// <returns>重複を除いた終端ステータスのコレクション</returns>
        public static EndStatusList RemoveOverlaps(EndStatusList list)
        {
            // 深いコピーなのでUUIDを見て削除する
            List<EndStatusCode> similars = new List<EndStatusCode>();
            // Holds every UUID already handled, so later entries with the same UUID are skipped.
            List<string> CheckedUUIDs = new List<string>();

            // Example: UUIDs A, B, A, C give A, B, C, keeping the first entry of each UUID in its
            // original order.
            for (int i = 0; i < list.Count; i++)
            {
                EndStatusCode src = list[i];

                if (CheckedUUIDs.Contains(src.Uuid))
                { continue; }

                // Collects every entry whose UUID equals the current one, and all of them are
                // marked as checked at once.
                List<string> SimilarUUIDs = list.Where(x => src.Uuid.Equals(x.Uuid)).Select(y => y.Uuid).ToList();
                foreach (string uuid in SimilarUUIDs)
                {
                    CheckedUUIDs.Add(uuid);
                }

                similars.Add(src);
            }

            // A new EndStatusList is returned; the input list is not modified.
            EndStatusList dstList = new EndStatusList();
            dstList.AddRange(similars);
            return dstList;
        }
        /// <summary>
        /// 詳細終端ステータステーブルに格納されているレコードを単一取得情報コレクション型にして
        /// 単一取得情報コレクションを戻す。
        /// </summary>
        /// <param name="data">終端ステータス詳細</param>
        /// <returns>単一取得情報</returns>
        public static EndStatusCode GetEndStatusCode(EndStatusDetail data)
        {
            // UserData must be non-null here, because both its UUID and its bytes are read.
            EndStatusCode result = new EndStatusCode(data.StatusId,
                                        data.UserData.UUID,
                                        data.ToString(),
                                        data.GetString(),
                                        data.UserData.getByteAllData() ?? null);
            return result;
        }


        /// <summary>
        /// 終端ステータス詳細テーブルのコンストラクタです。
        /// </summary>
        public EndStatusDetail()
        {
            StatusId = null;
            UserData = null;
        }

        /// <summary>
        /// 終端ステータス詳細テーブルのコンストラクタです。
        /// </summary>
        public EndStatusDetail(IDataRecord item, string directory)
            : this()
        {
            this.StatusId = GetText(item, Selector.status_id.ToString());
            // user_data is read as a blob and wrapped in a UserDataMap; ToDb writes it back
            // through getByteAllData.
            this.UserData = new UserDataMap(GetBlob(item, Selector.user_data.ToString()));
            this.CardUid = GetText(item, Selector.card_uid.ToString());
            // Any non-zero value in the removed column counts as removed.
            this.Removed = GetInt(item, Selector.removed.ToString()) != 0 ? true : false;
            this.TenantId = GetText(item, Selector.tenant_id.ToString());
        }

        /// <summary>
        /// このクラスを DBで使用する辞書に変換する
        /// </summary>
        /// <param name="keys">変換する項目の配列</param>
        /// <returns>DBで使用する辞書</returns>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            // UserData must be set before calling, because its bytes are taken for the user_data
            // column.
            var dic = new Dictionary<Selector, object>()
            {
                {Selector.status_id, this.StatusId},
                {Selector.user_data, this.UserData.getByteAllData()},
                {Selector.card_uid, this.CardUid},
                {Selector.removed, this.Removed? 1 : 0},
                {Selector.tenant_id, this.TenantId},
            };
            // PickDb receives the full map and the requested keys, which lets Update write a
            // subset of the columns.
            return this.PickDb(dic, keys);
        }
    }
}
