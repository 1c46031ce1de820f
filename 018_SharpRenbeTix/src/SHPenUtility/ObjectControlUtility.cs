/*
 * Geometry helpers for drawing objects. They compute the bounding rectangle of several data items
 * or controls, fold a line's negative magnification into its rectangle, and build the rotated
 * rectangle for a line drawn between two points.
 */
namespace Sharp.RenbeTix.SHPenUtility
{
    using Sharp.RenbeTix.SHPenData;
    using Sharp.RenbeTix.ElnoVo;
    using Sharp.RenbeTix.SHPenControl;
    using System.Windows;
    using System.Collections.ObjectModel;
    using System;
    using System.Linq;

    internal class ObjectControlUtility
    {
        /// <summary>オブジェクトの集団から左上スタートのベースとなるRectを作成して返却する</summary>
        public static Rect GetOriginalRect(Collection<BaseData> datas)
        {
            // One item returns its own rect; two or more return the union of all ObjectRects; an
            // empty collection returns an all-zero Rect at the origin.
            if (datas.Count == 1)
            {
                var data = datas.First();
                return data.ObjectRect;
            }
            else if (datas.Count >= 2)
            {
                var left = datas.Min(x => x.ObjectRect.Left);
                var top = datas.Min(x => x.ObjectRect.Top);
                var right = datas.Max(x => x.ObjectRect.Right);
                var bottom = datas.Max(x => x.ObjectRect.Bottom);
                Rect temp = new Rect(new Point(left, top), new Point(right, bottom));
                return temp;
            }
            return new Rect();
        }

        /// <summary>オブジェクトを囲むRectを作成して返却する</summary>
        public static Rect GetRect(Collection<IObjectControl> controls)
        {
            // Same rules as GetOriginalRect, but on each control's rotated bounds, which are
            // queried once for each side.
            if (controls.Count == 1)
            {
                var control = controls.First();
                return control.GetRotateRect();
            }
            else if (controls.Count >= 2)
            {
                var left = controls.Min(x => x.GetRotateRect().Left);
                var top = controls.Min(x => x.GetRotateRect().Top);
                var right = controls.Max(x => x.GetRotateRect().Right);
                var bottom = controls.Max(x => x.GetRotateRect().Bottom);
                Rect temp = new Rect(new Point(left, top), new Point(right, bottom));
                return temp;
            }
            return new Rect();
        }

        /// <summary>左寄せに利用する現在表示されているデータから矩形データを生成します</summary>
        public static void OperateLineCalc(ref LineData lineData, IObjectControl control)
        {
            // Null lineData is a no-op. The rect is scaled by the ratio of the line's
            // magnification to the control's, moved back where a magnification is negative, and
            // the magnification is then stored as positive. Example: X magnification -2, control X
            // 1, width 10 and X 50 give width 20 and X 30.
            if (lineData != null)
            {
                lineData.ObjectRect.Width *= Math.Abs(lineData.Magnification.X / control.GetMagnification().X);
                lineData.ObjectRect.Height *= Math.Abs(lineData.Magnification.Y / control.GetMagnification().Y);
                if (lineData.Magnification.X < 0)
                {
                    lineData.ObjectRect.X -= lineData.ObjectRect.Width;
                }
                if (lineData.Magnification.Y < 0)
                {
                    lineData.ObjectRect.Y -= lineData.ObjectRect.Height;
                }
                lineData.Magnification = new Dimension(Math.Abs(lineData.Magnification.X), Math.Abs(lineData.Magnification.Y));
            }
        }

        public static void GetLineObjectRect(System.Windows.Point p1, System.Windows.Point p2, double thickness, out Rect rect, out double angle)
        {
            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;
            var l = Math.Sqrt(Math.Pow(dx, 2) + Math.Pow(dy, 2));
            // The angle is in degrees, from Atan2, between -180 and 180.
            double t = Math.Atan2(dy, dx) * 180.0 / Math.PI;
            double width = thickness;
            double minWidth = SHPenController.GetInstance().GetBasicInfoData().MinObjectSize.Width;

            // A line shorter than the minimum object width is stretched along its own direction to
            // that width; p2 is a local copy, so the caller's point is unchanged.
            if (l < minWidth)
            {
                l = minWidth;
                double rad = Math.PI * t / 180.0;
                dx = l * Math.Cos(rad);
                dy = l * Math.Sin(rad);

                p2.X = p1.X + dx;
                p2.Y = p1.Y + dy;
            }

            double cx = (p1.X + p2.X) / 2.0;
            double cy = (p1.Y + p2.Y) / 2.0;
            // The rect is axis-aligned, line length by thickness, centred on the midpoint, and
            // angle gives its rotation. Example: p1 (0,0), p2 (3,4) and thickness 2 give length 5,
            // an angle of about 53.13, centre (1.5,2) and rect (-1,1,5,2).
            rect = new Rect(cx - l / 2, cy - width / 2, l, width);
            angle = t;
        }
    }
}
