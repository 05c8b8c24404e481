using System;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ConfigurationReplication
{
    /// <summary>
    /// The ConfigurationReplicationLogger class.
    /// </summary>
    [LoggingConstantsClass]
    public class ConfigurationReplicationLogger
    {
        #region Logging Category
        /// <summary>The Configuration Replication Event Log Category</summary>
        [LoggingCategory("Configuration Replication")]
        public const short ConfigurationReplication = 2801;
        #endregion

        /// <summary>
        /// The ServiceOpenedCode.
        /// </summary>
        public const short ServiceOpenedCode = 1;

        /// <summary>
        /// The ServiceTerminatingCode.
        /// </summary>
        public const short ServiceTerminatingCode = 2;

        /// <summary>
        /// The TerminateTimeoutCode.
        /// </summary>
        public const short TerminateTimeoutCode = 3;

        /// <summary>
        /// The TerminateExceptionCode.
        /// </summary>
        public const short TerminateExceptionCode = 4;

        /// <summary>
        /// The ServiceClosingCode.
        /// </summary>
        public const short ServiceClosingCode = 5;

        /// <summary>
        /// The ServiceFaultedCode.
        /// </summary>
        public const short ServiceFaultedCode = 6;

        /// <summary>
        /// The RetrieveDirectoryAdhocFileFileCode.
        /// </summary>
        public const short RetrieveDirectoryAdhocFileFileCode = 7;

        /// <summary>
        /// The RetrieveInstalledFeatureClasses.
        /// </summary>
        public const short RetrieveInstalledFeatureClassesCode = 8;

        /// <summary>
        /// The RetrieveInstantiatedFeatureClasses.
        /// </summary>
        public const short RetrieveInstantiatedFeatureClassesCode = 9;

        /// <summary>
        /// The RetrieveFeatureConfigurationCode.
        /// </summary>
        public const short RetrieveFeatureConfigurationCode = 10;

        /// <summary>
        /// The DeliveryServicesUnavailableCode.
        /// </summary>
        public const short DeliveryServicesUnavailableCode = 11;

        /// <summary>
        /// The NotifyConfigurationUpdateCode.
        /// </summary>
        public const short NotifyConfigurationUpdateCode = 12;

        /// <summary>
        /// The RetrieveDeliveryServicesCertsCode.
        /// </summary>
        public const short RetrieveDeliveryServicesCertsCode = 13;

        /// <summary>
        /// The StartUpdateAllServersCode.
        /// </summary>
        public const short StartUpdateAllServersCode = 14;

        /// <summary>
        /// The StartUpdate.
        /// </summary>
        public const short StartUpdateCode = 15;

        /// <summary>
        /// The RetrieveFrameworkLevelPropertiesCode.
        /// </summary>
        public const short RetrieveFrameworkLevelPropertiesCode = 16;

        /// <summary>
        /// The RetrieveFeatureInstanceFileCode.
        /// </summary>
        public const short RetrieveFeatureInstanceFileCode = 17;

        /// <summary>
        /// The RetrieveServiceStatusCode.
        /// </summary>
        public const short RetrieveServiceStatusCode = 18;

        /// <summary>
        /// The end update configuration code.
        /// </summary>
        public const short EndUpdateConfigurationCode = 19;

        /// <summary>
        /// The begin update configuration code.
        /// </summary>
        public const short BeginUpdateConfigurationCode = 20;

        /// <summary>
        /// The refresh cluster member cache code.
        /// </summary>
        public const short RefreshClusterMemberCacheCode = 21;

        /// <summary>
        /// The service control start code.
        /// </summary>
        public const short ServiceControlStartCode = 22;

        /// <summary>
        /// The service control stop code.
        /// </summary>
        public const short ServiceControlStopCode = 23;

        /// <summary>
        /// The replication start code.
        /// </summary>
        public const short ReplicationStartCode = 24;

        /// <summary>
        /// The replication stop code.
        /// </summary>
        public const short ReplicationStopCode = 25;

        /// <summary>
        /// Failure occurred notifying a remote server.
        /// </summary>
        public const short NotfiyRemoteStartError = 26;

        /// <summary>
        /// Failure occurred notifying a remote server.
        /// </summary>
        public const short NotifyRemoteFinishError = 27;

        /// <summary>
        /// Remote sync start
        /// </summary>
        public const short RemoteSyncStart = 28;

        /// <summary>
        /// Remote sync end.
        /// </summary>
        public const short RemoteSyncFinish = 29;

        /// <summary>
        /// Fail to notify remote server of progress.
        /// </summary>
        public const short NotifyRemoteProgressError = 30;

        /// <summary>
        /// The all server update code
        /// </summary>
        public const short AllServerUpdate = 31;

        /// <summary>
        /// The notification timeout code.
        /// </summary>
        public const short NotificationTimeoutCode = 32;

        /// <summary>
        /// Logs the ServiceOpenedCode event.
        /// </summary>
        /// <param name="address">The address.</param>
        public static void ServiceOpened(Uri address)
        {
            // Each helper writes twice: a trace line for diagnostics and an event-log entry. The
            // entry is identified by its code within the ConfigurationReplication category, so the
            // codes must stay unique and unchanged for anyone filtering the log.
            ConfigurationReplicationTracer.Tracer.WriteInformation("The WCF service opened at: {0}.", new object[]{address});
            // The address fills placeholder {0} of Resources.ServiceOpenedFormat. Null is passed
            // as the exception because this is an informational event.
            Logger.LogMessage(ServiceOpenedCode, ConfigurationReplication, MessageType.Information, null, string.Format(Resources.ServiceOpenedFormat, address));
        }

        /// <summary>
        /// Logs the ServiceClosing event.
        /// </summary>
        public static void ServiceClosing()
        {
            // There is no exception to report, so the event-log entry carries only the resource
            // text.
            ConfigurationReplicationTracer.Tracer.WriteInformation("The WCF service is closing.", new object[0]);
            Logger.LogMessage(ServiceClosingCode, ConfigurationReplication, MessageType.Information, null, Resources.ServiceClosing);
        }

        /// <summary>
        /// Logs the TerminatingService event.
        /// </summary>
        public static void ServiceTerminating()
        {
            ConfigurationReplicationTracer.Tracer.WriteInformation("Terminating the WCF service.", new object[0]);
            Logger.LogMessage(ServiceTerminatingCode, ConfigurationReplication, MessageType.Information, null, Resources.TerminatingService);
        }

        /// <summary>
        /// Logs the TerminationTimeout event.
        /// </summary>
        /// <param name="exception">Exception that occured whilst terminating the service.</param>
        public static void TerminationTimeout(Exception exception)
        {
            // The exception reaches only the trace. The event-log entry gets null and carries just
            // the resource text.
            ConfigurationReplicationTracer.Tracer.WriteError("Timeout during WCF Service termination: {0}", new object[]{exception});
            Logger.LogMessage(TerminateTimeoutCode, ConfigurationReplication, MessageType.Error, null, Resources.TerminateTimeout);
        }

        /// <summary>
        /// Logs the TerminationError event.
        /// </summary>
        /// <param name="exception">Exception that occured whilst terminating the service.</param>
        public static void TerminationError(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("The following error occurred whilst terminating the WCF service: {0}", new object[]{exception});
            // Here the exception goes to the event log as well, unlike in TerminationTimeout.
            Logger.LogMessage(TerminateExceptionCode, ConfigurationReplication, MessageType.Error, exception, Resources.TerminateException);
        }

        /// <summary>
        /// Logs the ServiceFaulted event.
        /// </summary>
        public static void ServiceFaulted()
        {
            // No exception is passed in, so neither the trace nor the event entry names a cause.
            ConfigurationReplicationTracer.Tracer.WriteError("The WCF service faulted", new object[0]);
            Logger.LogMessage(ServiceFaultedCode, ConfigurationReplication, MessageType.Error, null, Resources.ServiceFaulted);
        }

        /// <summary>
        /// Logs the RetrieveInstalledFeatureClasses event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void RetrieveInstalledFeatureClasses(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to resolve installed Features: {0}", new object[]{exception});
            // From here on, most helpers embed the exception in the trace through {0} and also
            // hand it to Logger.LogMessage in the fourth position.
            Logger.LogMessage(RetrieveInstalledFeatureClassesCode, ConfigurationReplication, MessageType.Error, exception, Resources.FeaturesInstalledFailure);
        }

        /// <summary>
        /// Logs the NotifyConfigurationUpdate event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void NotifyConfigurationUpdate(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to be notified of a configuration update: {0}", new object[]{exception});
            Logger.LogMessage(NotifyConfigurationUpdateCode, ConfigurationReplication, MessageType.Error, exception, Resources.ConfigurationUpdateFailure);
        }

        /// <summary>
        /// Logs the RetrieveInstantiatedFeatureClasses event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void RetrieveInstantiatedFeatureClasses(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to resolve Feature instances: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveInstantiatedFeatureClassesCode, ConfigurationReplication, MessageType.Error, exception, Resources.FeaturesInstantiatedFailure);
        }

        /// <summary>
        /// Logs the RetrieveFeatureConfiguration event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void RetrieveFeatureConfiguration(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to aquire the Feature configuration file: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveFeatureConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Resources.ConfigurationFileFailure);
        }

        /// <summary>
        /// Logs the DeliveryServicesUnavailable event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void DeliveryServicesUnavailable(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to find Delivery Services installation: {0}", new object[]{exception});
            Logger.LogMessage(DeliveryServicesUnavailableCode, ConfigurationReplication, MessageType.Error, exception, Resources.DSUnavailable);
        }

        /// <summary>
        /// Logs the RetreiveStoreCertificates event.
        /// </summary>
        /// <param name="exception">
        /// The exception.
        /// </param>
        public static void RetreiveStoreCertificates(Exception exception)
        {
            // Traced at warning level, yet the event-log entry is written as an Error.
            ConfigurationReplicationTracer.Tracer.WriteWarning("Failed to aquire the Delivery Services certificates: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveDeliveryServicesCertsCode, ConfigurationReplication, MessageType.Error, exception, Resources.CertificatesFailure);
        }

        /// <summary>
        /// Logs the StartUpdateAllServers event.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void StartUpdateAllServers(Exception ex)
        {
            // The trace line carries no exception details. Only the event-log entry receives ex.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start the all-server config update", new object[0]);
            Logger.LogMessage(StartUpdateAllServersCode, ConfigurationReplication, MessageType.Error, ex, Resources.UnableToStartAllServerUpdate);
        }

        /// <summary>
        /// Logs the AllServerUpdateFailure event.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void AllServerUpdateFailure(Exception ex)
        {
            // Same split as StartUpdateAllServers: ex goes to the event log only, under code
            // AllServerUpdate (31).
            ConfigurationReplicationTracer.Tracer.WriteError("An all server update failed", new object[0]);
            Logger.LogMessage(AllServerUpdate, ConfigurationReplication, MessageType.Error, ex, Resources.AllServerUpdateExceptionOccurred);
        }

        /// <summary>
        /// Logs the StartUpdateServer event.
        /// </summary>
        /// <param name="ex">The ex.</param>
        public static void StartUpdateServer(Exception ex)
        {
            // Logged under StartUpdateCode (15). The trace again leaves out the exception.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start config update from cluster", new object[0]);
            Logger.LogMessage(StartUpdateCode, ConfigurationReplication, MessageType.Error, ex, Resources.UnableToStartServerUpdate);
        }

        /// <summary>
        /// Retreive Framework Level Property failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void RetreiveFrameworkLevelProperties(Exception exception)
        {
            // These failure helpers are internal, unlike the public ones above. Each still traces
            // the exception and passes it to the event log.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to aquire the Framework properties: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveFrameworkLevelPropertiesCode, ConfigurationReplication, MessageType.Error, exception, Resources.FrameworkPropertiesFailure);
        }

        /// <summary>
        /// Retreive Feature instance file failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void RetreiveFeatureInstanceFile(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the feature instance file: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveFeatureInstanceFileCode, ConfigurationReplication, MessageType.Error, exception, Resources.FeatureInstanceFileFailure);
        }

        /// <summary>
        /// Retrieve adhoc directory file failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void RetreiveAdhocDirectoryFile(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the adhoc file: {0}", new object[]{exception});
            // Reported under RetrieveDirectoryAdhocFileFileCode (7).
            Logger.LogMessage(RetrieveDirectoryAdhocFileFileCode, ConfigurationReplication, MessageType.Error, exception, Resources.AdhocDirectoryReplicationFileFailure);
        }

        /// <summary>
        /// Retreive service status failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void RetreiveServiceStatus(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to get the feature instance file: {0}", new object[]{exception});
            Logger.LogMessage(RetrieveServiceStatusCode, ConfigurationReplication, MessageType.Error, exception, Resources.ServiceStatusFailure);
        }

        /// <summary>
        /// Configuration update ended failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void ConfigurationUpdateEnded(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to execute the end update configuration process: {0}", new object[]{exception});
            // The end and begin stages of the update process have separate codes (19 and 20), so
            // each failure can be told apart in the event log.
            Logger.LogMessage(EndUpdateConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Resources.ServiceEndConfigurationUpdateFailure);
        }

        /// <summary>
        /// Configuration update started failure.
        /// </summary>
        /// <param name="exception">The exception.</param>
        internal static void ConfigurationUpdateStarted(Exception exception)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to execute the begin update configuration process: {0}", new object[]{exception});
            Logger.LogMessage(BeginUpdateConfigurationCode, ConfigurationReplication, MessageType.Error, exception, Resources.ServiceBeginConfigurationUpdateFailure);
        }

        /// <summary>
        /// Refresh cluster member cached failure.
        /// </summary>
        /// <param name="ex">The ex.</param>
        internal static void RefreshClusterMemberCache(Exception ex)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to refresh the cluster member cache: {0}", new object[]{ex});
            Logger.LogMessage(RefreshClusterMemberCacheCode, ConfigurationReplication, MessageType.Error, ex, Resources.RefreshClusterMemberFailure);
        }

        /// <summary>
        /// Service control start failure.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="serviceName">Service name.</param>
        internal static void ServiceControlStartFailure(Exception ex, string serviceName)
        {
            // The trace puts the service name before the exception. In the event text, the name
            // fills {0} of the resource format.
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to start the Windows service feature: {0}, {1}", new object[]{serviceName, ex});
            Logger.LogMessage(ServiceControlStartCode, ConfigurationReplication, MessageType.Error, ex, string.Format(Resources.ServiceControlStartFailure, serviceName));
        }

        /// <summary>
        /// Service control stop failure.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="serviceName">Service name.</param>
        internal static void ServiceControlStopFailure(Exception ex, string serviceName)
        {
            ConfigurationReplicationTracer.Tracer.WriteError("Failed to stop the Windows service feature: {0}, {1}", new object[]{serviceName, ex});
            Logger.LogMessage(ServiceControlStopCode, ConfigurationReplication, MessageType.Error, ex, string.Format(Resources.ServiceControlStopFailure, serviceName));
        }

        /// <summary>
        /// Configuration replication start.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        internal static void ConfigurationReplicationStart(string serverName)
        {
            // serverName is the notifying server. The same name fills {0} of the resource text.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Starting the configuration replication after notification from: {0}", new object[]{serverName});
            Logger.LogMessage(ReplicationStartCode, ConfigurationReplication, MessageType.Information, null, string.Format(Resources.ConfigurationReplicationStart, serverName));
        }

        /// <summary>
        /// Configuration replication end.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        internal static void ConfigurationReplicationEnd(string serverName)
        {
            // Paired with ConfigurationReplicationStart through codes 24 and 25.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Completed the configuration replication after notification from: {0}", new object[]{serverName});
            Logger.LogMessage(ReplicationStopCode, ConfigurationReplication, MessageType.Information, null, string.Format(Resources.ConfigurationReplicationEnd, serverName));
        }

        /// <summary>
        /// Sync notfification start.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="serverName">Name of the server.</param>
        internal static void SyncNotfificationStartFailure(Exception ex, string serverName)
        {
            // The trace is written at information level and carries only the server name. The
            // event entry is an Error, and ex reaches only the event log.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occurred during sync start notification: {0}", new object[]{serverName});
            Logger.LogMessage(
                NotfiyRemoteStartError,
                ConfigurationReplication,
                MessageType.Error,
                ex,
                string.Format(Resources.RemoteSyncStartNotfiyError, serverName));
        }

        /// <summary>
        /// Sync notfification end.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="serverName">Name of the server.</param>
        internal static void SyncNotfificationEndFailure(Exception ex, string serverName)
        {
            // Same split as the start failure: an informational trace with the name only, and an
            // Error event with ex.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occurred during sync end notification: {0}", new object[]{serverName});
            Logger.LogMessage(
                NotifyRemoteFinishError,
                ConfigurationReplication,
                MessageType.Error,
                ex,
                string.Format(Resources.RemoteSyncEndNotfiyError, serverName));
        }

        /// <summary>
        /// Sync notfification progress.
        /// </summary>
        /// <param name="ex">The ex.</param>
        /// <param name="serverName">Name of the server.</param>
        internal static void SyncNotfificationProgressFailure(Exception ex, string serverName)
        {
            // Progress failures have their own code (30), separate from start (26) and finish
            // (27).
            ConfigurationReplicationTracer.Tracer.WriteInformation("Failure occurred during sync progress notification: {0}", new object[]{serverName});
            Logger.LogMessage(
                NotifyRemoteProgressError,
                ConfigurationReplication,
                MessageType.Error,
                ex,
                string.Format(Resources.RemoteSyncNotfiyProgressError, serverName));
        }

        /// <summary>
        /// Remote sync start.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        internal static void RemoteSyncStarted(string serverName)
        {
            // serverName is the server being synchronised to. Paired with RemoteSyncEnded through
            // codes 28 and 29.
            ConfigurationReplicationTracer.Tracer.WriteInformation("Started Synchronising to: {0}", new object[]{serverName});
            Logger.LogMessage(
                RemoteSyncStart,
                ConfigurationReplication,
                MessageType.Information,
                null,
                string.Format(Resources.RemoteSyncStart, serverName));
        }

        /// <summary>
        /// Remote sync end.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        internal static void RemoteSyncEnded(string serverName)
        {
            ConfigurationReplicationTracer.Tracer.WriteInformation("Finished Synchronising to: {0}", new object[]{serverName});
            Logger.LogMessage(
                RemoteSyncFinish,
                ConfigurationReplication,
                MessageType.Information,
                null,
                string.Format(Resources.RemoteSyncEnd, serverName));
        }

        /// <summary>
        /// Sync notification timeout.
        /// </summary>
        /// <param name="serverName">Name of the server.</param>
        /// <param name="minutesTimeout">The minutes timeout.</param>
        internal static void SyncNotfificationTimeout(string serverName, int minutesTimeout)
        {
            // The trace lists the minutes first and the server second, matching placeholders {0}
            // and {1} in the literal.
            ConfigurationReplicationTracer.Tracer.WriteInformation(
                "Timeout occurred waiting '{0}' minutes for remote server to report the notification status: {1}",
                new object[] { minutesTimeout, serverName });

            // Resources.SynchronisationTimeout gets the server as {0} and the minutes as {1}, the
            // reverse of the trace, so the resource text must use that order. Logged as an Error
            // without an exception object.
            Logger.LogMessage(
                NotificationTimeoutCode,
                ConfigurationReplication,
                MessageType.Error,
                null,
                string.Format(
                    Resources.SynchronisationTimeout,
                    serverName,
                    minutesTimeout));
        }
    }
}
