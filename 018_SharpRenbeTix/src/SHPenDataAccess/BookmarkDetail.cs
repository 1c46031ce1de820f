/*
 * Maps one bookmark row between its database form and the BookmarkData value used elsewhere.
 * Selector names the columns, and Colums gives their SQL definitions in the same order. ToDb turns
 * the properties into a column-keyed map for the DAO's insert and update queries. Rows come back
 * through the IDataRecord constructor, and GetData converts the entity back to BookmarkData. The
 * BookmarkData constructor checks its input before copying anything.
 */
using Sharp.RenbeTix.SHPenData;
using System;
using System.Collections.Generic;
using System.Data;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// ブックマーク詳細テーブルのエンティティクラスです。
    /// </summary>
    [Serializable]
    internal class BookmarkDetail : BaseEntity
    {
        /// <summary>
        /// Member names are used verbatim as column names (through ToString and Enum.GetNames), so
        /// renaming a member renames the column it reads and writes.
        /// </summary>
        public enum Selector
        {
            /// <summary>
            /// The integer primary key; Update and Delete in the DAO locate a row by this column.
            /// </summary>
            bookmark_index,     // ブックマークインデックス
            page_id,            // ページ識別子
            page_x,             // X座標
            page_y,             // Y座標
            page_scale,         // 拡大率
        }

        // 列名・属性の配列
        // 追加する場合、ENUM と同じ順番で設定する
        public static readonly string[] Colums = new string[]
        {
            /* "列名 属性", */
            Selector.bookmark_index + " integer primary key",
            Selector.page_id +  " text not null",
            Selector.page_x +  " integer not null",
            Selector.page_y +  " integer not null",
            Selector.page_scale +  " real not null",
        };

        // テーブル名
        public const string TableName = "bookmark_table";

        /// <summary>
        /// ブックマークのリスト内でのインデックスです
        /// </summary>
        public int BookmarkIndex { get; set; }

        /// <summary>
        /// ページ番号オブジェクト
        /// </summary>
        public string PageId { get; set; }

        /// <summary>
        /// このブックマークの表示元のX方向(左上原点).
        /// </summary>
        public long PageX { get; set; }

        /// <summary>
        /// このブックマークの表示元のY方向(左上原点).
        /// </summary>
        public long PageY { get; set; }

        /// <summary>
        /// 拡大率
        /// ブックマークページを拡大して表示した際の拡大率
        /// 等倍=1
        /// </summary>
        public double PageScale { get; set; }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public BookmarkDetail()
        {
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="data">ブックマーク情報</param>
        public BookmarkDetail(BookmarkData data)
            : this()
        {
            // IsErrorParam rejects a null PageID or a PageScale of exactly 0; either case throws a
            // Parameter SHPenException before any property is set.
            if (IsErrorParam(data))
            {
                throw new ElnoVo.SHPenException(ElnoVo.SHPenException.Errors.Parameter);
            }

            this.BookmarkIndex = data.Position;
            // PageID is kept in its string form, matching the not-null text column page_id, which
            // the null check above protects.
            this.PageId = data.PageID.ToString();
            // The casts to long match the integer page_x and page_y columns.
            this.PageX = (long)data.PageX;
            this.PageY = (long)data.PageY;
            this.PageScale = data.PageScale;
        }

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        /// <param name="item">テーブルのレコード</param>
        /// <param name="directory">データベースのフォルダ</param>
        public BookmarkDetail(IDataRecord item, string directory)
            : this()
        {
            // Each column is read by its Selector name, so the result does not depend on the
            // column order in the query.
            this.BookmarkIndex = GetInt(item, Selector.bookmark_index.ToString());
            this.PageId = GetText(item, Selector.page_id.ToString());
            this.PageX = GetLong(item, Selector.page_x.ToString());
            this.PageY = GetLong(item, Selector.page_y.ToString());
            this.PageScale = GetDouble(item, Selector.page_scale.ToString());
        }

        /// <summary>
        /// このクラスを DBで使用する辞書に変換する
        /// </summary>
        /// <param name="keys">変換する項目の配列</param>
        /// <returns>DBで使用する辞書</returns>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            // Every column goes into the map; PickDb receives it together with the requested keys,
            // which is how Update sends only the selected columns.
            var dic = new Dictionary<Selector, object>()
            {
                {Selector.bookmark_index, this.BookmarkIndex},
                {Selector.page_id, this.PageId},
                {Selector.page_x, this.PageX},
                {Selector.page_y, this.PageY},
                {Selector.page_scale, this.PageScale},
            };
            return this.PickDb(dic, keys);
        }

        /// <summary>
        /// このクラスを ブックマークデータ に変換する
        /// </summary>
        public BookmarkData GetData()
        {
            // All five values are passed on, with PageId still in text form.
            var data = new BookmarkData(this.BookmarkIndex, this.PageId, this.PageX, this.PageY, this.PageScale);
            return data;
        }

        /// <summary>
        /// 指定された引数に間違いないかどうかを判定します。
        /// </summary>
        /// <param name="data">判定対象のブックマーク情報</param>
        /// <returns>trueの場合は引数に異常があることを示し、falseの場合は引数に異常がないことを示します。</returns>
        private bool IsErrorParam(BookmarkData data)
        {
            // パラメータチェック
            if (data.PageID == null)
            {
                return true;
            }
            // Only exactly 0 is rejected here; a negative scale passes this check.
            if (data.PageScale == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Columnのキー名の配列を取得する
        /// </summary>
        /// <returns>Columnのキー名の配列</returns>
        public static string[] GetNames()
        {
            List<string> list = new List<string>();
            // Enum.GetNames returns the members in value order, here the declaration order, which
            // matches Colums, so Select reads the same columns that Create defines.
            list.AddRange(Enum.GetNames(typeof(Selector)));
            return list.ToArray();
        }
    }
}
