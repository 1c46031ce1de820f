/*
 * Represents one row of the search table, which holds text for a stored item under three match
 * keys (note, page and object ids according to the member comments) plus a sub-type. One
 * constructor is used to register new text, and another reads a record back without the id.
 * Sentence stores the raw text but returns it through Ngram.Sentence on each read. Words is built
 * from that result with Ngram.conv, so ToDb writes both the text and its converted form from a
 * single field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;

using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData.Types;

namespace Sharp.RenbeTix.SHPenDataAccess
{
    /// <summary>
    /// 手書き文字認識データ認識テーブル
    /// </summary>
    [Serializable]
    internal class TextSearch : BaseEntity
    {
        /// <summary>
        /// テキストサーチテーブル
        /// </summary>
        public const string TableName = "searchtable";
        /// <summary>
        /// 取得列
        /// </summary>
        public static readonly string[] Colums = new string[] {
            TextSearch.Selector.id.ToString() + " integer primary key autoincrement",
            TextSearch.Selector.type.ToString() + " integer not null",
            TextSearch.Selector.key1.ToString() + " text",
            TextSearch.Selector.key2.ToString() + " text",
            TextSearch.Selector.key3.ToString() + " text",
            TextSearch.Selector.sentence.ToString() + " integer",
            TextSearch.Selector.words.ToString() + " integer"
        };

        /// <summary>
        /// 列挙子
        /// </summary>
        public enum Selector
        {
            /// <summary>
            /// ID
            /// </summary>
            id,
             /// <summary>
            /// 文字認識特有のサブ種別
            /// </summary>
           type,
            /// <summary>
            /// 照合キー１（NoteId）
            /// </summary>
           key1,
            /// <summary>
            /// 照合キー２（PageId）
            /// </summary>
           key2,
             /// <summary>
            /// 照合キー３（ObjectId）
            /// </summary>
           key3,
             /// <summary>
            /// 認識文字データ（原本）
            /// </summary>
            sentence,
             /// <summary>
            /// 認識文字データ（N-gram適用）
            /// </summary>
            words
        }

        /// <summary>
        /// サブ種別を取得・設定
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 照合キー１（NoteId）を取得・設定
        /// </summary>
        public string Key1 { get; set; }

        /// <summary>
        /// 照合キー２（PageId）を取得・設定
        /// </summary>
        public string Key2 { get; set; }

        /// <summary>
        /// 照合キー３（ObjectId）を取得・設定
        /// </summary>
        public string Key3 { get; set; }

        /// <summary>
        /// Starts empty, so Sentence and Words have text to work on even before a value is
        /// assigned.
        /// </summary>
        private string sentence = String.Empty;
        /// <summary>
        /// 認識文字データ（原本）を取得・設定
        /// </summary>
        public string Sentence { get { return Ngram.Sentence(this.sentence); } set { this.sentence = value; } }

        /// <summary>
        /// 認識文字データ（N-gram）を取得
        /// </summary>
        private string Words { get { return Ngram.conv(this.Sentence + "\t"); } }

        /// <summary>
        /// テキストサーチ情報の登録コンストラクタ
        /// </summary>
        /// <param name="type">サブ種別</param>
        /// <param name="key1">照合キー１（NoteId）</param>
        /// <param name="key2">照合キー２（PageId）</param>
        /// <param name="key3">照合キー３（ObjectId）</param>
        /// <param name="sentence">認識文字データ（原本）</param>
        public TextSearch(int type, string key1, string key2, string key3, string sentence)
        {
            this.Type = type;
            this.Key1 = key1;
            this.Key2 = key2;
            this.Key3 = key3;
            // The setter stores the value as given; Ngram.Sentence is applied only when the
            // property is read.
            this.Sentence = sentence;
        }

        /// <summary>
        /// テキストサーチ情報の検索コンストラクタ
        /// </summary>
        /// <param name="item">文字認識情報１件分のデータセット</param>
        public TextSearch(IDataRecord item)
        {
            // The id column is not read, so an entity built from a record does not carry its row
            // id.
            this.Type = this.GetInt(item, Selector.type.ToString());
            this.Key1 = this.GetText(item, Selector.key1.ToString());
            this.Key2 = this.GetText(item, Selector.key2.ToString());
            this.Key3 = this.GetText(item, Selector.key3.ToString());
            this.Sentence = this.GetText(item, Selector.sentence.ToString());
        }

        /// <summary>
        /// DB登録用のデータを作成
        /// </summary>
        /// <param name="keys">キー</param>
        /// <returns>登録データ</returns>
        public Dictionary<string, object> ToDb(Selector[] keys = null)
        {
            // There is no id entry, so the autoincrement key is assigned by the database on
            // insert, and the words entry is always derived from the current Sentence.
            var values = new Dictionary<Selector, object>()
            { 
                { Selector.type, this.Type },
                { Selector.key1, this.Key1 },
                { Selector.key2, this.Key2 },
                { Selector.key3, this.Key3 },
                { Selector.sentence, this.Sentence },
                { Selector.words, this.Words }
            };
            // The keys are passed to PickDb to choose which entries are returned.
            var results = this.PickDb(values, keys);
            return results;
        }
    }
}
