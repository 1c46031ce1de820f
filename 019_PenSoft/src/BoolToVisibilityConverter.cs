using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PenSoft
{
    /// <summary>
    /// Converts a bool to a visibility enumeration
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts from bool to enum
        /// </summary>
        /// <param name="value">Value to be converted</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter to be received</param>
        /// <param name="culture">Culture of the object</param>
        /// <returns>Returns the converted value</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The direct cast throws on null or on any non-bool value, so the binding source must
            // always supply a bool. False gives Collapsed, not Hidden, so the element takes no
            // layout space.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// for deconversion 
        /// </summary>
        /// <param name="value">Value to be converted</param>
        /// <param name="targetType">Target Type</param>
        /// <param name="parameter">Parameter to be received</param>
        /// <param name="culture">Culture of the object</param>
        /// <returns>Returns the converted value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: any TwoWay binding that writes back through this converter will throw.
            throw new NotImplementedException();
        }
    }
}
