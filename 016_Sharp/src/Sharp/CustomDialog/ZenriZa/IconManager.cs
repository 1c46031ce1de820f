using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Sharp.CustomDialog.ZenriZa
{
    /// <summary>
    /// The shell's icon for a file, as a WPF image.
    /// </summary>
    internal static class IconManager
    {
        public static BitmapSource GetFileIcon(string path)
        {
            return GetLargeIcon(path, false);
        }

        /// <summary>
        /// The icon associated with the file; with large set it is returned frozen so that other
        /// threads may use it.
        /// </summary>
        public static BitmapSource GetLargeIcon(string path, bool large)
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(path))
            {
                if (icon == null)
                    return null;
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                if (large)
                    source.Freeze();
                return source;
            }
        }
    }
}
