/*
 * Writes the three store customization events to the logging system under one category, each event
 * with its own id. Messages are formatted from resource strings with the customization point name
 * or the exception.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.ResourcesCommon.Customization.Properties;

using System;

namespace Obrotro.DeliveryServices.ResourcesCommon.Customization
{
    [LoggingConstantsClass]
    public static class ModifiersLogger
    {
        /// <summary>
        /// The attribute names this category for the logging system.
        /// </summary>
        [LoggingCategory("Obrotro Store Customization")]
        private const short Category = 100;

        /// <summary>
        /// These ids identify the three events within the category.
        /// </summary>
        private const short IdExceptionThrownInCustomizationCode = 1;
        private const short IdLogReturnedNullResult = 2;
        private const short IdLogValidationFailed = 3;

        public static void LogExceptionThrownInCustomizationCode(Exception ex, bool isError)
        {
            string message = string.Format(Obrotro.DeliveryServices.ResourcesCommon.Customization.Properties.Resources.ExceptionThrownInCustomizationCode, ex);
            // The caller picks the severity: error when isError is true, otherwise warning.
            MessageType type = isError ? MessageType.Error : MessageType.Warning;
            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(IdExceptionThrownInCustomizationCode, Category, type, ex, message);
        }

        public static void LogReturnedNullResult(string customizationPointName)
        {
            string message = string.Format(Obrotro.DeliveryServices.ResourcesCommon.Customization.Properties.Resources.CustomizationReturnedNull, customizationPointName);
            // No exception is attached, because this event reports a null return, not a throw.
            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(IdLogReturnedNullResult, Category, MessageType.Error, null, message);
        }

        public static void LogValidationFailed(string customizationPointName, Exception ex)
        {
            // CustomizeInputParameters calls this before rethrowing, so the failure is logged even
            // if the caller catches it.
            string message = string.Format(Obrotro.DeliveryServices.ResourcesCommon.Customization.Properties.Resources.CustomizationValidationFailed, customizationPointName, ex);
            Obrotro.DeliveryServices.Logging.Common.Logger.LogMessage(IdLogValidationFailed, Category, MessageType.Error, ex, message);
        }
    }
}
