using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.Presentation.Properties;

namespace Obrotro.DeliveryServices.Admin.Presentation.Converters
{
    /// <summary>
    /// Converts a length to the given percentage of it (the parameter, 0 to 100): 400 with 25
    /// gives 100.
    /// </summary>
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(parameter is IConvertible))
            {
                throw new ArgumentException(Resources.Converter_Unrecognised_Parameter_Error, "parameter");
            }

            return System.Convert.ToDouble(value, culture) * System.Convert.ToDouble(parameter, culture) / 100;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
