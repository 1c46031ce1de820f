/*
 * Works out how large a background image should be on a page given minimum and maximum page sizes,
 * and resizes the bitmap to match. Both public sizing methods use the Size-based getScale, where 0
 * means leave the image as it is. GetBGImagePageSize returns only the new size, while
 * ResizeBGImage produces a scaled BitmapEntity. The class also supplies a dispatcher lookup and a
 * character-class test on strings.
 */
using System;
using System.Windows;
using Sharp.RenbeTix.SHPenData;
using System.Windows.Threading;
using System.Text.RegularExpressions;
using Sharp.RenbeTix.ElnoVo;

namespace Sharp.RenbeTix.SHPenUtility
{
    /// <summary>
    /// PageCanvasユーティリティ
    /// </summary>
    class PageCanvasUtility
    {
        /// <summary>
        /// リサイズ後のサイズを計算.
        /// </summary>
        /// <param name="orgBmp">ビットマップデータ.</param>
        /// <param name="minPageSize">ページサイズの最小値.</param>
        /// <param name="maxPageSize">ページサイズの最大値.</param>
        public static Size GetBGImagePageSize(BitmapData orgBmp, Size minPageSize, Size maxPageSize)
        {
            var imgSize = orgBmp.PixelSize;

            double scale = getScale(imgSize, minPageSize, maxPageSize);

            // A scale of 0 keeps the pixel size, so an image within both limits keeps its own
            // size.
            if (!scale.Equals(0))
            {
                imgSize.Width = imgSize.Width * scale;
                imgSize.Height = imgSize.Height * scale;
            }
            return imgSize;
        }

        /// <summary>
        /// 背景画像をリサイズする.
        /// </summary>
        /// <param name="orgBmp">ビットマップデータ.</param>
        /// <param name="minPageSize">ページサイズの最小値.</param>
        /// <param name="maxPageSize">ページサイズの最大値.</param>
        public static BitmapData ResizeBGImage(BitmapData orgBmp, Size minPageSize, Size maxPageSize)
        {
            Exception exception = null;
            try
            {
                var resizeBmp = orgBmp;

                double scale = getScale(orgBmp.PixelSize, minPageSize, maxPageSize);

                // For scales 0 and 1 the same BitmapData instance is returned, so callers cannot
                // count on getting a new object.
                if (!scale.Equals(0) && !scale.Equals(1))
                {
                    // The scaled BitmapSource is converted and wrapped with the original
                    // ImageType.
                    resizeBmp = new BitmapEntity(ImageUtility.ConvertFromBitmapSource(orgBmp.ScaledBitmap(scale), null), orgBmp.ImageType);
                }
                return resizeBmp;
            }
            catch (Exception e)
            {
                // Any failure is converted by SHPenException.Get and rethrown from the finally
                // block.
                exception = SHPenException.Get(e);
            }
            finally
            {
                if (exception != null) { throw exception; }
            }
            return null;
        }

        /// <summary>
        /// スケーリング値の取得.
        /// </summary>
        /// <param name="size">サイズ.</param>
        /// <param name="minPageSize">ページサイズの最小値.</param>
        /// <param name="maxPageSize">ページサイズの最大値.</param>
        private static double getScale(Size size, double minPageSize, double maxPageSize)
        {
            double scale = 0;
            var target = Math.Max(size.Width, size.Height);

            if (minPageSize > 0 && target < minPageSize)
            {
                scale = minPageSize / target;
            }
            if (maxPageSize > 0 && target > maxPageSize)
            {
                scale = maxPageSize / target;
            }
            return scale;
        }

        /// <summary>
        /// スケール値の取得.
        /// </summary>
        /// <param name="size">サイズ.</param>
        /// <param name="minPageSize">ページサイズの最小値.</param>
        /// <param name="maxPageSize">ページサイズの最大値.</param>
        /// <returns>スケール値.</returns>
        private static double getScale(Size size, Size minPageSize, Size maxPageSize)
        {
            double scale = 0;
            double scaleW = 1;
            double scaleH = 1;

            //最大.
            if (maxPageSize.Width > 0 && maxPageSize.Height > 0)
            {
                // Example: a 2000×1000 image with a maximum of 1000×1000 gives scaleW 0.5 and
                // scaleH 1, so the scale is 0.5 and the result is 1000×500.
                scaleW = maxPageSize.Width / size.Width;
                scaleH = maxPageSize.Height / size.Height;
                if (scaleW < 1 || scaleH < 1)
                {
                    // The smaller factor is taken so that both sides fit inside the maximum.
                    scale = scaleW < scaleH ? scaleW : scaleH;
                }
            }

            //最小.
            if (minPageSize.Width > 0 && minPageSize.Height > 0)
            {
                // The minimum is checked after the maximum and overwrites its scale when it
                // applies, so the minimum wins when both limits are hit.
                scaleW = minPageSize.Width / size.Width;
                scaleH = minPageSize.Height / size.Height;
                if (scaleW > 1 || scaleH > 1)
                {
                    // The larger factor is taken so that both sides reach the minimum: 200×100
                    // with a minimum of 400×400 gives 2 and 4, so the scale is 4 and the result is
                    // 800×400.
                    scale = scaleW > scaleH ? scaleW : scaleH;
                }
            }

            // The result is 0 when neither limit applies or when a limit has a side that is not
            // positive.
            return scale;
        }

        /// <summary>
        /// ディスパッチャを取得します。
        /// </summary>
        /// <returns>ディスパッチャ</returns>
        public static Dispatcher GetDispatcher()
        {
            var app = Application.Current;
            // Without a WPF Application, Dispatcher.CurrentDispatcher returns the calling thread's
            // dispatcher and creates one if the thread has none.
            var dispatcher = app != null ? app.Dispatcher : Dispatcher.CurrentDispatcher;
            return dispatcher;
        }

        /// <summary>
        /// 文字列が数字、記号、英字かどうか判定します。
        /// </summary>
        /// <param name="targetString">対象の文字列</param>
        /// <returns>True:値は数値、記号、英字、False:値はそれ以外</returns>
        public static bool IsLetter(string targetString)
        {
            bool isResult = true;

            // The pattern needs at least one character, so an empty string gives false; a null
            // string makes Regex.Match throw ArgumentNullException.
            if (!Regex.Match(targetString, "^[a-zA-Z0-9!-/:-@¥[-`{-~]+$").Success)
            {
                isResult = false;
            }
            return isResult;
        }
    }
}
