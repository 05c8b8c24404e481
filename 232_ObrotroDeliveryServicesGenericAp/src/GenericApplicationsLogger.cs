/*
 * Builds localized warning messages for generic-application failures and writes them through the
 * shared logger under one category. Each method fills a resource string with the section name,
 * image location or path involved. It then logs the message as a warning with its own code,
 * attaching the causing exception when one is given.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.GenericApplications.Properties;
using System;

namespace Obrotro.DeliveryServices.GenericApplications
{
    [LoggingConstantsClass]
    public static class GenericApplicationsLogger
    {
        /// <summary>
        /// Every message below is logged under this category, which is tagged with the name
        /// "Generic Applications".
        /// </summary>
        [LoggingCategory("Generic Applications")]
        internal const short Category = 2004;

        /// <summary>
        /// Codes 1 to 4 only need to be distinct within Category, since a code and Category
        /// together identify a message.
        /// </summary>
        internal const short MissingGenericApplicationsConfigurationCode = 1;
        internal const short InvalidGenericApplicationsConfigurationCode = 2;
        internal const short InvalidImageLocationCode = 3;
        internal const short InvalidIcoFileCode = 4;

        /// <summary>
        /// The exception is optional; the manager passes none when the section is absent rather
        /// than unreadable.
        /// </summary>
        public static void LogMissingConfigurationError(string sectionName, Exception exception = null)
        {
            var message = string.Format(Resources.MissingGenericApplicationsConfiguration, sectionName);
            Logger.LogMessage(MissingGenericApplicationsConfigurationCode, Category, MessageType.Warning, exception, message);
        }

        public static void LogInvalidConfigurationError(string sectionName, Exception exception = null)
        {
            var message = string.Format(Resources.InvalidGenericApplicationsConfiguration, sectionName);
            Logger.LogMessage(InvalidGenericApplicationsConfigurationCode, Category, MessageType.Warning, exception, message);
        }

        public static void LogInvalidImageLocationError(string imageLocation, Exception exception = null)
        {
            var message = string.Format(Resources.InvalidImageLocation, imageLocation);
            Logger.LogMessage(InvalidImageLocationCode, Category, MessageType.Warning, exception, message);
        }

        public static void LogInvalidIcoFileError(string path, Exception exception = null)
        {
            var message = string.Format(Resources.InvalidIcoFile, path);
            Logger.LogMessage(InvalidIcoFileCode, Category, MessageType.Warning, exception, message);
        }
    }
}
