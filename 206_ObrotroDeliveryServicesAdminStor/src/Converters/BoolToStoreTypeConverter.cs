/*
 * Turns a bound bool into one of two localized store-authentication strings for one-way display. A
 * non-bool value, null included, yields an empty string.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Obrotro.DeliveryServices.Admin.Stores.Properties;

    public class BoolToStoreTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool
                ? ((bool)value) ? Resources.WebReceiversControl_AuthenticatedStore_No : Resources.WebReceiversControl_AuthenticatedStore_Yes
                : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only display is supported, so any binding that writes back through this converter
            // throws.
            throw new NotSupportedException();
        }
    }
}
