/*
 * Reports each synchronisation and replication event in two ways: a line to the synchroniser
 * tracer and an event through Logger.LogMessage. Each event has a fixed id, the shared
 * StoreSynchronisationCategory, a MessageType and localised text from Resources. Only
 * FailedToCreateReplicationChannel and FailedToOpenMesh pass the exception to LogMessage as its
 * exception argument. The remote-cluster and local-store methods put the exception only into the
 * message text. The class holds no state.
 */
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Properties;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers
{
    [LoggingConstantsClass]
    public class SubscriptionsSynchroniserLogger
    {
        /// <summary>
        /// These constants are the event ids passed as the first argument to Logger.LogMessage.
        /// Each trailing comment matches the MessageType used by the method that logs that id.
        /// </summary>
        const short REPLICATION_AUTHORIZATION_DISABLED = 17; // Warning
        const short NO_REPLICATION_AUTHORIZER = 16; // Error
        const short FAILED_TO_CREATE_REPLICATION_CHANNEL = 11; // Error
        const short REPLICATION_OPENED = 12; // Information
        const short FAILED_TO_OPEN_MESH = 15; // Error

        const short REPLICATION_ONLINE = 13; // Information;
        const short REPLICATION_OFFLINE = 14; // Warning;
        const short REPLICATION_FAULTED = 18; // Error;

        const short REMOTE_CLUSTER_UNAVAILABLE = 19; // Warning
        const short REMOTE_CLUSTER_ERROR = 20; // Error
        const short LOCAL_DATA_SOURCE_ERROR = 21; // Error

        const short SYNCHRONISATION_STARTING = 22; // Success
        const short SYNCHRONISATION_ENDING = 23; // Success

        /// <summary>
        /// Every LogMessage call in this class passes this value as its category. The attribute
        /// gives the category its name.
        /// </summary>
        [LoggingCategory("Subscriptions Store Synchronisation")]
        public const short StoreSynchronisationCategory = 2902;

        public static void SynchronisationStarted()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Synchronisation with remote StoreFront subscription stores started.");
            Logger.LogMessage(SYNCHRONISATION_STARTING, StoreSynchronisationCategory, MessageType.Success, null, Resources.SynchronisationStarted);
        }

        /// <summary>
        /// The totals dictionary is turned into one line per entry, after a leading newline.
        /// </summary>
        public static void SynchronisationCompleted(Dictionary<string, int> totals)
        {
            // For example, {"A": 3, "B": 0} gives a newline followed by "A: 3\r\nB: 0\r\n". An
            // empty dictionary gives just the newline.
            var resultMessage = System.Environment.NewLine +
                totals.Aggregate(string.Empty,
                                    (current, total) => current + string.Format("{0}: {1}\r\n", total.Key, total.Value));

            SubscriptionsSynchroniserTracer.Tracer.WriteWarning(string.Format("Synchronization with remote StoreFront subscription stores completed. {0}", resultMessage));
            // The same summary fills the placeholder in the SynchronisationComplete resource.
            Logger.LogMessage(SYNCHRONISATION_ENDING, StoreSynchronisationCategory, MessageType.Success, null, string.Format(Resources.SynchronisationComplete, resultMessage));
        }

        public static void ReplicationSecurityDisabled()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Security has been disabled for replicating the store synchronisation notification events.");
            Logger.LogMessage(REPLICATION_AUTHORIZATION_DISABLED, StoreSynchronisationCategory, MessageType.Warning, null, Resources.ReplicationSecurityDisabled);
        }

        public static void NoReplicationAuthorizer()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("There is no Replication authorization, refuse connection");
            Logger.LogMessage(NO_REPLICATION_AUTHORIZER, StoreSynchronisationCategory, MessageType.Error, null, Resources.NoReplicationAuthorizer);
        }

        public static void FailedToCreateReplicationChannel(System.Exception ex)
        {
            // The exception is passed as a format argument to the tracer and as the exception
            // parameter to LogMessage.
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Failed to create replication channel: {0}", ex);
            Logger.LogMessage(FAILED_TO_CREATE_REPLICATION_CHANNEL, StoreSynchronisationCategory, MessageType.Error, ex, Resources.FailedToCreateReplicationChannel);
        }

        public static void ReplicationOpened(System.Uri address)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(string.Format("Replication node opened at: {0}", address));
            // The address is formatted into both the trace line and the ReplicationOpenedFormat
            // resource text.
            Logger.LogMessage(REPLICATION_OPENED, StoreSynchronisationCategory, MessageType.Information, null, string.Format(Resources.ReplicationOpenedFormat, address));
        }

        public static void FailedToOpenMesh(System.Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose(string.Format("Failed to open replication mesh: {0}", ex));
            // Here the exception is formatted into the trace text and is also passed to
            // LogMessage.
            Logger.LogMessage(FAILED_TO_OPEN_MESH, StoreSynchronisationCategory, MessageType.Error, ex, Resources.FailedToOpenMesh);
        }

        public static void ReplicationOnline()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteVerbose("Replication node is On-line");
            Logger.LogMessage(REPLICATION_ONLINE, StoreSynchronisationCategory, MessageType.Information, null, Resources.ReplicationOnline);
        }

        public static void ReplicationOffline()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Replication node is Off-line");
            Logger.LogMessage(REPLICATION_OFFLINE, StoreSynchronisationCategory, MessageType.Warning, null, Resources.ReplicationOffline);
        }

        public static void ReplicationFaulted()
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Replication node has faulted, RESTART");
            Logger.LogMessage(REPLICATION_FAULTED, StoreSynchronisationCategory, MessageType.Error, null, Resources.ReplicationFaulted);
        }

        public static void RemoteClusterUnavailable(string server, string store, System.Exception ex)
        {
            // The server, the store and the exception's string form fill the placeholders of the
            // trace line and of the resource text. LogMessage gets null as its exception.
            SubscriptionsSynchroniserTracer.Tracer.WriteWarning("Synchronisation with '{0}', store '{1}' failed. The remote service was unavailable. {2}", server, store, ex);
            Logger.LogMessage(REMOTE_CLUSTER_UNAVAILABLE, StoreSynchronisationCategory, MessageType.Warning, null, string.Format(Resources.RemoteClusterUnavailable, server, store, ex));
        }

        public static void RemoteClusterError(string server, string store, System.Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Synchronisation with '{0}', store '{1}' failed. The remote service was unavailable. {2}", server, store, ex);
            Logger.LogMessage(REMOTE_CLUSTER_ERROR, StoreSynchronisationCategory, MessageType.Error, null, string.Format(Resources.RemoteClusterUnavailable, server, store, ex));
        }

        public static void LocalDataStoreError(string store, System.Exception ex)
        {
            SubscriptionsSynchroniserTracer.Tracer.WriteError("Synchronisation of the store '{0}' failed. There was an error updating the local datasource. {1}", store, ex);
            // The store name and the exception text fill the placeholders of the
            // LocalDataSourceError resource. LogMessage gets null as its exception.
            Logger.LogMessage(LOCAL_DATA_SOURCE_ERROR, StoreSynchronisationCategory, MessageType.Error, null, string.Format(Resources.LocalDataSourceError, store, ex));
        }
    }
}
