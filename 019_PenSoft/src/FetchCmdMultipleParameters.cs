/*
 * Passes a multi-binding's values on as a shallow copy of the array. The fetch command reads that
 * copy as its object array of parameters.
 */
using System;
using System.Windows.Data;

namespace PenSoft
{
    public class FetchCmdMultipleParameters : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
