using System.Collections.Generic;

namespace Sharp.RenbeTix.SHPenControl
{
    /// <summary>
    /// 線種（DrawingLineStyle）ごとの破線パターン。値は線の太さを単位とする描画・空白の長さの並びで、
    /// Shape.StrokeDashArray にそのまま渡す。実線は空のリスト。呼び出しごとに新しいリストを返す。
    /// </summary>
    public static class DrawingLineStyles
    {
        public static List<double> Solid { get { return new List<double>(); } }
        public static List<double> Dotted1 { get { return new List<double> { 1, 1 }; } }
        public static List<double> Dotted2 { get { return new List<double> { 1, 2 }; } }
        public static List<double> Broken1 { get { return new List<double> { 3, 2 }; } }
        public static List<double> Dashed1 { get { return new List<double> { 4, 2 }; } }
        public static List<double> Broken2 { get { return new List<double> { 6, 3 }; } }
        public static List<double> Dashed2 { get { return new List<double> { 8, 3 }; } }
        public static List<double> Chain { get { return new List<double> { 6, 2, 1, 2 }; } }

        /// <summary>線種番号（DrawingLineStyle と同じ並び）から破線パターンを得る。</summary>
        public static List<double> Get(int style)
        {
            switch (style)
            {
                case (int)DrawingLineStyle.Dotted1: return Dotted1;
                case (int)DrawingLineStyle.Dotted2: return Dotted2;
                case (int)DrawingLineStyle.Broken1: return Broken1;
                case (int)DrawingLineStyle.Dashed1: return Dashed1;
                case (int)DrawingLineStyle.Broken2: return Broken2;
                case (int)DrawingLineStyle.Dashed2: return Dashed2;
                case (int)DrawingLineStyle.Chain: return Chain;
                default: return Solid;
            }
        }
    }
}
