/*
 * WPF value converter between an InstallerSourceType value and its EnumContainer from
 * UpgradeSourceOptionsEnumeration. It lets a bound selector show resource text while the source
 * property keeps the enum.
 */
namespace Obrotro.DeliveryServices.Admin.Stores.Pages.WebReceivers.ConfigureHTML5
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    using Obrotro.DeliveryServices.Admin.Utils.Enum;
    using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

    public class UpgradeSourceOptionEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var installerSourceType = (InstallerSourceType)value;
            var installerSourceTypeEnumeration = new UpgradeSourceOptionsEnumeration();

            // A new enumeration is built on each call, and the container whose OriginalValue
            // matches is returned, or null if no entry matches. A null or other-typed value makes
            // the cast throw.
            return installerSourceTypeEnumeration.Where(enumContainer => enumContainer.OriginalValue == installerSourceType).Select(enumContainer => installerSourceTypeEnumeration[enumContainer.OriginalValue]).FirstOrDefault();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // Null maps back to null; any other value must be an
            // EnumContainer<InstallerSourceType>.
            return ((EnumContainer<InstallerSourceType>)value).OriginalValue;
        }
    }
}
