using System;
using System.ComponentModel;
using System.Windows;

namespace SquareMenu
{
    /// <summary>
    /// The menu enlargement for 4K screens, shared by every square menu. Same members as
    /// GallaVan's Sharp.CustomDialog.Globals.
    /// </summary>
    public class Globals
    {
        /// <summary>
        /// 4K対応（メニューを拡大する）:メニュー拡大率
        /// </summary>
        public enum MenuSize4K : int
        {
            [Description("Large")]
            Large = 3,

            [Description("Medium")]
            Medium = 2,

            [Description("Small")]
            Small = 1,

            [Description("None")]
            None = 0,
        }

        private const double SMALL_SCALE_SIZE = 1.0;
        private const double MEDIUM_SCALE_SIZE = 1.5;
        private const double LARGE_SCALE_SIZE = 2.0;

        /// <summary>
        /// 4K対応（メニューを拡大する）における拡大倍率
        /// </summary>
        public static MenuSize4K MenuSizeFor4K = MenuSize4K.Small;

        /// <summary>
        /// 4K対応（メニューを拡大する）を含む現在デバイスの拡大/表示倍率を返す
        /// </summary>
        public static Point GetCurrentScalingFactor()
        {
            Point dpi = IndicatorControl.GetCurrentScalingFactorForDPI();

            switch (MenuSizeFor4K)
            {
                case MenuSize4K.Large:
                    dpi.X *= LARGE_SCALE_SIZE;
                    dpi.Y *= LARGE_SCALE_SIZE;
                    break;

                case MenuSize4K.Medium:
                    dpi.X *= MEDIUM_SCALE_SIZE;
                    dpi.Y *= MEDIUM_SCALE_SIZE;
                    break;

                case MenuSize4K.Small:
                default:
                    dpi.X *= SMALL_SCALE_SIZE;
                    dpi.Y *= SMALL_SCALE_SIZE;
                    break;
            }
            return dpi;
        }
    }
}
