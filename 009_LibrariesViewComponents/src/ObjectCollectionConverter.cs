using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace Libraries.ViewComponents
{
    /// <summary>
    /// Wraps a binding value in the ObservableCollection&lt;object&gt; that the address book's
    /// delete command takes as its parameter.
    /// </summary>
    public class ObjectCollectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new ObservableCollection<object>() { value };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
