using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;


namespace Obrotro.DeliveryServices.DazzleResources.Subscription
{
    /// <summary>
    /// Logs the subscription events.
    /// </summary>
    [LoggingConstantsClass]
    public static class SubscriptionLogger
    {
        /// <summary>
        /// Subscription events
        /// </summary>
        [LoggingCategory("Resource Subscription")]
        private const Int16 Category = 2003;

        #region Logging Codes

        /// <summary>
        /// Event codes are unique only within Category 2003, so a new code must take the next free
        /// number and existing ones must never be renumbered.
        /// </summary>
        private const Int16 DataSourceErrorCode = 1;
        private const Int16 DataConflictSubscribeCode = 2;
        private const Int16 DataConflictUnsubscribeCode = 3;
        private const Int16 DataConflictFolderOperationsCode = 4;
        private const Int16 DataConflictListFoldersCode = 5;
        private const Int16 DataConflictUpdateSubscriptionCode = 6;
        /// <summary>
        /// This constant has no Code suffix like the others, but it is used the same way as the
        /// event code for the properties-size event.
        /// </summary>
        private const Int16 DataConflictPropertiesTooLarge = 7;
        private const Int16 DataSourceUnavailableCode = 8;

        #endregion

        /// <summary>
        /// Logs the data source error.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataSourceError(string connectionString, string providerName, Exception exception)
        {
            // The connection string is formatted verbatim into the logged message, so whatever it
            // holds ends up in the log.
            var message = string.Format(Resources.DataSourceError, connectionString, providerName);
            Logger.LogMessage(DataSourceErrorCode, Category, MessageType.Error, exception, message);
        }

        /// <summary>
        /// Logs the data source unavailable.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="providerName">Name of the provider.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataSourceUnavailable(string connectionString, string providerName, Exception exception)
        {
            // Same arguments and order as LogDataSourceError; only the event code and the resource
            // text differ.
            var message = string.Format(Resources.DataSourceUnavailable, connectionString, providerName);
            Logger.LogMessage(DataSourceUnavailableCode, Category, MessageType.Error, exception, message);
        }

        /// <summary>
        /// Logs the data conflict subscribe.
        /// </summary>
        /// <param name="messageType">Type of the messages.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataConflictSubscribe(MessageType messageType, string resourceId, Exception exception)
        {
            // The resource text has a single placeholder, so only the resource id is formatted;
            // the exception is passed separately to the logger.
            var message = string.Format(Resources.DataConflictSubscribe, resourceId);
            Logger.LogMessage(DataConflictSubscribeCode, Category, messageType, exception, message);
        }

        /// <summary>
        /// Logs the data conflict unsubscribe.
        /// </summary>
        /// <param name="messageType">Type of the messages.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataConflictUnsubscribe(MessageType messageType, string resourceId, Exception exception)
        {
            var message = string.Format(Resources.DataConflictUnsubscribe, resourceId);
            Logger.LogMessage(DataConflictUnsubscribeCode, Category, messageType, exception, message);
        }

        /// <summary>
        /// Logs the data conflict update subscription.
        /// </summary>
        /// <param name="messageType">Type of the messages.</param>
        /// <param name="resourceId">The resource identifier.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataConflictUpdateSubscription(MessageType messageType, string resourceId, Exception exception)
        {
            // The resource id fills the quoted placeholder of the update-subscription message.
            var message = string.Format(Resources.DataConflictUpdateSubscription, resourceId);
            Logger.LogMessage(DataConflictUpdateSubscriptionCode, Category, messageType, exception, message);
        }

        /// <summary>
        /// Logs the data conflict folder operations.
        /// </summary>
        /// <param name="messageType">Type of the messages.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataConflictFolderOperations(MessageType messageType, Exception exception)
        {
            // The message is passed as-is with no string.Format call, so any placeholder in the
            // resource text stays literal.
            var message = Resources.DataConflictFolderOperations;
            Logger.LogMessage(DataConflictFolderOperationsCode, Category, messageType, exception, message);
        }

        /// <summary>
        /// Logs the data conflict list folders.
        /// </summary>
        /// <param name="messageType">Type of the messages.</param>
        /// <param name="exception">The exception.</param>
        public static void LogDataConflictListFolders(MessageType messageType, Exception exception)
        {
            // No arguments are formatted in, so one event covers every folder-listing failure.
            var message = Resources.DataConflictListFolders;
            Logger.LogMessage(DataConflictListFoldersCode, Category, messageType, exception, message);
        }

        /// <summary>
        /// Logs the data conflict properties too large.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="maximumSize">The maximum size.</param>
        public static void LogDataConflictPropertiesTooLarge(int size, int maximumSize)
        {
            // Size comes first and the maximum second, matching placeholders {0} and {1} in the
            // resource text.
            var message = string.Format(Resources.DataConflictPropertiesMaximumSizeExceeded, size, maximumSize);
            // This event is always logged as an error and has no exception attached, unlike the
            // other conflict events, which take a caller-chosen message type.
            Logger.LogMessage(DataConflictPropertiesTooLarge, Category, MessageType.Error, null, message);
        }
    }
}
