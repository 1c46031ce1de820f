/*
 * Internal contract for a drawable surface that returns a bitmap of its current state, or one with
 * a white background at the DPI the caller gives, and that exposes itself as a WPF UIElement.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Imaging;

namespace Sharp.RenbeTix.SHPenControl
{
    internal interface IDrawable
    {
        /// <summary>
        /// 現在の状態のビットマップを返す
        /// </summary>
        /// <returns></returns>
        BitmapSource GetDrawBitmap();

        /// <summary>
        /// DrawingCanvasの背景を白にしたビットマップを返す。
        /// </summary>
        /// <returns></returns>
        BitmapSource GetDrawBitmapWithBGWhite(double dpiX, double dpiY);

        /// <summary>
        /// UIElementを返す。
        /// </summary>
        /// <returns></returns>
        UIElement GetUIElement();
    }
}
