/*
 * Gathers the peer resolution service's diagnostic events behind static methods, and each method
 * writes its event twice: once as a trace line through PRSTracer.Tracer and once through
 * Logger.LogMessage. The LogMessage call carries a numeric code, the shared category, a severity
 * and a text taken from Resources. Callers such as RegistrationReplicationController call these
 * methods as the hosts open, close, fault or terminate. The class holds only constants, so no
 * state is kept between calls and the methods can be called in any order.
 */
using System;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.PeerResolutionService.Properties;

namespace Obrotro.DeliveryServices.PeerResolutionService.Helpers
{
    [LoggingConstantsClass]
    public class PRSLogger
    {
        #region Category

        /// <summary>
        /// Every LogMessage call below passes this one category, so all events from this class
        /// share it and differ only by their code.
        /// </summary>
        [LoggingCategory("Peer Resolver Service")]
        public const short PeerResolverRegistrationManagerCategory = 2701;

        #endregion

        #region Codes

        /// <summary>
        /// Each of the codes 1 to 10 is used by exactly one method, which pairs it with a fixed
        /// severity. A new event needs a code that does not repeat one of these.
        /// </summary>
        private const short ResolverServiceOpenedCode = 1;
        private const short ReplicationServiceOpenedCode = 2;
        private const short ServiceTerminatingCode = 3;
        private const short TerminateTimeoutCode = 4;
        private const short TerminateExceptionCode = 5;
        private const short ServiceClosingCode = 6;
        private const short ServiceFaultedCode = 7;
        private const short TimeoutAquiringWriteLockCode = 8;
        private const short NoReplicationEndpointFactoryCode = 9;
        private const short SynchroniseFailedCode = 10;
        #endregion

        #region Messages

        /// <summary>
        /// Problem aquiring write lock
        /// </summary>
        public static void TimeoutAquiringWriteLock(Exception ex)
        {
            // The trace text is a fixed English string, kept apart from the localised Resources
            // text that goes to the log.
            PRSTracer.Tracer.WriteWarning("A timeout occurred waiting for a write-lock.");

            // The exception is passed as its own argument, so the log entry carries it next to the
            // resource text.
            Logger.LogMessage(
                TimeoutAquiringWriteLockCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Warning, 
                ex, Resources.TimeoutAcquiringWriteLock);
        }


        /// <summary>
        /// Resolver service is open
        /// </summary>
        /// <param name="address"></param>
        public static void ResolverServiceOpened(Uri address)
        {
            // The address fills the {0} placeholder in the trace line. The LogMessage call below
            // formats the same address into the resource text with string.Format.
            PRSTracer.Tracer.WriteInformation("The WCF Peer Resolver Service opened at: {0}.", address);

            Logger.LogMessage(
                ResolverServiceOpenedCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Info, 
                null,
                string.Format(Resources.ResolverServiceOpenedFormat, address));
        }
       
        /// <summary>
        /// Replication service is open
        /// </summary>
        /// <param name="address"></param>
        public static void ReplicationServiceOpened(Uri address)
        {
            PRSTracer.Tracer.WriteInformation("The WCF Replication Service opened at: {0}.", address);

            // Passes null as the exception because this is an informational event.
            Logger.LogMessage(
                ReplicationServiceOpenedCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Info,
                null, 
                string.Format(Resources.ReplicationServiceOpenedFormat, address));
        }

        /// <summary>
        /// Service is closing
        /// </summary>
        public static void ServiceClosing()
        {
            PRSTracer.Tracer.WriteInformation("The WCF service is closing.");

            Logger.LogMessage(
                ServiceClosingCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Info,
                null,
                Resources.ServiceClosing);
        }

        /// <summary>
        /// Service is terminating
        /// </summary>
        public static void ServiceTerminating()
        {
            PRSTracer.Tracer.WriteInformation("Terminating the WCF service.");

            Logger.LogMessage(
                ServiceTerminatingCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Info,
                null,
                Resources.TerminatingService);
        }

        /// <summary>
        /// A timeout occurred whilst terminating
        /// </summary>
        public static void TerminationTimeout(Exception exception)
        {
            // The exception appears only in this trace line. The LogMessage call below passes null
            // in its place and logs only the fixed resource text.
            PRSTracer.Tracer.WriteWarning("Timeout during WCF Service termination: {0}", exception);

            Logger.LogMessage(
                TerminateTimeoutCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Warning,
                null,
                Resources.TerminateTimeout);
        }

        /// <summary>
        /// An exception occurred whilst terminating
        /// </summary>
        public static void TerminationError(Exception exception)
        {
            PRSTracer.Tracer.WriteError("The following error occurred whilst terminating the WCF service: {0}", exception);

            // Unlike TerminationTimeout, this call passes the exception to LogMessage as well as
            // writing it to the trace.
            Logger.LogMessage(
                TerminateExceptionCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Error,
                exception,
                Resources.TerminateException);
        }

        /// <summary>
        /// WCF Service faulted
        /// </summary>
        public static void ServiceFaulted()
        {
            PRSTracer.Tracer.WriteError("The WCF service faulted");

            Logger.LogMessage(
                ServiceFaultedCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Error,
                null,
                Resources.ServiceFaulted);
        }

        /// <summary>
        /// No Replication endpoint factory was specified therefore broadcasting cannot occur
        /// </summary>
        public static void NoReplicationEndpointFactory()
        {
            // The trace is written at error level, while the log entry below is recorded as a
            // Warning.
            PRSTracer.Tracer.WriteError("No Replication Endpoint factory was found, replication will NOT occur.");

            Logger.LogMessage(
                NoReplicationEndpointFactoryCode,
                PeerResolverRegistrationManagerCategory,
                MessageType.Warning,
                null,
                Resources.NoReplicationEndpointFactory);
        }

        /// <summary>
        /// The syncronise method faulted
        /// </summary>
        /// <param name="ex"></param>
        public static void SynchroniseFailed(Exception ex)
        {
            // The exception is formatted into the text through its ToString, both here and in the
            // log message. The exception argument of LogMessage is null.
            PRSTracer.Tracer.WriteError(string.Format("Synchronise FAILED: {0}", ex));

            Logger.LogMessage(
                SynchroniseFailedCode, 
                PeerResolverRegistrationManagerCategory, 
                MessageType.Error, null,
                string.Format(Resources.SynchroniseFailureFormat, ex));
        }
        #endregion
    }
}
