/*
 * WPF value converter between an HTML5Settings value and its EnumContainer from
 * HTML5TypesEnumeration. This lets a bound selector show resource text while the source property
 * keeps the enum.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Obrotro.DeliveryServices.Admin.Utils.Enum;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class HTML5TypesEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var intervalType = (HTML5Settings)value;
            var intervalTypeEnumeration = new HTML5TypesEnumeration();

            // A new enumeration is built on each call, and the container whose OriginalValue
            // matches is returned, or null if none matches. A null or non-HTML5Settings value
            // makes the cast throw.
            return intervalTypeEnumeration.Where(enumContainer => enumContainer.OriginalValue == intervalType).Select(enumContainer => intervalTypeEnumeration[enumContainer.OriginalValue]).FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Null maps back to null; any other value must be an EnumContainer<HTML5Settings>.
            return ((EnumContainer<HTML5Settings>)value).OriginalValue;
        }
    }
}
