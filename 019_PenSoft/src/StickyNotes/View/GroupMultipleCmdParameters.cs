/*
 * Multi-binding converter that passes all bound values to a command as one object array copied
 * with Clone; converting back throws NotSupportedException.
 */
using System;
using System.Windows.Data;

namespace PenSoft.StickyNotes.View
{
    public class GroupMultipleCmdParameters : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
