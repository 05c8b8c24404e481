/*
 * Binding converter between a wizard page enum value and its integer index. Convert unboxes the
 * incoming value as Int32. ConvertBack rebuilds a member of whatever enum type the binding
 * targets.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Obrotro.DeliveryServices.Install.ServerSetup.Core;

namespace Obrotro.DeliveryServices.Install.ServerSetup.Converters
{
    [ValueConversion(typeof(WizardPageIndexToIntConverter), typeof(Int32))]
    public class WizardPageIndexToIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var num = (Int32)value;

            return num;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Enum.ToObject throws if targetType is not an enum type.
            return Enum.ToObject(targetType, value);
        }
    }
}
