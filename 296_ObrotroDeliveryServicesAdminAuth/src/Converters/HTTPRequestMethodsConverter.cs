/*
 * WPF value converter between the HttpRequestMethods value held by the view model and the
 * EnumContainer items of HTTPRequestMethodsEnumeration used by the view.
 */
using System;
using System.Linq;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Models;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.SamlForms.Converters
{
    public class HTTPRequestMethodsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var httpType = (HttpRequestMethods)value;
            var httpTypeEnumeration = new HTTPRequestMethodsEnumeration();
            // Finds the container whose OriginalValue equals the input and returns the
            // enumeration's indexer entry for that value, or null when none matches.
            return httpTypeEnumeration.Where(enumContainer => enumContainer.OriginalValue == httpType)
                .Select(enumContainer => httpTypeEnumeration[enumContainer.OriginalValue]).FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null selection converts back to null instead of failing the cast.
            if (value == null)
                return null;

            return ((EnumContainer<HttpRequestMethods>)value).OriginalValue;
        }
    }
}
