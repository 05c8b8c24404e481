/*
 * Static helpers report replication events of the in-memory credential wallet through two sinks.
 * Each method first writes a free-text line to the shared wallet tracer from TraceHelper. It then
 * passes a short event code, the wallet category, a severity and text from the resource strings to
 * Logger.LogMessage. Callers need no instance and no setup call, because the tracer is created
 * once when TraceHelper is first used.
 */
using Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.CredentialWallet.InMemory.Diagnostics
{
    [LoggingConstantsClass]
    public class InMemoryWalletLogger
    {
        /// <summary>
        /// Every LogMessage call in this class passes this category alongside one of the private
        /// event codes below.
        /// </summary>
        [LoggingCategory("Credential Wallet Service")]
        public const short InMemoryCredentialWalletCategory = 2302;

        /// <summary>
        /// Event codes run from 1 to 9, one per reporting method; being private, they are chosen by
        /// calling the matching method rather than by passing a number.
        /// </summary>
        const short FailedToCreateReplicationChannelCode = 1;
        const short ReplicationOpenedCode = 2;
        const short ReplicationOnlineCode = 3;
        const short ReplicationOfflineCode = 4;
        const short NoReplicationAuthorizerCode = 5;
        const short ReplicationAuthorizationDisabledCode = 6;
        const short ReplicationFaultedCode = 7;
        const short ReplicationFactoryNotFoundCode = 8;
        const short ReplicationChannelNotOpenedCode = 9;

        /// <summary>
        /// The exception goes to the tracer as a format argument and to the logger as its exception
        /// parameter, while the logged text is a fixed resource string.
        /// </summary>
        public static void FailedToCreateReplicationChannel(System.Exception ex)
        {
            TraceHelper.Tracer.WriteError("Failed to create replication channel: {0}", ex);
            Logger.LogMessage(FailedToCreateReplicationChannelCode, InMemoryCredentialWalletCategory, MessageType.Error, ex, Properties.Resources.FailedToCreateReplicationChannel);
        }

        /// <summary>
        /// The address is formatted into the trace text and again through the resource format
        /// string; string.Format turns a null address into an empty slot in both.
        /// </summary>
        public static void ReplicationOpened(System.Uri address)
        {
            TraceHelper.Tracer.WriteVerbose(string.Format("Replication node opened at: {0}", address));
            Logger.LogMessage(ReplicationOpenedCode, InMemoryCredentialWalletCategory, MessageType.Information, null,
                              string.Format(Properties.Resources.ReplicationOpenedFormat, address));
        }

        public static void ReplicationOnline()
        {
            TraceHelper.Tracer.WriteVerbose("Replication node is On-line");
            Logger.LogMessage(ReplicationOnlineCode, InMemoryCredentialWalletCategory, MessageType.Information, null, Properties.Resources.ReplicationOnline);
        }

        public static void ReplicationOffline()
        {
            TraceHelper.Tracer.WriteWarning("Replication node is Off-line");
            Logger.LogMessage(ReplicationOfflineCode, InMemoryCredentialWalletCategory, MessageType.Warning, null, Properties.Resources.ReplicationOffline);
        }

        public static void ReplicationFaulted()
        {
            TraceHelper.Tracer.WriteError("Replication node has faulted, RESTART");
            Logger.LogMessage(ReplicationFaultedCode, InMemoryCredentialWalletCategory, MessageType.Error, null, Properties.Resources.ReplicationFaulted);
        }

        public static void NoReplicationAuthorizer()
        {
            TraceHelper.Tracer.WriteVerbose("There is no Replication authorization, refuse connection");
            Logger.LogMessage(NoReplicationAuthorizerCode, InMemoryCredentialWalletCategory, MessageType.Error, null, Properties.Resources.NoReplicationAuthorizer);
        }

        public static void ReplicationSecurityDisabled()
        {
            TraceHelper.Tracer.WriteWarning("Security has been disabled for replicating the Credential Wallet entries");
            Logger.LogMessage(ReplicationAuthorizationDisabledCode, InMemoryCredentialWalletCategory, MessageType.Warning, null, Properties.Resources.ReplicationSecurityDisabled);
        }

        /// <summary>
        /// factoryName defaults to null, in which case string.Format fills any placeholder in the
        /// resource format with an empty string.
        /// </summary>
        public static void FailedToFindReplicationFactoryName(string factoryName = null)
        {
            TraceHelper.Tracer.WriteWarning("Failed to find the Replication Factory named: {0}", factoryName);
            Logger.LogMessage(ReplicationFactoryNotFoundCode, InMemoryCredentialWalletCategory, MessageType.Warning, null,
                   string.Format(Properties.Resources.FailedToFindReplicationFactoryFormat, factoryName));
        }

        /// <summary>
        /// ex is optional; with the default null, no exception object is handed to the logger.
        /// </summary>
        public static void FailedOpenReplicationChannel(System.Exception ex = null)
        {
            TraceHelper.Tracer.WriteWarning("Failed to open the replication channel due to exception: {0}", ex);
            Logger.LogMessage(ReplicationChannelNotOpenedCode, InMemoryCredentialWalletCategory, MessageType.Warning, ex, Properties.Resources.FailedToOpenReplicationChannel);
        }
    }
}
