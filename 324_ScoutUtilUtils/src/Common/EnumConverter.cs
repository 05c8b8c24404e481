/*
 * Binding converter that reports whether the value equals the parameter; converting back returns
 * the parameter only for true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ScoutUtil.Utils.Common
{
    public class EnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False returns Binding.DoNothing, so the source keeps its value.
            return value.Equals(true) ? parameter : Binding.DoNothing;
        }
    }
}
