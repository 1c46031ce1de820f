/*
 * Wraps a figure object kept through BaseObject. It forwards the figure's line color, fill color,
 * thickness, middle style values and strokes to the base members, and GetData packs them with the
 * shared placement fields into a FigureData. One constructor passes an ObjectId and ObjectDetail
 * straight to the base. The other hands the base a PageId and FigureData tagged
 * ObjectTypes.Figure, with an optional id.
 */
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// 複製ｽｵﾌﾞｼﾞｪｸﾄ
    /// </summary>
    internal class FigureObject : BaseObject
    {
        /// <summary>
        /// Used for an object that already has an ObjectId and stored detail; nothing
        /// figure-specific is done beyond the base constructor.
        /// </summary>
        public FigureObject(DataConnection connection, ObjectId id, ObjectDetail item)
            : base(connection, id, item)
        {
        }

        /// <summary>
        /// The base receives ObjectTypes.Figure as the type, and when id is left null the base
        /// constructor is left to settle the id.
        /// </summary>
        public FigureObject(DataConnection connection, PageId parent, FigureData data, ObjectId id = null)
            : base(connection, parent, data, ObjectTypes.Figure, id)
        {
        }

        /// <summary>
        /// ｵﾌﾞｼﾞｪｸﾄのﾌｧｲﾙ形式
        /// </summary>
        public FigureTypes Figuretype
        {
            // The figure kind lives in the base's integer AuxType, so reads cast the int back to
            // FigureTypes and writes cast the enum to int; ImageObject uses the same slot for its
            // file format.
            get { return (FigureTypes)this.AuxType; }
            set { this.AuxType = (int)value; }
        }

        /// <summary>
        /// 線の太さ
        /// </summary>
        public new double Thickness
        {
            // Re-declared with new to surface it on FigureObject, while get and set still read and
            // write the single base value.
            get { return base.Thickness; }
            set { base.Thickness = value; }
        }

        /// <summary>
        /// 枠の色を取得
        /// </summary>
        /// <returns></returns>
        public ColorData GetLineColor() { return LineColor; }

        /// <summary>
        /// 枠の色を登録
        /// </summary>
        /// <param name="color"></param>
        public void SetLineColor(ColorData color) { LineColor = color; }

        /// <summary>
        /// 色を取得
        /// </summary>
        /// <returns></returns>
        public ColorData GetFillColor() { return FillColor; }

        /// <summary>
        /// 色を登録
        /// </summary>
        /// <param name="color"></param>
        public void SetFillColor(ColorData color) { FillColor = color; }

        /// <summary>
        /// 線の中間点の保存値を取得
        /// </summary>
        /// <returns></returns>
        public List<double> GetStyleMiddle() { return StyleMiddle; }

        /// <summary>
        /// 線の中間点の保存値を登録
        /// </summary>
        /// <param name="style"></param>
        public void SetStyleMiddle(List<double> style) { StyleMiddle = style; }

        /// <summary>
        /// 線の座標を取得
        /// </summary>
        /// <returns></returns>
        public StrokeData GetStrokes() { return Strokes; }

        /// <summary>
        /// 線の座標を登録
        /// </summary>
        /// <param name="strokes"></param>
        public void SetStrokes(StrokeData strokes) { Strokes = strokes; }

        /// <summary>
        /// データを取得
        /// </summary>
        /// <param name="isReference"></param>
        /// <returns></returns>
        public override BaseData GetData(bool isReference = true)
        {
            // Arguments must follow FigureData's constructor order, with Figuretype placed between
            // CreateDate and the two colors.
            return new FigureData(ObjectRect, Magnification, Rotation, Opacity, Order, CreateDate, Figuretype,
                                    GetLineColor(), GetFillColor(), Thickness, GetStyleMiddle(), GetStrokes());
        }
    }
}
