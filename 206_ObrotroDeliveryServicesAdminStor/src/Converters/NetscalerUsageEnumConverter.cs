using System;
using System.Windows.Data;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Utils.Enum;

namespace Obrotro.DeliveryServices.Admin.Stores.Converters
{
    /// <summary>
    /// This is a converter to convert an enum to localized text
    /// </summary>
    public class NetscalerUsageEnumConverter : IValueConverter
    {
        /// <summary>
        /// converter from NetscalerUsage to text
        /// </summary>
        /// <param name="value">data binding for NetscalerUsage</param>
        /// <param name="targetType">target that display the text</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">culture of the locale</param>
        /// <returns>text in the locale</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws if the bound value is null or of another type.
            NetscalerUsage key = (NetscalerUsage)value;
            // A new lookup collection is built on every conversion, so the localized text follows
            // the current resource culture.
            NetscalerUsageEnumeration enumObject = new NetscalerUsageEnumeration();
            foreach (EnumContainer<NetscalerUsage> item in enumObject)
            {
                // Only values present in the lookup collection get text; any other value returns
                // null.
                if (item.OriginalValue == key)
                {
                    return enumObject[key];
                }
            }

            return null;
        }

        /// <summary>
        /// converter from the selected item back to NetscalerUsage
        /// </summary>
        /// <param name="value">DATA BINDING FOR ENUM</param>
        /// <param name="targetType">TARGET ENUM</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">UNUSED</param>
        /// <returns>enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The combo box selects an EnumContainer, so converting back unwraps its
            // OriginalValue; a null selection stays null.
            return value == null ? null : ((EnumContainer<NetscalerUsage>)value).OriginalValue;
        }
    }

    /// <summary>
    /// This is a converter to convert an enum for access gateway version to localized text
    /// </summary>
    public class AccessGatewayVersionEnumConverter : IValueConverter
    {
        /// <summary>
        /// converter from AccessGatewayVersion to text
        /// </summary>
        /// <param name="value">data binding for AccessGatewayVersion</param>
        /// <param name="targetType">target that display the text</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">culture of the locale</param>
        /// <returns>text in the locale</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws if the bound value is null or of another type.
            AccessGatewayVersion key = (AccessGatewayVersion)value;
            AccessGatewayVersionEnumeration enumObject = new AccessGatewayVersionEnumeration();
            // Any value missing from the lookup collection returns null instead of text.
            foreach (EnumContainer<AccessGatewayVersion> item in enumObject)
            {
                if (item.OriginalValue == key)
                {
                    return enumObject[key];
                }
            }

            return null;
        }

        /// <summary>
        /// converter from the selected item back to AccessGatewayVersion
        /// </summary>
        /// <param name="value">DATA BINDING FOR ENUM</param>
        /// <param name="targetType">TARGET ENUM</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">locale</param>
        /// <returns>enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The selected EnumContainer is unwrapped to its AccessGatewayVersion; a null
            // selection stays null.
            return value == null ? null : ((EnumContainer<AccessGatewayVersion>)value).OriginalValue;
        }
    }

    /// <summary>
    /// This is a converter to convert an enum for deployment mode to localized text
    /// </summary>
    public class DeploymentModeEnumConverter : IValueConverter
    {
        /// <summary>
        /// converter from DeploymentMode to text
        /// </summary>
        /// <param name="value">data binding for DeploymentMode</param>
        /// <param name="targetType">target that display the text</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">culture of the locale</param>
        /// <returns>text in the locale</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws if the bound value is null or of another type.
            DeploymentMode key = (DeploymentMode)value;
            DeploymentModeEnumeration enumObject = new DeploymentModeEnumeration();
            // Any value missing from the lookup collection returns null instead of text.
            foreach (EnumContainer<DeploymentMode> item in enumObject)
            {
                if (item.OriginalValue == key)
                {
                    return enumObject[key];
                }
            }

            return null;
        }

        /// <summary>
        /// converter from the selected item back to DeploymentMode
        /// </summary>
        /// <param name="value">DATA BINDING FOR ENUM</param>
        /// <param name="targetType">TARGET ENUM</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">locale</param>
        /// <returns>enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The selected EnumContainer is unwrapped to its DeploymentMode; a null selection
            // stays null.
            return value == null ? null : ((EnumContainer<DeploymentMode>)value).OriginalValue;
        }
    }
}
