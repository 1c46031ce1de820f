/*
 * Base for every sheet drawing item: it keeps a centre position, unscaled size, stretch
 * percentages, rotation and a mirror flag, and turns them into placement. Create picks the
 * subclass reader from the element type, and parseStartElementInner reads the attributes all items
 * share, which subclasses call after reading their own. Left and Top derive from the centre and
 * ActualWidth and ActualHeight. RenderTransform chains scale, rotation, optional mirror and two
 * translations so that the local centre lands on PosX, PosY; SetPos assigns it to a shape, and
 * PenItem.CreateDrawing uses it directly.
 */
using System;
using System.Windows.Media;
using System.Xml;
using System.Windows;
using Sharp.RenbeTix.ElnoVo;
using System.Runtime.Serialization;
using System.Windows.Ink;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Shapes;
using System.IO;
using System.Globalization;

namespace Sharp.RenbeTix.SHPenControl.BelderaWorkspace.DrawItem
{
    /// <summary>
    /// すべての描画データの基底
    /// </summary>
    [DataContract(Namespace = "")]
    [KnownType(typeof(SheetElement))]
    abstract class SheetElement : WorkspaceElement
    {
        #region プロパティ
        /// <summary>
        /// グループID
        /// </summary>
        public abstract int GroupId { get; set; }

        /// <summary>ID</summary>
        public abstract int Id { get; set; }

        /// <summary>
        /// 中央座標X
        /// </summary>
        [DataMember(IsRequired = true)]
        public double PosX { get; set; }

        /// <summary>
        /// 中央座標Y
        /// </summary>
        [DataMember(IsRequired = true)]
        public double PosY { get; set; }

        /// <summary>
        /// 横倍率(%表記)
        /// </summary>
        [DataMember(IsRequired = true)]
        public double StretchX { get; set; }

        /// <summary>
        /// 縦倍率(%表記)
        /// </summary>
        [DataMember(IsRequired = true)]
        public double StretchY { get; set; }

        /// <summary>
        /// オブジェクト幅（倍率の影響を受けない）
        /// </summary>
        [DataMember(IsRequired = true)]
        public double Width { get; set; }

        /// <summary>
        /// オブジェクト高さ（倍率の影響を受けない）
        /// </summary>
        [DataMember(IsRequired = true)]
        public double Height { get; set; }

        /// <summary>
        /// 回転角
        /// </summary>
        [DataMember(IsRequired = true)]
        public double Rotation { get; set; }

        /// <summary>
        /// 左右反転
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool Reverse { get; set; }
        #endregion

        /// <summary>
        /// XMLの1レコードから座標情報のインスタンスを生成する
        /// </summary>
        /// <param name="nodeType">描画タイプ</param>
        /// <param name="reader">XML読込みクラス</param>
        /// <param name="parent">親インスタンス</param>
        /// <param name="onFind">新規発見時のイベント</param>
        /// <param name="onLoad">要素読込み完了時のイベント</param>
        /// <param name="onComplete">読込み完了時のイベント</param>
        /// <returns></returns>
        public static SheetElement Create(SheetElementType nodeType, XmlReader reader, IWorkspaceElements parent, FindWorkSpaceElement onFind = null, LoadWorkSpaceElement onLoad = null, LoadXmlComplete onComplete = null)
        {
            // Dispatches on the element type; pens are always read in SWS mode, and Group or any
            // unknown type throws NotSupportedException instead of returning null.
            switch (nodeType)
            {
                case SheetElementType.Drawing: return DrawingItem.Create(reader, parent, onFind, onLoad, onComplete);
                case SheetElementType.Image: return ImageItem.Create(reader, parent, onFind, onLoad, onComplete);
                case SheetElementType.Line: return LineItem.Create(reader, parent, onFind, onLoad, onComplete);
                case SheetElementType.Pen: return PenItem.Create(reader, parent, true, onFind, onLoad, onComplete);
                case SheetElementType.Text: return TextItem.Create(reader, parent, onFind, onLoad, onComplete);
                case SheetElementType.Group: throw new NotSupportedException("ObjectとしてのGroup生成は未サポート");
                default:
                    throw new NotSupportedException("未定義の要素を含んでいます");
            }
        }
        /// <summary>
        /// XMLのオブジェクト要素から必要項目の読込み（オーバーライド用）
        /// </summary>
        /// <param name="reader"></param>
        protected virtual void parseStartElementInner(XmlReader reader)
        {
            // All numbers are parsed with the invariant culture, matching how
            // PenItem.WriteElements formats them; a missing attribute makes Parse or Replace
            // throw.
            PosX = double.Parse(reader.GetAttribute("x"), CultureInfo.InvariantCulture);
            PosY = double.Parse(reader.GetAttribute("y"), CultureInfo.InvariantCulture);
            Width = double.Parse(reader.GetAttribute("width"), CultureInfo.InvariantCulture);
            Height = double.Parse(reader.GetAttribute("height"), CultureInfo.InvariantCulture);
            // bool.Parse accepts True or False in any letter case; any other text throws.
            Reverse = bool.Parse(reader.GetAttribute("reverse"));
            Rotation = double.Parse(reader.GetAttribute("rotation"), CultureInfo.InvariantCulture);
            // The stored text carries a percent sign, so "150%" becomes 150; RenderTransform later
            // divides by 100.
            StretchX = double.Parse(reader.GetAttribute("magnification_x").Replace("%", ""), CultureInfo.InvariantCulture);
            StretchY = double.Parse(reader.GetAttribute("magnification_y").Replace("%", ""), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// FrameworkElementを生成（Shape要素）
        /// <para>
        /// Shape要素を返すこと
        /// ※Shape継承クラスで上書き
        /// </para>
        /// </summary>
        /// <returns></returns>
        public abstract FrameworkElement CreateShape();

        /// <summary>
        /// Drawing生成（Drawing要素）
        /// Drawing要素を返すこと
        /// ※Shape継承クラスで上書き
        /// </summary>
        /// <returns></returns>
        public abstract Drawing CreateDrawing();

        /// <summary>
        /// FrameworkElementを生成して返す
        /// </summary>
        /// <param name="shape"></param>
        /// <returns></returns>
        protected FrameworkElement CreateShapeInner(FrameworkElement shape)
        {
            // Hands back the given element unchanged; no transform or size is applied here.
            return shape;
        }

        /// <summary>要素の幅のプロパティ</summary>
        /// <returns>要素幅</returns>
        public virtual double ActualWidth
        {
            // Unscaled width by default; an override also changes Left, Top and RenderTransform,
            // since all three read ActualWidth.
            get
            {
                return Width;
            }
        }

        /// <summary>要素の高さのプロパティ</summary>
        /// <returns>要素高さ</returns>
        public virtual double ActualHeight
        {
            get
            {
                return Height;
            }
        }

        /// <summary>左端のX座標</summary>
        public virtual double Left
        {
            // With PosX 100 and ActualWidth 40, Left is 100 - 20 = 80; PenItem adds and subtracts
            // it to move points between local and sheet coordinates.
            get
            {
                return PosX - ActualWidth / 2;
            }
        }

        /// <summary>天井のY座標</summary>
        public virtual double Top
        {
            // Same as Left along Y, e.g. PosY 50 and ActualHeight 20 give 40.
            get
            {
                return PosY - ActualHeight / 2;
            }
        }

        /// <summary>レンダー位置用のトランスフォーム要素を取得</summary>
        public Transform RenderTransform
        {
            // A new TransformGroup is built on each read; its children apply in order, the first
            // ones about the local centre (x, y), then the two translations.
            get
            {
                double x = ((double)ActualWidth) / 2;
                double y = ((double)ActualHeight) / 2;
                var newRenderTransform = new TransformGroup();
                // 拡大縮小
                ScaleTransform scale = new ScaleTransform((double)StretchX / (double)100, (double)StretchY / (double)100, x, y);
                // StretchX 200 and StretchY 100 give factors 2 and 1 about the centre, so the
                // centre point stays at (x, y).
                newRenderTransform.Children.Add(scale);
                // 回転
                RotateTransform rotate = new RotateTransform(Rotation, x, y);
                // Rotation is in degrees, clockwise on screen, about the same centre.
                newRenderTransform.Children.Add(rotate);

                // 反転
                if (Reverse)
                {
                    // A matrix of (-1, 0, 0, 1) mirrors the shape left-right about the vertical line
                    // through the centre after scaling and rotation.
                    MatrixTransform local = new MatrixTransform(-1, 0, 0, 1, 2 * x, 0);
                    newRenderTransform.Children.Add(local);
                }

                // 中央を揃える
                TranslateTransform trans1 = new TranslateTransform(-x, -y);
                // Moves the centre to the origin, so the final translation can put it at PosX,
                // PosY.
                newRenderTransform.Children.Add(trans1);


                // 拡大縮小、回転等した後位置を計算

                TranslateTransform trans2 = new TranslateTransform(PosX, PosY);
                // Worked trace with Width 40, Height 20, PosX 100, PosY 50 and no stretch,
                // rotation or mirror: local corner (0, 0) goes to (-20, -10), then to (80, 40),
                // which equals Left and Top, and the centre (20, 10) ends at (100, 50).
                newRenderTransform.Children.Add(trans2);

                return newRenderTransform;
            }
        }

        /// <summary>レンダー位置用のトランスフォーム要素を設定</summary>
        /// <param name="shape">設定対象FrameworkElement類</param>
        public void SetPos(FrameworkElement shape)
        {
            // Replaces whatever RenderTransform the shape had with a freshly built one.
            shape.RenderTransform = RenderTransform;
        }
    }
}
