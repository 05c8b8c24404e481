namespace Obrotro.DeliveryServices.DazzleResources.Web
{
    using System;

    using Obrotro.DeliveryServices.DazzleResources.Web.Properties;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;

    /// <summary>
    /// Exposes methods for logging informational and error messages relating to the Dazzle_Resources module.
    /// </summary> 
    [LoggingConstantsClass]
    public static class DazzleResourcesLogger
    {
        /// <summary>
        /// Category identifier for events raised by the Dazzle_Resources module.
        /// Range assigned to this module: [2000-2999]
        /// </summary>
        [LoggingCategory("Dazzle Resources")]
        private const short Category = 2002;

        /// <summary>
        /// Message codes are numbered within Category 2002. Each value identifies one kind of event
        /// in the log, so existing numbers should not be reused or reordered.
        /// </summary>
        private const short FailedToGenerateUserStringCode = 1;

        private const short NoUserSidClaimFoundCode = 2;

        private const short WorkflowAdaptorExceptionCode = 3;

        private const short WorkflowAdaptorUnavailableCode = 4;

        private const short AutoProvisionedAppNotSubscribedCode = 5;

        private const short DataStoreFailureCode = 6;

        private const short FailedToUpdateResourceImageCacheCode = 7;

        /// <summary>
        /// The failed to generate user string.
        /// </summary>
        public static void LogFailedToGenerateUserString()
        {
            var text = Resources.FailedToGenerateUserString;
            Logger.LogMessage(FailedToGenerateUserStringCode, Category, MessageType.Warning, null, text);
        }

        /// <summary>
        /// Logging when no user SID claim is found.
        /// </summary>
        public static void LogNoUserSidClaimFound()
        {
            var text = Resources.NoUserSidClaimFound;
            Logger.LogMessage(NoUserSidClaimFoundCode, Category, MessageType.Warning, null, text);
        }

        /// <summary>
        /// Logging when a workflow adaptor exception occurs.
        /// </summary>
        /// <param name="adaptorName">
        /// The adaptor Name.
        /// </param>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void LogWorkflowAdaptorException(string adaptorName, Exception exception)
        {
            // A null adaptor name is logged as "?" so that the formatting never receives null for
            // the name.
            var text = string.Format(Resources.WorkflowAdaptorException, adaptorName ?? "?");
            Logger.LogMessage(WorkflowAdaptorExceptionCode, Category, MessageType.Warning, exception, text);
        }

        /// <summary>
        /// Logging when a workflow adaptor is not available.
        /// </summary>
        /// <param name="adaptorName">
        /// The adaptor Name.
        /// </param>
        public static void LogWorkflowAdaptorUnavailable(string adaptorName)
        {
            var text = string.Format(Resources.WorkflowAdaptorUnavailable, adaptorName ?? "?");
            Logger.LogMessage(WorkflowAdaptorUnavailableCode, Category, MessageType.Warning, null, text);
        }

        /// <summary>
        /// Logging when a auto-provisioned application has not been subscribed.
        /// </summary>
        /// <param name="applicationId">
        /// The application Id.
        /// </param>
        public static void LogAutoProvisionedAppHasNotBeenSubscribedError(string applicationId)
        {
            // No null guard here. string.Format simply formats a null applicationId as empty text.
            var text = string.Format(Resources.AutoProvisionedAppHasNotBeenSubscribed, applicationId);
            Logger.LogMessage(AutoProvisionedAppNotSubscribedCode, Category, MessageType.Warning, null, text);
        }

        /// <summary>
        /// Logging when auto-provisioning fails.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void LogAutoProvisionedFailure(Exception exception)
        {
            // Format has no arguments here, so a placeholder in the resource text would throw a
            // FormatException instead of logging.
            var text = string.Format(Resources.AutoProvisionFailure);
            // This reuses the not-subscribed code 5, so auto-provision failures and unsubscribed
            // apps share one event code and differ only in text and exception.
            Logger.LogMessage(AutoProvisionedAppNotSubscribedCode, Category, MessageType.Warning, exception, text);
        }

        /// <summary>
        /// The log data store failure.
        /// </summary>
        public static void LogDataStoreFailure()
        {
            // No exception is passed, so the log entry has only the resource text and no failure
            // details.
            var text = string.Format(Resources.DataStoreFailure);
            Logger.LogMessage(DataStoreFailureCode, Category, MessageType.Warning, null, text);
        }

        public static void LogFailedToUpdateResourceImageCache()
        {
            Logger.LogMessage(FailedToUpdateResourceImageCacheCode, Category, MessageType.Warning, null, Resources.FailedToUpdateResourceImageCache);
        }
    }
}
