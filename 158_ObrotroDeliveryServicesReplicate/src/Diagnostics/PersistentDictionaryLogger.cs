namespace Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Diagnostics
{
    using System;
    using Obrotro.DeliveryServices.Logging.Attributes;
    using Obrotro.DeliveryServices.Logging.Common;
    
    /// <summary>
    /// Writes trace and log messages associated with the Persistent Dictionary
    /// </summary>
    [LoggingConstantsClass]
    public class PersistentDictionaryLogger
    {
        /// <summary>
        /// The Category used for all Event Log and Trace messages from the application
        /// </summary>
        [LoggingCategory("Persistent Dictionary")]
        public const short PersistentDictionaryCategory = 2901;

        /// <summary>
        /// Code for when we fail to create the replication CF channel
        /// </summary>
        private const short FailedToCreateReplicationChannelCode = 0x1;

        /// <summary>
        /// Code for when the replication CF node opens
        /// </summary>
        private const short ReplicationOpenedCode = 0x2;

        /// <summary>
        /// Code for when the replication CF node goes online
        /// </summary>
        private const short ReplicationOnlineCode = 0x3;

        /// <summary>
        /// Code for when the replication CF node goes offline
        /// </summary>
        private const short ReplicationOfflineCode = 0x4;

        /// <summary>
        /// Code for when the replication node fails to open the mesh
        /// </summary>
        private const short FailedToOpenMeshCode = 0x5;

        /// <summary>
        /// Code for when there is no replication authorizer
        /// </summary>
        private const short NoReplicationAuthorizerCode = 0x6;

        /// <summary>
        /// Code for when security for replication has been disabled
        /// </summary>
        private const short ReplicationAuthorizationDisabledCode = 0x7;

        /// <summary>
        /// Code for when the replication CF node goes down
        /// </summary>
        private const short ReplicationFaultedCode = 0x8;

        /// <summary>
        /// When we fail to create a replication channel
        /// </summary>
        /// <param name="ex">
        /// The exception
        /// </param>
        public static void FailedToCreateReplicationChannel(Exception ex)
        {
            // The trace line gets the exception through its format argument, while the event-log
            // entry gets the exception object itself and a fixed resource text. Each sink
            // therefore carries the failure detail separately.
            PersistentDictionaryTracer.Tracer.WriteError("Failed to create Persistent Dictionary replication channel: {0}", ex);
            // Event-log entries are identified by the pair of this code (0x1) and category 2901.
            // Codes must stay unique within this class so each entry maps back to one method.
            Logger.LogMessage(FailedToCreateReplicationChannelCode, PersistentDictionaryCategory, MessageType.Error, ex, Properties.Resources.FailedToCreateReplicationChannel);
        }

        /// <summary>
        /// When the Persistent Dictionary's replication node has opened for read-write
        /// </summary>
        /// <param name="dictionaryName">
        /// The Name of the Dictionary
        /// </param>
        /// <param name="address">
        /// The Address at which we are listening
        /// </param>
        public static void ReplicationOpened(string dictionaryName, Uri address)
        {
            // string.Format renders a null dictionaryName or address as empty text rather than
            // throwing.
            PersistentDictionaryTracer.Tracer.WriteVerbose(string.Format("{0} Persistent Dictionary replication node opened at: {1}", dictionaryName, address));
            // ReplicationOpenedFormat is filled with the name as {0} and the address as {1}. A
            // resource using an index above {1} throws FormatException here, and the event entry
            // is then never written.
            Logger.LogMessage(ReplicationOpenedCode, PersistentDictionaryCategory, MessageType.Information, null, string.Format(Properties.Resources.ReplicationOpenedFormat, dictionaryName, address));
        }

        /// <summary>
        /// When the Persistent Dictionary's replication node has gone on-line
        /// </summary>
        /// <param name="dictionaryName">
        /// The Name of the Dictionary
        /// </param>
        public static void ReplicationOnline(string dictionaryName)
        {
            // This tracer overload takes the format and argument directly, unlike
            // ReplicationOpened, which formats before the call.
            PersistentDictionaryTracer.Tracer.WriteVerbose("Persistent Dictionary replication node is On-line for {0}", dictionaryName);
            // The ReplicationOnline resource must reference only {0}, the dictionary name.
            Logger.LogMessage(ReplicationOnlineCode, PersistentDictionaryCategory, MessageType.Information, null, string.Format(Properties.Resources.ReplicationOnline, dictionaryName));
        }

        /// <summary>
        /// When the Persistent Dictionary's replication node has gone off-line
        /// </summary>
        /// <param name="dictionaryName">
        /// The Name of the Dictionary
        /// </param>
        public static void ReplicationOffline(string dictionaryName)
        {
            // Going off-line is reported as a warning in both sinks, not as an error.
            PersistentDictionaryTracer.Tracer.WriteWarning("Persistent Dictionary replication node is Off-line for {0}", dictionaryName);
            Logger.LogMessage(ReplicationOfflineCode, PersistentDictionaryCategory, MessageType.Warning, null, string.Format(Properties.Resources.ReplicationOffline, dictionaryName));
        }

        /// <summary>
        /// Reports a faulted replication node as an error under code 0x8. Unlike going off-line,
        /// the trace text asks for a restart of the named dictionary.
        /// </summary>
        public static void ReplicationFaulted(string dictionaryName)
        {
            // The name fills the {0} after RESTART, so the trace reads as an instruction naming
            // the dictionary.
            PersistentDictionaryTracer.Tracer.WriteError("Persistent Dictionary replication node has faulted, RESTART {0}", dictionaryName);
            Logger.LogMessage(ReplicationFaultedCode, PersistentDictionaryCategory, MessageType.Error, null, string.Format(Properties.Resources.ReplicationFaulted, dictionaryName));
        }

        /// <summary>
        /// The exception is passed to the logger so the event entry keeps its detail. The trace
        /// copy is written only at verbose level, while the event entry is an error.
        /// </summary>
        public static void FailedToOpenMesh(Exception ex)
        {
            PersistentDictionaryTracer.Tracer.WriteVerbose(string.Format("Failed to open Persistent Dictionary replication mesh: {0}", ex));
            Logger.LogMessage(FailedToOpenMeshCode, PersistentDictionaryCategory, MessageType.Error, ex, Properties.Resources.FailedToOpenMesh);
        }

        /// <summary>
        /// Takes no arguments, so both messages are fixed texts with no dictionary or peer named.
        /// </summary>
        public static void NoReplicationAuthorizer()
        {
            PersistentDictionaryTracer.Tracer.WriteVerbose("There is no Persistent Dictionary replication authorization, refuse connection");
            Logger.LogMessage(NoReplicationAuthorizerCode, PersistentDictionaryCategory, MessageType.Error, null, Properties.Resources.NoReplicationAuthorizer);
        }

        /// <summary>
        /// Reported at warning level in both sinks under code 0x7.
        /// </summary>
        public static void ReplicationSecurityDisabled()
        {
            PersistentDictionaryTracer.Tracer.WriteWarning("Security has been disabled for replicating the Persistent Dictionary entries");
            Logger.LogMessage(ReplicationAuthorizationDisabledCode, PersistentDictionaryCategory, MessageType.Warning, null, Properties.Resources.ReplicationSecurityDisabled);
        }
    }
}
