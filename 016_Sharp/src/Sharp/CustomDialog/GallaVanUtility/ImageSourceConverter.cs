/*
 * Presents a System.Drawing Bitmap bound value as a WPF BitmapImage, passing the conversion to
 * Utility.convertBitmapToBitmapImage; conversion back is refused.
 */
using GallaVan;
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Windows.Threading;

namespace Sharp.CustomDialog.GallaVanUtility
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a Bitmap becomes null here and is handed on to the helper as is.
            Bitmap _bmp = value as Bitmap;

            BitmapImage _img = Utility.convertBitmapToBitmapImage(_bmp);

            return _img;

        }        
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a two-way binding that writes back throws here.
            throw new NotSupportedException();
        }
    }
}
