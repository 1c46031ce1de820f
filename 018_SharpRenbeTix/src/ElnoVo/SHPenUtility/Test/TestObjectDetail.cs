/*
 * Reads one drawing object's stored row into properties that tests can inspect. An object id
 * carries its page id, whose parent in turn is the note id. The constructor walks up that chain to
 * open ObjectDetailDao on the note's folder and select the row by page key and object key. Set
 * then rebuilds the page and object ids from the stored columns, casts integer columns to their
 * enums and converts the three stored colours through ColorData. If no row is found, nothing is
 * set and all properties keep their type defaults.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;

namespace ElnoVo.SHPenUtility.Test
{
    /// <summary>
    /// 情報共通オブジェクトデータクラス
    /// </summary>
    public class TestObjectDetail
    {
        #region プロパティ
        /// <summary>
        /// オブジェクトID
        /// </summary>
        public ObjectId ObjectId { get; set; }

        /// <summary>
        /// 親のページID
        /// </summary>
        public PageId PageId { get; set; }

        /// <summary>
        /// オブジェクト種類
        /// </summary>
        public ObjectTypes ObjectType { get; set; }

        /// <summary>
        /// オブジェクト種類別の種類
        /// </summary>
        public int AuxType { get; set; }

        /// <summary>
        /// 基準矩形(左)
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// 基準矩形(上)
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// 基準矩形(右)
        /// </summary>
        public double Right { get; set; }

        /// <summary>
        /// 基準矩形(下)
        /// </summary>
        public double Bottom { get; set; }

        /// <summary>
        /// 拡大縮小(横)
        /// </summary>
        public double ScaleX { get; set; }

        /// <summary>
        /// 拡大縮小(縦)
        /// </summary>
        public double ScaleY { get; set; }

        /// <summary>
        /// 回転角度
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// 反転(横方向)
        /// </summary>
        public int ReverseH { get; set; }

        /// <summary>
        /// 反転(縦方向)
        /// </summary>
        public int ReverseV { get; set; }

        /// <summary>
        /// オブジェクトグループID、オブジェクトID
        /// </summary>
        public string GroupId { get; set; }

        /// <summary>
        /// GroupId内での順番
        /// </summary>
        public int GroupOrder { get; set; }

        /// <summary>
        /// 作成日時
        /// </summary>
        public long CreateDate { get; set; }

        /// <summary>
        /// 削除フラグ
        /// </summary>
        public int Removed { get; set; }

        /// <summary>
        /// ストロークシリアライズデータ（Base64)
        /// </summary>
        public StrokeData Strokes { get; set; }

        /// <summary>
        /// 塗りつぶし色RGB
        /// </summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// 線の色RGB
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// 線幅
        /// </summary>
        public double LineThickness { get; set; }

        /// <summary>
        /// 線種(破線)指定
        /// </summary>
        public List<double> LineDash { get; set; }

        /// <summary>
        /// 線の始点の端点装飾
        /// </summary>
        public PointStyleTypes LineStartCap { get; set; }

        /// <summary>
        /// 線の終点の端点装飾
        /// </summary>
        public PointStyleTypes LineEndCap { get; set; }

        /// <summary>
        /// 透明度
        /// </summary>
        public double Opacity { get; set; }

        /// <summary>
        /// フォント名
        /// </summary>
        public string FontName { get; set; }

        /// <summary>
        /// フォントサイズ
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// フォント色RGB
        /// </summary>
        public Color FontColor { get; set; }

        /// <summary>
        /// 文字列
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// テキスト位置合わせ
        /// </summary>
        public int TextAlign { get; set; }

        /// <summary>
        /// 太字指定
        /// </summary>
        public int TextBold { get; set; }

        /// <summary>
        /// 斜体指定
        /// </summary>
        public int TextItalic { get; set; }

        /// <summary>
        /// 下線指定
        /// </summary>
        public int TextUnderline { get; set; }

        /// <summary>
        /// 画像ファイル名
        /// </summary>
        public string Image { get; set; }

        /// <summary>
        /// トリミング後画像ファイル名
        /// </summary>
        public string TrimImage { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// データベースからオブジェクトを構築し、また、データベースとの同期を取ります。
        /// </summary>
        /// <param name="id">オブジェクトID</param>
        public TestObjectDetail(ObjectId id)
        {
            // Kept outside the using block so the row remains usable after the DAO is closed.
            ObjectDetail detail = null;
            // id.ParentId.ParentId is the owning note. The DAO is given both that note's id as a
            // string and the note's folder path, and the using block disposes it once the row is
            // read.
            using (ObjectDetailDao dao = new ObjectDetailDao(id.ParentId.ParentId.Value.ToString(), TestUtility.GetNoteFolderPath(id.ParentId.ParentId)))
            {
                // Both the page key and the object key are passed, each as the string form of its
                // Value, so the lookup is scoped to one page of the note.
                detail = dao.Select(id.ParentId.Value.ToString(), id.Value.ToString());
            }
            // A missing row skips Set, so the strings stay null, the numbers stay zero and the
            // colours stay at the default Color.
            if (detail != null)
            {
                // Only the note id is passed to Set. The page id is rebuilt there from the stored
                // page column instead of being taken from id.ParentId.
                Set(id.ParentId.ParentId, detail);
            }
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// 指定されたデータを使用して、オブジェクトの情報を設定します。
        /// </summary>
        /// <param name="noteId">親のノートID</param>
        /// <param name="detail">オブジェクト詳細データベースのデータ</param>
        private void Set(NoteId noteId, ObjectDetail detail)
        {
            // PageId must be assigned first because the next line builds ObjectId from this
            // property. Swapping the two lines would build ObjectId from the property's previous,
            // unset value.
            PageId = new PageId(noteId, detail.PageId);
            // The object id is composed from the rebuilt page id, the stored type code and the
            // stored key. Its parent chain therefore matches the database row, not the id passed
            // to the constructor.
            ObjectId = new ObjectId(PageId, (ObjectTypes)detail.ObjectType, detail.ObjectId);
            // Casting an int to an enum does not check the value. A stored code that has no named
            // member is kept as that raw number.
            ObjectType = (ObjectTypes)detail.ObjectType;
            AuxType = detail.AuxType;
            Left = detail.Left;
            Top = detail.Top;
            Right = detail.Right;
            Bottom = detail.Bottom;
            ScaleX = detail.ScaleX;
            ScaleY = detail.ScaleY;
            Angle = detail.Angle;
            ReverseH = detail.ReverseH;
            ReverseV = detail.ReverseV;
            GroupId = detail.GroupId;
            GroupOrder = detail.GroupOrder;
            CreateDate = detail.CreateDate;
            Removed = detail.Removed;
            // Strokes is taken over from the row as is, with no decoding here.
            Strokes = detail.Strokes;
            // The fill, line and font colours each go through ColorData to become a WPF Color.
            FillColor = new ColorData(detail.FillColor).Color;
            LineColor = new ColorData(detail.LineColor).Color;
            LineThickness = detail.LineThickness;
            // The List<double> is assigned by reference, not copied. Changing an element through
            // this property changes the same list the row object holds.
            LineDash = detail.LineDash;
            // The cap styles are stored as integers and cast to PointStyleTypes without any range
            // check.
            LineStartCap = (PointStyleTypes)detail.LineStartCap;
            LineEndCap = (PointStyleTypes)detail.LineEndCap;
            Opacity = detail.Opacity;
            FontName = detail.FontName;
            FontSize = detail.FontSize;
            FontColor = new ColorData(detail.FontColor).Color;
            Text = detail.Text;
            // Alignment and the bold, italic and underline flags stay integer codes exactly as
            // stored.
            TextAlign = detail.TextAlign;
            TextBold = detail.TextBold;
            TextItalic = detail.TextItalic;
            TextUnderline = detail.TextUnderline;
            Image = detail.Image;
            TrimImage = detail.TrimImage;
        }
        #endregion
    }
}
