/*
 * Supplies screen geometry and scale factors for window placement. GetCurrentScalingFactorForDPI
 * returns 96 divided by the system DPI. The wide-board size properties and CheckIs4KResolution use
 * that factor to convert between pixels and device-independent units. GetCurrentScalingFactor
 * multiplies it by the menu size level that CommandlineArgHandler stores through SetScaleFactor.
 */
using System;
using System.Windows;

namespace Applications.MailMemberUI
{
    using System.ComponentModel;
    using Libraries.UI.Framework;

    public class Globals
    {
        /// <summary>
        /// The numeric values are the levels passed with -scale and matched in
        /// GetCurrentScalingFactor.
        /// </summary>
        public enum MenuSize4K
        {
            [Description("Large")]
            Large = 3,
            [Description("Medium")]
            Medium = 2,
            [Description("Small")]
            Small = 1,
            [Description("None")]
            None = 0
        }

        /// <summary>
        /// 4K width
        /// </summary>
        private const int WIDTH_4K = 3840;

        /// <summary>
        /// 4K height
        /// </summary>
        private const int HEIGHT_4K = 2160;

        /// <summary>
        /// 2K WIDTH
        /// </summary>
        private const double WIDTH_2K = 1920.0;

        /// <summary>
        /// 2K Height
        /// </summary>
        private const double HEIGHT_2K = 1080.0;

        /// <summary>
        /// FullHD width
        /// </summary>
        public static int WIDEBOARDWIDTH
        {
            get
            {
                // Tests the first entry of AllScreens: a height above 1620 picks the 4K base size,
                // otherwise 1920x1080. The result is the base size times 96/DPI, so 3840 at 192
                // DPI gives 3840 * 0.5 = 1920.
                if (System.Windows.Forms.Screen.AllScreens[0].Bounds.Height > 1620)
                {
                    return (int)(WIDTH_4K * GetCurrentScalingFactorForDPI().X);
                }
                else
                {
                    return (int)(WIDTH_2K * GetCurrentScalingFactorForDPI().Y);
                }
            }
        }

        /// <summary>
        /// FullHD height
        /// </summary>
        public static int WIDEBOARDHEIGHT
        {
            get
            {
                // Uses the same screen test as WIDEBOARDWIDTH; a height of 1080 stays 1080 at 96
                // DPI and becomes 720 at 144 DPI.
                if (System.Windows.Forms.Screen.AllScreens[0].Bounds.Height > 1620)
                {
                    return (int)(HEIGHT_4K * GetCurrentScalingFactorForDPI().X);
                }
                else
                {
                    return (int)(HEIGHT_2K * GetCurrentScalingFactorForDPI().Y);
                }
            }           
        }

        /// <summary>
        /// Gets and sets value for ScaleFactorPercentage.
        /// </summary>
        public static int ScaleFactorPercentage { get; set; }

        /// <summary>
        /// ScaleFactor for DPI
        /// </summary>
        /// <returns></returns>
        public static Point GetCurrentScalingFactorForDPI()
        {
            Point factor = new Point(1.0, 1.0);
            // A Graphics for a zero window handle reads the screen DPI and is disposed right
            // after. At 144 DPI, each axis becomes 96/144 ≈ 0.667.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
            {
                factor.X = 96 / g.DpiX;
                factor.Y = 96 / g.DpiY;
            }

            return factor;
        }

        /// <summary>
        /// SetScaleFactor
        /// </summary>
        /// <param name="scaleFactorValue"></param>
        public static void SetScaleFactor(int scaleFactorValue)
        {
            ScaleFactorPercentage = scaleFactorValue;
        }

        public static Point GetCurrentScalingFactor()
        {
            Point factor = GetCurrentScalingFactorForDPI();          

            // Large (3) doubles the DPI factor and Medium (2) multiplies it by 1.5, while Small,
            // None and any other value leave it unchanged. Example: at 192 DPI with Large, 0.5 * 2
            // = 1.0.
            switch (ScaleFactorPercentage)
            {
                case (int)MenuSize4K.Large:
                    factor.X = factor.X * 2;
                    factor.Y = factor.Y * 2;
                    break;

                case (int)MenuSize4K.Medium:
                    factor.X = factor.X * 1.5;
                    factor.Y = factor.Y * 1.5;
                    break;

                case (int)MenuSize4K.Small:
                    factor.X = factor.X * 1;
                    factor.Y = factor.Y * 1;
                    break;

                case (int)MenuSize4K.None:
                    factor.X = factor.X * 1;
                    factor.Y = factor.Y * 1;
                    break;

                default:
                    factor.X = factor.X * 1;
                    factor.Y = factor.Y * 1;
                    break;
            }

            return factor;
        }

        private static Size GetPrimaryScreenResolution()
        {
            // Get Primary Screen Width
            var Width = SystemParameters.PrimaryScreenWidth;
            // Get Primary Screen Height
            var Height = SystemParameters.PrimaryScreenHeight;
            return new Size(Width, Height);
        }

        /// <summary>
        /// Check if its 4k resolution.
        /// </summary>
        /// <returns></returns>
        internal static bool CheckIs4KResolution()
        {
            // Get the DPI Level
            Point factor = GetCurrentScalingFactorForDPI();
            // Check if the resolution is 4k
            double actualPrimaryScreenWidth = (GetPrimaryScreenResolution().Width / factor.X);
            // SystemParameters reports device-independent units, so dividing by 96/DPI gives
            // physical pixels; 1920 units at 192 DPI give 1920 / 0.5 = 3840.
            double actualPrimaryScreenHeight = (GetPrimaryScreenResolution().Height / factor.Y);
            // The second pair accepts a rotated 4K screen, 2160 wide by 3840 high.
            if ((WIDTH_4K <= actualPrimaryScreenWidth && HEIGHT_4K <= actualPrimaryScreenHeight) ||
                (HEIGHT_4K <= actualPrimaryScreenWidth && WIDTH_4K <= actualPrimaryScreenHeight))
            {
                return true;
            }

            return false;
        }
    }
}
