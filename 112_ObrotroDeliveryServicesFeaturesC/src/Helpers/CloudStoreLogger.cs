using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Features.CloudStore.Service.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using System;

namespace Obrotro.DeliveryServices.Features.CloudStore.Service.Helpers
{
    /// <summary> Class containing CloudStore logger methods.</summary>
    [LoggingConstantsClassAttribute]
    public static class CloudStoreLogger
    {
        /// <summary> Category ID base for all logging messages. </summary>
        [LoggingCategoryAttribute("Cloud Store Service")]
        public static readonly short CloudStoreServiceCategory = 32001;

        /// <summary>
        /// Event codes are combined with CloudStoreServiceCategory, so each value must stay unique
        /// within this category.
        /// </summary>
        private const short ServiceFailedCode = 1;
        private const short PerformOperationFailedCode = 2;

        /// <summary>
        /// Both the trace and the event log are written, so a failure shows up even when tracing is
        /// off.
        /// </summary>
        private static readonly Tracer tracer = CloudStoreTracer.Tracer;

        /// <summary>
        /// Log the service failure
        /// </summary>
        /// <param name="ex">Exception which caused the failure</param>
        public static void ServiceFailed(Exception ex)
        {
            tracer.WriteError("Cloud Store Service failed: {0}", ex);
            // Both resource strings contain a {0} placeholder that is not filled here; the message
            // text comes from Resources as stored.
            Logger.LogMessage(ServiceFailedCode, CloudStoreServiceCategory, MessageType.LOGGING_ERROR, ex, Resources.ServiceFailed);
        }

        /// <summary>
        /// Log that the requested operation failed
        /// </summary>
        /// <param name="ex">Exception which caused the failure</param>
        public static void PerformOperationFailed(Exception ex)
        {
            tracer.WriteError("The requested operation failed: {0}", ex);
            Logger.LogMessage(PerformOperationFailedCode, CloudStoreServiceCategory, MessageType.LOGGING_ERROR, ex, Resources.PerformOperationFailed);
        }
    }
}
