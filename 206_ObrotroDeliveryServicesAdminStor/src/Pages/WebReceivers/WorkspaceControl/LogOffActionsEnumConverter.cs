/*
 * Converts a LogoffAction to its localized entry from LogoffActionTypesEnumeration for display,
 * and a selected entry back to the action.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.WorkspaceControl
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Obrotro.DeliveryServices.Admin.Utils.Enum;

    using Obrotro.StoreFront.Model.ReceiverForWeb;

    public class LogoffActionsEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed LogoffAction; null or any other type makes the cast throw.
            var settingType = (LogoffAction)value;
            var settingTypes = new LogoffActionTypesEnumeration();

            // FirstOrDefault returns null when no entry's OriginalValue matches.
            return settingTypes.Where(enumContainer => enumContainer.OriginalValue == settingType).Select(enumContainer => settingTypes[enumContainer.OriginalValue]).FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null passes through unchanged; any other value must be an
            // EnumContainer<LogoffAction>.
            return value == null
                       ? null
                       : ((EnumContainer<LogoffAction>)value).OriginalValue;
        }
    }
}
