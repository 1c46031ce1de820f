/*
 * Loads one page's stored row for tests. The constructor takes the note id from the page id's
 * parent and opens PageDetailDao on that note's folder. It selects the page by its key and closes
 * the DAO before Set copies the columns. Set rebuilds the page id and converts the background
 * colour and type codes. If the row is absent, nothing is set and the properties keep their type
 * defaults.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;

namespace ElnoVo.SHPenUtility.Test
{
    /// <summary>
    /// 情報共通ページデータクラス
    /// </summary>
    public class TestPageDetail
    {
        #region プロパティ
        /// <summary>
        /// ページID
        /// </summary>
        public PageId PageId { get; set; }

        /// <summary>
        /// ページIndex
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// ページ幅(pix)
        /// </summary>
        public double PageWidth { get; set; }

        /// <summary>
        /// ページ高さ(pix)
        /// </summary>
        public double PageHeight { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        public long CreateDate { get; set; }

        /// <summary>
        /// 削除フラグ
        /// </summary>
        public int Removed { get; set; }

        /// <summary>
        /// パターン
        /// </summary>
        public BackgroundTypes BoardType { get; set; }

        /// <summary>
        /// 用紙色RGB（PatternがBackTypes.Plainかつ、BackTypes.Gridのときのパターン色）
        /// </summary>
        public Color BackgroundColor { get; set; }

        /// <summary>
        /// 画像の物理サイズに対する大きさの指定（PatternがBackgroundTypes.Imageのときの大きさ）
        /// </summary>
        public FitTypes BackgroundFitType { get; set; }

        /// <summary>
        /// 画像ファイル名（PatternがBackTypes.Imageのときの壁紙画像）
        /// </summary>
        public string BackgroundImage { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// データベースからオブジェクトを構築し、また、データベースとの同期を取ります。
        /// </summary>
        /// <param name="id">ページID</param>
        public TestPageDetail(PageId id)
        {
            PageDetail detail = null;
            // The DAO is given both the owning note's id as a string and that note's folder path.
            // The using block disposes it once the row has been read.
            using (PageDetailDao dao = new PageDetailDao(id.ParentId.Value.ToString(), TestUtility.GetNoteFolderPath(id.ParentId)))
            {
                // The page is selected by the string form of its key alone, within the note the
                // DAO was opened on.
                detail = dao.Select(id.Value.ToString());
            }
            if (detail != null)
            {
                // Only the parent note id is passed, so Set can pair it with the stored page
                // column.
                Set(id.ParentId, detail);
            }
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 指定されたデータを使用して、オブジェクトの情報を設定します。
        /// </summary>
        /// <param name="noteId">親のノートID</param>
        /// <param name="detail">ページ詳細データベースのデータ</param>
        private void Set(NoteId noteId, PageDetail detail)
        {
            // The page id combines the passed note id with the stored page column, not the
            // constructor's page id argument.
            PageId = new PageId(noteId, detail.PageId);
            PageIndex = detail.PageIndex;
            PageWidth = detail.PageWidth;
            PageHeight = detail.PageHeight;
            CreateDate = detail.CreateDate;
            Removed = detail.Removed;
            // BoardType and BackgroundFitType are plain integer casts, so an undefined code
            // survives as its number.
            BoardType = (BackgroundTypes)detail.BoardType;
            // The stored colour is converted to a WPF Color through ColorData.
            BackgroundColor = new ColorData(detail.BackgroundColor).Color;
            BackgroundFitType = (FitTypes)detail.BackgroundFitType;
            BackgroundImage = detail.BackgroundImage;
        }
        #endregion
    }
}
