/*
 * Gathers the values of a WPF multi-binding into one ConvertedContactData by their runtime type. A
 * list becomes ListOfContacts, a ContactData becomes the selected contact and a bool becomes the
 * checked state. Null values and values of other types are ignored, and a later value of the same
 * kind replaces an earlier one.
 */
using System.Collections;
using System;
using System.Globalization;
using System.Windows.Data;

namespace PenSoft
{
    public class ContactDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            ConvertedContactData fetchData = new ConvertedContactData();
            foreach (var list in values)
            {
                if (list is IList)
                {
                    fetchData.ListOfContacts = list as IList;
                }
                else if (list is ContactData)
                {
                    fetchData.SelectedContactData = list as ContactData;
                }
                else if (list is bool)
                {
                    fetchData.IsChecked = (bool)list;
                }
            }
            return fetchData;
        }

        /// <summary>
        /// The binding is one-way, so converting back is refused.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
