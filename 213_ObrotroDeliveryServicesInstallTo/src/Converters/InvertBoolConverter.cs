/*
 * Negates a Boolean in both directions of a binding through one shared helper; any value that is
 * not a Boolean, null included, becomes DependencyProperty.UnsetValue, which the binding treats as
 * having no value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.Converters
{
    public sealed class InvertBoolConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        private static Object Invert(Object value)
        {
            if (!(value is Boolean))
            {
                return DependencyProperty.UnsetValue;
            }

            return !(Boolean) value;
        }
    }
}
