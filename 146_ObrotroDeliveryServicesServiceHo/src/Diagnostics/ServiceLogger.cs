/*
 * Reports service-hosting events twice: once to the ServiceHosting tracer from TraceHelper, and
 * once through Logger.LogMessage under category 5000. The Logger call carries a short event code,
 * a message type, the exception if there is one, and a message text from Resources.
 * HostingWindowsService and ServiceHostingController call these static methods when services open,
 * close or fault, or fail to start or stop. The class keeps no state of its own.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Properties;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;

namespace Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Diagnostics
{
    [LoggingConstantsClass]
    public class ServiceLogger
    {
        /// <summary>
        /// Every method below logs under this category, and the LoggingCategory attribute attaches
        /// its display name to the value.
        /// </summary>
        [LoggingCategory("Service Hosting")]
        public static readonly short ServiceHostingServiceCategory = 5000;

        /// <summary>
        /// Event codes passed as the first argument to Logger.LogMessage. Each method picks one,
        /// and the same number is used by more than one event, so a code alone does not identify
        /// which method logged.
        /// </summary>
        private const short ServiceErrorCode = 1;
        private const short TerminationTimeoutCode = 2;
        private const short TerminationExceptionCode = 3;
        private const short ServiceOpenedCode = 2;
        private const short ServiceClosingCode = 5;
        private const short ServiceFaultedCode = 6;

        private const short ErrorClosingServiceCode = 7;

        public static void ServiceError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Exception thrown by Service Hosting: {0}", ex);

            Logger.LogMessage(
                ServiceErrorCode,
                ServiceHostingServiceCategory,
                MessageType.ERROR,
                ex,
                Resources.ServiceError);
        }

        public static void TerminationTimeout(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Service timed out during termination. Error was: {0}", ex);

            Logger.LogMessage(
                TerminationTimeoutCode,
                ServiceHostingServiceCategory,
                MessageType.ERROR,
                ex,
                Resources.TerminateTimeout);
        }

        public static void TerminationError(Exception ex)
        {
            TraceHelper.Tracer.WriteError("Exception thrown by Service Hosting during termination: {0}", ex);

            Logger.LogMessage(
                TerminationExceptionCode,
                ServiceHostingServiceCategory,
                MessageType.ERROR,
                ex,
                Resources.TerminateException);
        }

        /// <summary>
        /// The URI is formatted into the resource text, so the logged message carries the endpoint
        /// even though no exception is passed.
        /// </summary>
        public static void ServiceOpened(Uri endpointUri)
        {
            TraceHelper.Tracer.WriteInformation("Hosted service opened endpoint at: {0}", endpointUri);

            Logger.LogMessage(
                ServiceOpenedCode,
                ServiceHostingServiceCategory,
                MessageType.INFORMATION,
                null,
                String.Format(Resources.ServiceOpenedFormat, endpointUri));
        }

        public static void ServiceClosing()
        {
            TraceHelper.Tracer.WriteInformation("Hosted service is closing");

            Logger.LogMessage(
                ServiceClosingCode,
                ServiceHostingServiceCategory,
                MessageType.INFORMATION,
                null,
                Resources.ClosingService);
        }

        public static void ServiceFaulted()
        {
            // Traced at information level but sent to Logger with MessageType.ERROR.
            TraceHelper.Tracer.WriteInformation("A hosted service faulted");

            Logger.LogMessage(
                ServiceFaultedCode,
                ServiceHostingServiceCategory,
                MessageType.ERROR,
                null,
                Resources.ServiceFaulted);
        }

        public static void ServiceFailingDuringStop(IWcfServiceControl serviceControl, Exception ex)
        {
            // A null control is reported as <unknown> instead of throwing. A non-null control must
            // have non-null Settings, because Name is read from it.
            string serviceName = serviceControl == null ? "<unknown>" : serviceControl.Settings.Name;
            TraceHelper.Tracer.WriteError("Error stopping service: {0} was {1}", serviceName, ex);

            // Reuses the faulted event code, passing the exception along with the resource format
            // filled in with the service name.
            Logger.LogMessage(
                ServiceFaultedCode,
                ServiceHostingServiceCategory,
                MessageType.ERROR,
                ex,
                string.Format(Resources.ClosingServiceErrorFormat, serviceName));
        }
    }
}
