using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus
{
    /// <summary>
    /// State information for a specific cluster member.
    /// </summary>
    public class ServerSynchronisationState
    {
        /// <summary>
        /// Protected so that serialization and derived types can build an empty instance.
        /// </summary>
        protected ServerSynchronisationState() { }

        /// <summary>
        /// The argument order differs from the property order; lastUpdateStatus is the third
        /// parameter.
        /// </summary>
        public ServerSynchronisationState(string serverName, int currentUpdateProgress, UpdateStatus lastUpdateStatus, string lastSourceServerName, DateTime lastStart, DateTime lastEnd, string lastError, DateTime lastNotification)
        {
            ServerName = serverName;
            LastUpdateStatus = lastUpdateStatus;
            LastSourceServerName = lastSourceServerName;
            LastStartTime = lastStart;
            LastEndTime = lastEnd;
            LastError = lastError;
            CurrentUpdateProgress = currentUpdateProgress;
            LastNotifyTime = lastNotification;
        }

        /// <summary>
        /// ServerName: The IIS server Name.
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// LastUpdateStatus: The status of the last update.
        /// </summary>
        public UpdateStatus LastUpdateStatus { get; set; }

        /// <summary>
        /// LastSourceServerName: Name of the server which instigated the last update.
        /// </summary>
        public string LastSourceServerName { get; set; }

        /// <summary>
        /// LastStartTime: The date and time of the last update start time.
        /// </summary>
        public DateTime LastStartTime { get; set; }

        /// <summary>
        /// LastNotifyTime: The date and time of the last notification important event
        /// </summary>
        public DateTime LastNotifyTime { get; set; }

        /// <summary>
        /// LastEndTime: The date and time of the last update completion.
        /// </summary>
        public DateTime LastEndTime { get; set; }

        /// <summary>
        /// LastError: The error message of the last update.
        /// </summary>
        public string LastError { get; set; }

        /// <summary>
        /// CurrentUpdateProgress: Current progress of replication. (0-100)
        /// </summary>
        public int CurrentUpdateProgress { get; set; }
    }

    /// <summary>
    /// State of the Synchronisation.
    /// </summary>
    public class SynchronisationState : ServerSynchronisationState
    {
        /// <summary>
        /// Internal, so code outside this assembly must use the full constructor.
        /// </summary>
        internal SynchronisationState() { }

        /// <summary>
        /// Per-server fields go to the base class; this class adds cluster-wide status, level,
        /// member states and progress.
        /// </summary>
        public SynchronisationState(string serverName, UpdateStatus currentUpdateStatus, int currentUpdateProgress, UpdateStatus lastUpdateStatus, string lastSourceServerName, DateTime lastStart, DateTime lastEnd, string lastError, Guid synchronisationLevel, IList<ServerSynchronisationState> serverStates, int clusterUpdateProgress, DateTime lastNotification) : base(serverName, currentUpdateProgress, lastUpdateStatus, lastSourceServerName, lastStart, lastEnd, lastError, lastNotification)
        {
            CurrentUpdateStatus = currentUpdateStatus;
            ServerSynchronisationLevel = synchronisationLevel;
            ServerStates = serverStates;
            ClusterUpdateProgress = clusterUpdateProgress;
        }

        /// <summary>
        /// List of synchronisation state that represents the state of all cluster members and their synchronisation level.
        /// </summary>
        public IList<ServerSynchronisationState> ServerStates { get; set; }

        /// <summary>
        /// ServerSynchronisationLevel: The synchronisation level of the server.
        /// </summary>
        public Guid ServerSynchronisationLevel { get; set; }

        /// <summary>
        /// The current state of update used by the entire cluster
        /// </summary>
        public UpdateStatus CurrentUpdateStatus { get; set; }

        /// <summary>
        /// Progress of the whole cluster, next to the base class's per-server
        /// CurrentUpdateProgress.
        /// </summary>
        public int ClusterUpdateProgress { get; set; }
    }
}
