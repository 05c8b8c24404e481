/*
 * One-way binding converter that negates a boolean; converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ScoutUtil.Utils.Common
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws unless the binding target is bool, and a non-bool value fails the cast.
            if (targetType != typeof(bool))
                throw new InvalidOperationException("The target must be a boolean");

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
