/*
 * Multi-binding converter that returns true only when every bound value is true, and true for an
 * empty array; each value is cast to bool, so a non-Boolean entry throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Obrotro.DeliveryServices.Install.Tools.Shared.Converters
{
    public class BoolAndMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (bool value in values)
            {
                if (!value)
                    return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
