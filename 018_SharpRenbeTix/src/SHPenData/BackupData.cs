/*
 * Plain serializable records for notes and their backups, plus two helpers. BookmarkData stores a
 * page ID with the view position and zoom to return to. BackUpNoteData stores a note's ID, name,
 * view date and thumbnail path. CompareNoteDataComparer treats two BackUpNoteData items as the
 * same note when their NoteID strings match, so duplicates can be removed in hash-based sets or
 * Distinct. UndoCollection holds the UndoData entries for one owner ID and reports their combined
 * size.
 */
using System;
using System.Windows.Media.Imaging;
using Sharp.RenbeTix.ElnoVo;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenUtility;

namespace Sharp.RenbeTix.SHPenData
{
    /// <summary>
    /// ブックマーク
    /// </summary>
    [Serializable]
    public class BookmarkData : DataDefinition
    {
        public int Position { get; set; }
        public string PageID { get; set; }
        public long PageX { get; set; }
        public long PageY { get; set; }
        public double PageScale { get; set; }

        /// <summary>
        /// ブックマーク
        /// </summary>
        /// <param name="position">ブックマーク順</param>
        /// <param name="pageID">PageID</param>
        /// <param name="pageX">表示位置のX座標</param>
        /// <param name="pageY">表示位置のY座標</param>
        /// <param name="pageScale">ズーム倍率</param>
        public BookmarkData(
            int position,
            string pageID,
            long pageX,
            long pageY,
            double pageScale)
        {
            this.Position = position;
            this.PageID = pageID;
            this.PageX = pageX;
            this.PageY = pageY;
            this.PageScale = pageScale;
        }
    }

	/// <summary>
	/// Undo,Redo情報を保持するコレクションクラスです。
	/// </summary>
	[Serializable()]
	class UndoCollection : System.Collections.ObjectModel.Collection<UndoData>
	{
		#region プロパティ

		/// <summary>
		/// オーナーです。
		/// </summary>
		public ID Owner { get; private set; }

		#endregion

		#region 新しいインスタンスを初期化する

		/// <summary>
		/// オーナーを指定して、新しいインスタンスを初期化します。
		/// </summary>
		public UndoCollection(ID owner)
		{
			// Owner is assigned only here because its setter is private, so it stays fixed for the
			// life of the collection.
			Owner = owner;
		}

		#endregion

		#region メソッド

		/// <summary>
		/// Disk使用量
		/// </summary>
		/// <returns></returns>
		public int GetMByte()
		{	//Disk使用量
			var result = 0;
			// Adds up the RequiredByte of every entry and passes the byte total to
			// MonitorManager.GetMByte for conversion. An empty collection passes 0.
			foreach (UndoData data in this) { result += data.RequiredByte; }
			return MonitorManager.GetMByte(result);
		}
		#endregion
	}

    /// <summary>
    /// メモアプリケーションで使うバックアップ
    /// </summary>
    [Serializable]
    public class BackUpNoteData
    {
        #region データ情報の入出力
        /// <summary>
        /// 定義ID
        /// </summary>
        public string NoteID;
        /// <summary>
        /// 定義名称
        /// </summary>
        public string NoteName;

        /// <summary>
        /// 更新日
        /// </summary>
        public Int64 ViewDate;
        /// <summary>
        /// プレビュの格納先パス
        /// </summary>
        public string NoteTubmnailPath;
        /// <summary>
        /// プレビュ画像
        /// </summary>
        public BitmapSource NoteTubmnail;

        /// <summary>
        /// 格納情報を初期化します。
        /// </summary>
        /// 
        /// <param name="noteId">定義ID</param>
        /// <param name="noteName">定義名称</param>
        /// <param name="tubmnailPath">プレビュの格納先パス</param>
        /// <param name="viewDate">更新日</param>
        /// 
        /// <returns></returns>
        public BackUpNoteData(
            string noteId,
            string noteName,
            string tubmnailPath,
            Int64 viewDate)
        {
            this.NoteID = noteId;
            this.NoteName = noteName;
            this.NoteTubmnailPath = tubmnailPath;
            this.ViewDate = viewDate;
        }

        /// <summary>
        /// Gives every string field an empty value instead of null, so CompareNoteDataComparer can
        /// call Equals and GetHashCode on NoteID. NoteTubmnail is left null.
        /// </summary>
        public BackUpNoteData()
        {
            this.NoteID = string.Empty;
            this.NoteName = string.Empty;
            this.ViewDate = 0;
            this.NoteTubmnailPath = string.Empty;
        }
        #endregion
    }

    /// <summary>
    /// バックアップ情報をIDで比較するクラス
    /// </summary>
    public class CompareNoteDataComparer
        : System.Collections.Generic.IEqualityComparer<BackUpNoteData>
    {
        #region IEqualityComparer<BackUp> メンバ

        /// <summary>
        /// Equalsメソッド
        /// </summary>
        /// <param name="x">比較A</param>
        /// <param name="y">比較B</param>
        /// <returns></returns>
        public bool Equals(BackUpNoteData x, BackUpNoteData y)
        {
            // Only NoteID is compared, by ordinal string equality, and name, date and thumbnail
            // are ignored. x.NoteID must not be null because its Equals method is called.
            return x.NoteID.Equals(y.NoteID);
        }

        /// <summary>
        /// ハッシュコードを取得します
        /// </summary>
        /// <param name="obj">比較対象</param>
        /// <returns></returns>
        public int GetHashCode(BackUpNoteData obj)
        {
            // Hashes the same NoteID that Equals compares, which keeps the rule that equal items
            // share a hash code.
            return obj.NoteID.GetHashCode();
        }
        #endregion

    }
}
