/*
 * Wraps a straight-line object kept through BaseObject. It forwards the line color, thickness,
 * start and end point styles and middle style values to the base members, and GetData packs them
 * with the shared placement fields into a LineData. Unlike FigureObject, it has no fill color, no
 * strokes and no AuxType-based kind.
 */
using System.Collections.Generic;

using Sharp.RenbeTix.SHPenControl;
using Sharp.RenbeTix.SHPenData;
using Sharp.RenbeTix.SHPenData.Types;
using Sharp.RenbeTix.SHPenDataAccess;

namespace Sharp.RenbeTix.SHPenObject
{
    /// <summary>
    /// 直線ｵﾌﾞｼﾞｪｸﾄ
    /// </summary>
    internal class LineObject : BaseObject
    {
        public LineObject(DataConnection connection, ObjectId id, ObjectDetail item)
            : base(connection, id, item)
        {
        }

        /// <summary>
        /// New lines are passed to the base with ObjectTypes.Line, and a null id leaves the id to
        /// the base constructor.
        /// </summary>
        public LineObject(DataConnection connection, PageId parent, LineData data, ObjectId id = null)
            : base(connection, parent, data, ObjectTypes.Line, id)
        {
        }

        /// <summary>
        /// 線の太さ
        /// </summary>
        public new double Thickness
        {
            // Re-declared with new to surface it on LineObject, while get and set still go to the
            // single base value.
            get { return base.Thickness; }
            set { base.Thickness = value; }
        }

        /// <summary>
        /// 線の始点副ﾞの形式
        /// </summary>
        public new PointStyleTypes StyleStart
        {
            // StyleStart and StyleEnd are re-declared the same way as Thickness, so each get and
            // set reads or writes the base value.
            get { return base.StyleStart; }
            set { base.StyleStart = value; }
        }

        /// <summary>
        /// 線の終点副ﾞの形式
        /// </summary>
        public new PointStyleTypes StyleEnd
        {
            get { return base.StyleEnd; }
            set { base.StyleEnd = value; }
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
        /// ﾃﾞｰﾀを取得
        /// </summary>
        /// <param name="isReference"></param>
        /// <returns></returns>
        public override BaseData GetData(bool isReference = true)
        {
            // Argument order follows LineData's constructor: color, thickness, start style, middle
            // values, then end style, so the middle values sit between the two point styles.
            return new LineData(ObjectRect, Magnification, Rotation, Opacity, Order, CreateDate,
                                    GetLineColor(), Thickness, StyleStart, GetStyleMiddle(), StyleEnd);
        }
    }
}
