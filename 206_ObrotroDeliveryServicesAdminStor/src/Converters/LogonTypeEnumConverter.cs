namespace Obrotro.DeliveryServices.Admin.Stores.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
    using Obrotro.DeliveryServices.Admin.Utils.Enum;

    /// <summary>
    /// This is a converter to convert data bound Logon Type to text.
    /// </summary>
    public abstract class LogonTypeEnumConverterBase<TLogonTypeEnum> : IValueConverter
        where TLogonTypeEnum : LogonTypeEnumerationBase, new()
    {
        // This is the missing type of enum.  
        private const Int32 MISSING_ENUM = 5;

        /// <summary>
        /// converter from Logon Type to text
        /// </summary>
        /// <param name="value">data binding for logon type</param>
        /// <param name="targetType">target that display the text</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">culture of the locale</param>
        /// <returns>text in the locale</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            LogonType key = (LogonType)value;

            // Value 5 is checked before the generic lookup, so it gets text even when
            // TLogonTypeEnum does not list it.
            if (key == (LogonType)MISSING_ENUM)
            {
                LogonTypeGatewayKnowsEnumeration enum2Object = new LogonTypeGatewayKnowsEnumeration();
                // Value 5 is shown with the text stored for LogonType 0 in that collection.
                return enum2Object[(LogonType)0]; // the missing enum is the first one 
            }

            TLogonTypeEnum enumObject = new TLogonTypeEnum();
            foreach (EnumContainer<LogonType> item in enumObject)
            {
                if (item.OriginalValue == key)
                {
                    return enumObject[key];
                }
            }

            // Any other value missing from TLogonTypeEnum returns null.
            return null;
        }

        /// <summary>
        /// converter from the selected item back to Logon Type
        /// </summary>
        /// <param name="value">DATA BINDING FOR ENUM</param>
        /// <param name="targetType">TARGET ENUM</param>
        /// <param name="parameter">UNUSED</param>
        /// <param name="culture">UNUSED</param>
        /// <returns>enum value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unwraps the selected container; value 5 is never produced here unless the container
            // itself holds it.
            return value == null ? null : ((EnumContainer<LogonType>)value).OriginalValue;
        }
    }

    /// <summary>
    /// Converts LogonType values to their corresponding localized text
    /// </summary>
    public class LogonTypeEnumConverter : LogonTypeEnumConverterBase<LogonTypeEnumeration>
    {
    }

    /// <summary>
    /// Converts SmartCardFallback values to their corresponding localized text
    /// </summary>
    public class SmartCardFallbackEnumConverter : LogonTypeEnumConverterBase<SmartCardFallbackEnumeration>
    {
    }
}
