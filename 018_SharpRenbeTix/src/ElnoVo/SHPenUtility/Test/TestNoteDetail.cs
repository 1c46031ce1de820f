/*
 * Loads one note's stored details into plain properties for tests. The constructor resolves the
 * note's folder with TestUtility.GetNoteFolderPath, reads the matching row through NoteDetailDao,
 * closes the DAO, and only then hands the row to Set. Set copies each column and turns the stored
 * colour into a WPF Color. No static state is involved, so each instance is a separate snapshot of
 * the row as it was when the constructor ran.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;

namespace ElnoVo.SHPenUtility.Test
{
    /// <summary>
    /// 情報共通ノートデータクラス(テスト用)
    /// </summary>
    public class TestNoteDetail
    {
        #region プロパティ
        /// <summary>
        /// ノートID
        /// </summary>
        public NoteId NoteId { get; set; }

        /// <summary>
        /// ノート名
        /// </summary>
        public string NoteName { get; set; }

        /// <summary>
        /// ノート作成時のIndex番号
        /// </summary>
        public int NoteIndex { get; set; }

        /// <summary>
        /// データベースバージョン
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 編集区分
        /// </summary>
        public int Edited { get; set; }

        /// <summary>
        /// 削除区分
        /// </summary>
        public int Removed { get; set; }

        /// <summary>
        /// 取込ファイル区分(OriginalTypes)
        /// </summary>
        public int OriginalType { get; set; }

        /// <summary>
        /// 取込ファイル名(元ファイル名)
        /// </summary>
        public string OriginalFileName { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        public long CreateDate { get; set; }

        /// <summary>
        /// 参照日時
        /// </summary>
        public long ViewDate { get; set; }

        /// <summary>
        /// 更新日時
        /// </summary>
        public long UpdateDate { get; set; }

        /// <summary>
        /// 背景符号(BackTypes)
        /// </summary>
        public int PageDefaultBgType { get; set; }

        /// <summary>
        /// 白紙時の用紙の横幅
        /// </summary>
        public double PageDefaultWidth { get; set; }

        /// <summary>
        /// 白紙時の用紙の高さ
        /// </summary>
        public double PageDefaultHeight { get; set; }

        /// <summary>
        /// 白紙時のGの幅
        /// </summary>
        public double PageDefaultGridInterval { get; set; }

        /// <summary>
        /// 白紙時のGのスタイル
        /// </summary>
        public string PageDefaultGridDash { get; set; }

        /// <summary>
        /// 白紙時のペーパーの色
        /// </summary>
        public Color PageDefaultBgColor { get; set; }

        /// <summary>
        /// 地図画像時の原寸/拡大/縮小指示
        /// </summary>
        public int PageDefaultBgFitType { get; set; }

        /// <summary>
        /// 地図画像の画像ファイル名
        /// </summary>
        public string PageDefaultBgFileName { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// データベースからオブジェクトを構築し、また、データベースとの同期を取ります。
        /// </summary>
        /// <param name="id">ノートID</param>
        public TestNoteDetail(NoteId id)
        {
            // Declared outside the using block so the row is still reachable after the DAO has
            // been disposed.
            NoteDetail detail = null;
            // The DAO is opened on the folder of this one note. The using block closes it even if
            // Select throws, so no DAO is left open after construction.
            using (NoteDetailDao dao = new NoteDetailDao(TestUtility.GetNoteFolderPath(id)))
            {
                // The row is looked up by the string form of id.Value, not by the NoteId object
                // itself.
                detail = dao.Select(id.Value.ToString());
            }
            // When no row matches, Set is skipped and every property keeps its type default. The
            // strings stay null, the numbers stay zero and PageDefaultBgColor stays the default
            // Color.
            if (detail != null)
            {
                Set(id, detail);
            }
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 指定されたデータを使用して、オブジェクトの情報を設定します。
        /// </summary>
        /// <param name="noteId">ノートID</param>
        /// <param name="detail">ノート詳細データベースのデータ</param>
        private void Set(NoteId noteId, NoteDetail detail)
        {
            // NoteId is rebuilt from the stored column rather than taken from the noteId argument,
            // so it reflects what the row holds.
            NoteId = new NoteId(detail.NoteId);
            NoteName = detail.NoteName;
            NoteIndex = detail.NoteIndex;
            Version = detail.Version;
            Edited = detail.Edited;
            Removed = detail.Removed;
            OriginalType = detail.OriginalType;
            OriginalFileName = detail.OriginalFileName;
            // The three dates stay as the raw long values from the row, with no conversion to
            // DateTime here.
            CreateDate = detail.CreateDate;
            ViewDate = detail.ViewDate;
            UpdateDate = detail.UpdateDate;
            PageDefaultBgType = detail.PageDefaultBgType;
            PageDefaultWidth = detail.PageDefaultWidth;
            PageDefaultHeight = detail.PageDefaultHeight;
            PageDefaultGridInterval = detail.PageDefaultGridInterval;
            PageDefaultGridDash = detail.PageDefaultGridDash;
            // The stored colour is not a WPF Color. ColorData converts it, and because Color is a
            // struct the property holds its own copy.
            PageDefaultBgColor = new ColorData(detail.PageDefaultBgColor).Color;
            PageDefaultBgFitType = detail.PageDefaultBgFitType;
            PageDefaultBgFileName = detail.PageDefaultBgFileName;
        }
        #endregion
    }
}
