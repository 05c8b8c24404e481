namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    using Obrotro.DeliveryServices.ConfigurationApi.Provider.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    using System;

    /// <summary>
    /// Configuration API provider constants
    /// </summary>
    [LoggingConstantsClassAttribute]
    public static class ProviderLogger
    {
        /// <summary>
        /// The category number and its attribute name identify these messages in the log; changing
        /// either separates new entries from earlier ones.
        /// </summary>
        [LoggingCategoryAttribute("Configuration Api")]
        private const short Category = 2870;

        private const short DataCollectionFailedCode = 1;

        /// <summary>
        /// Log a summary data collection failure
        /// </summary>
        /// <param name="exception">The exception from the failure</param>
        public static void LogDataCollectionFailure(Exception exception)
        {
            // Only the resource text and the exception are logged; the caller still builds its own
            // error result.
            Logger.LogMessage(DataCollectionFailedCode, Category, MessageType.Error, exception, Resources.DataCollectionFailed);
        }
    }
}
