/*
 * Converts a bound value to Visible or Collapsed for WPF: null, or a value whose ToString() is
 * empty, is Collapsed, and anything else is Visible; the conversion is one-way only.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace ScoutUtil.Utils.Common
{
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return Visibility.Collapsed;

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
