/*
 * One-way binding converter that gives true when the value's string form is non-empty.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace ScoutUtil.Utils.Common
{
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and empty give false, while whitespace such as " " still gives true.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return false;

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}
