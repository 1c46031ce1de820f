using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;


namespace PenSoft
{
	/// <summary>
	/// Converts Null Values to DependencyProperty.UnsetValue
	/// </summary>
	public class NullImageConverter : IValueConverter
	{
		/// <summary>
		/// Convert function
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returning UnsetValue makes the binding use its fallback or default value instead of
			// setting a null image.
			if (value == null)
			{
				return DependencyProperty.UnsetValue;
			}

			return value;
		}

		/// <summary>
		/// Converting back is not supported
		/// </summary>
		/// <param name="value"></param>
		/// <param name="targetType"></param>
		/// <param name="parameter"></param>
		/// <param name="culture"></param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
