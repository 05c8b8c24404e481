/*
 * Holds the cluster overview shown for the cluster scope node: one row per member with a display
 * name and a sync-status message, plus the configuration source and visibility flags. SetSummary
 * receives a ClusterNodeSummary, switches to the UI thread when a Dispatcher is set, and
 * SetSummaryImpl rebuilds everything from scratch. Member messages come from two static helpers,
 * one for the server that was the last sync source and one for targets. Each helper picks a
 * "today", "yesterday" or dated wording by comparing the last sync end date with the local date.
 */
namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models
{
    using Obrotro.DeliveryServices.Admin.Cluster.Model;
    using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.Framework.Utilities;

    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Threading;
    using Obrotro.DeliveryServices.Admin.SnapIn;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
    using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;
    using Obrotro.DeliveryServices.Admin.Utils;
    using Obrotro.DeliveryServices.Admin.Utils.Logging;

    public class ClusterViewModel : PluggableScopeNodeViewModelBase
    {
        /// <summary>
        /// Both collections are bound to the UI and are cleared and refilled together in
        /// SetSummaryImpl.
        /// </summary>
        private readonly ObservableCollection<ClusterMemberViewModel> members = new ObservableCollection<ClusterMemberViewModel>();
        private readonly ObservableCollection<StatusMessage> statusItems = new ObservableCollection<StatusMessage>();
        private string clusterHostBaseUrl;
        private string configurationSource;
        public bool isServerStatusDisplayed;
        public bool isStatusMessageListDisplayed;

        /// <summary>
        /// Reads a static flag on the snap-in and raises no change notification.
        /// </summary>
        public bool IsDomainJoined { get { return AdminConsoleSnapIn.IsDomainJoinedHost; } }

        public ObservableCollection<ClusterMemberViewModel> Members
        {
            get { return this.members; }
        }
        public ObservableCollection<StatusMessage> StatusItems
        {
            get { return this.statusItems; }
        }

        /// <summary>
        /// The setter is private and raises PropertyChanged only when the value really changes;
        /// SetSummaryImpl is its only writer.
        /// </summary>
        public string HostBaseUrl
        {
            get
            {
                return this.clusterHostBaseUrl;
            }

            private set
            {
                if (this.clusterHostBaseUrl != value)
                {
                    this.clusterHostBaseUrl = value;
                    this.RaisePropertyChanged("HostBaseUrl");
                }
            }
        }

        /// <summary>
        /// Computed from Members, so it has no change notification of its own; SetSummaryImpl
        /// raises it by hand after rebuilding.
        /// </summary>
        public int MembersCount
        {
            get { return this.Members.Count; }
        }

        /// <summary>
        /// The source is shown only for clusters with two or more members.
        /// </summary>
        public bool ShowConfigurationSource
        {
            get { return this.MembersCount > 1; }
        }

        public string ConfigurationSource
        {
            get
            {
                return this.configurationSource;
            }

            set
            {
                if (this.configurationSource != value)
                {
                    this.configurationSource = value;
                    this.RaisePropertyChanged("ConfigurationSource");
                }
            }
        }

        public bool IsServerStatusDisplayed
        {
            get
            {
                return this.isServerStatusDisplayed;
            }

            private set
            {
                if (this.isServerStatusDisplayed != value)
                {
                    this.isServerStatusDisplayed = value;
                    this.RaisePropertyChanged("IsServerStatusDisplayed");
                }
            }
        }

        public bool IsStatusMessageListDisplayed
        {
            get
            {
                return this.isStatusMessageListDisplayed;
            }

            private set
            {
                if (this.isStatusMessageListDisplayed != value)
                {
                    this.isStatusMessageListDisplayed = value;
                    this.RaisePropertyChanged("IsStatusMessageListDisplayed");
                }
            }
        }

        /// <summary>
        /// When set, SetSummary marshals onto this dispatcher. When null, it runs on the calling
        /// thread.
        /// </summary>
        internal Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so the caller returns only after the view model has
        /// been rebuilt.
        /// </summary>
        public void SetSummary(ClusterNodeSummary summary, string hostBaseUrl)
        {
            // we have to invoke on the UI thread ourselves when a dispatcher is available
            if (this.Dispatcher != null)
            {
                var act = new Action<ClusterNodeSummary, string>(this.SetSummaryImpl);
                this.Dispatcher.Invoke(act, summary, hostBaseUrl);
            }
            else
            {
                this.SetSummaryImpl(summary, hostBaseUrl);
            }
        }

        /// <summary>
        /// Rebuilds all state from the summary. A null summary empties the members, sets
        /// HostBaseUrl to empty and reports the configuration source as unknown.
        /// </summary>
        public void SetSummaryImpl(ClusterNodeSummary clusterSummary, string hostBaseUrl)
        {
            this.members.Clear();
            this.statusItems.Clear();

            if (clusterSummary == null)
            {
                this.HostBaseUrl = string.Empty;
            }
            else
            {
                /*
                 * compute members status
                 */
                this.HostBaseUrl = hostBaseUrl;
                // Members are compared with the local server to mark "this server".
                var currentServerInfo = ServerInfo.LocalServer;                

                foreach (var member in clusterSummary.Members)
                {
                    Trace.WriteLine(string.Format("Add member: {0} {1}", member.ServerInfo.MachineName, member.ServerInfo.Hostname));
                    var item = new ClusterMemberViewModel
                    {
                        SyncStatus = member.SyncStatus
                    };

                    // check if this is me
                    bool isMe = currentServerInfo.Equals(member.ServerInfo);
                    
                    // Whether a member counts as the source comes from its own sync state: its
                    // hostname equals LastSourceServerName, ignoring case. A member with no sync
                    // state is never the source.
                    bool isSourceServer = member.SyncState != null &&
                        member.ServerInfo.Hostname.Equals(member.SyncState.LastSourceServerName, StringComparison.OrdinalIgnoreCase);

                    Logger.TraceInfo("ClusterViewModel.SetSummaryImpl: isSourceServer={0} ({1})",
                        isSourceServer, member.ServerInfo.Hostname);

                    // In a one-member cluster the name is shown without the "this server" suffix,
                    // even for the local server.
                    if (clusterSummary.Members.Count > 1 && isMe)
                    {
                        // postpend the " (this server) bit
                        item.DisplayName = string.Format(Resources.ClusterMemberStatus_ThisServer_Format, member.ServerInfo.Hostname);
                    }
                    else
                    {
                        item.DisplayName = member.ServerInfo.Hostname;
                    }

                    if (isSourceServer)
                    {
                        // SyncState is non-null here, because isSourceServer requires it.
                        item.StatusMessage = GetSourceServerStatusMessage(item.SyncStatus, member.SyncState.LastEndTime);
                    }
                    else
                    {
                        // A member with no sync state gets the offline message from
                        // GetTargetServerStatusMessage.
                        item.StatusMessage = GetTargetServerStatusMessage(item.SyncStatus, member.SyncState);                        
                    }

                    this.members.Add(item);
                }
            }

            // Server status is shown only when there are two or more member rows.
            this.IsServerStatusDisplayed = this.members.Count > 1;
            this.IsStatusMessageListDisplayed = this.statusItems.Count > 0;

            // configuration source
            var source = clusterSummary == null ? null :
                clusterSummary.Members.FirstOrDefault(m => m.IsSourceServer);
            
            this.ConfigurationSource = source == null
                ? Resources.ClusterOverviewDialog_ConfigurationSourceUnknown
                : string.Format(Resources.ClusterOverviewDialog_ConfigurationSourceFormat, source.ServerInfo.Hostname);
            
            // Completing a rebuild clears the loading state and any earlier refresh error.
            this.IsLoading = false;
            this.RefreshErrorViewModel = null;

            // Both properties are derived from Members, so they are raised by hand after it
            // changes.
            this.RaisePropertyChanged("MembersCount");
            this.RaisePropertyChanged("ShowConfigurationSource");
        }

        #region Encapsulation of message logic    
        /// <summary>
        /// Picks one of nine messages from the day offset and the status. Success and Partial have
        /// their own wording, and every other status uses the failure wording. Today and yesterday
        /// show the time; older dates show the short date.
        /// </summary>
        internal static string GetSourceServerStatusMessage(SynchronizationStatus syncStatus, DateTime lastEndTime)
        {
            // Only the date parts are compared, so a sync that ended just before midnight reads as
            // "yesterday" a few minutes later.
            if (lastEndTime.Date == DateTime.Today)
            {
                switch (syncStatus)
                {
                    case SynchronizationStatus.Success:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourceSuccess_Today,
                            lastEndTime.ToShortTimeString());
                    case SynchronizationStatus.Partial:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourcePartialSuccess_Today,
                            lastEndTime.ToShortTimeString());
                    default:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourceFail_Today,
                            lastEndTime.ToShortTimeString());
                }
            }

            // The difference is taken from midnight to midnight: a sync that ended the previous
            // evening gives 1. An end time later than today gives a negative number and falls
            // through to the dated wording.
            if ((DateTime.Today - lastEndTime.Date).Days == 1)
            {
                switch (syncStatus)
                {
                    case SynchronizationStatus.Success:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourceSuccess_Yesterday,
                            lastEndTime.ToShortTimeString());
                    case SynchronizationStatus.Partial:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourcePartialSuccess_Yesterday,
                            lastEndTime.ToShortTimeString());
                    default:
                        return string.Format(Resources.ClusterMember_SyncStatus_SourceFail_Yesterday,
                            lastEndTime.ToShortTimeString());
                }
            }

            // for older than yesterday - print the organization date format
            switch (syncStatus)
            {
                case SynchronizationStatus.Success:
                    return string.Format(Resources.ClusterMember_SyncStatus_SourceSuccess_OtherDate,
                        lastEndTime.ToShortDateString());
                case SynchronizationStatus.Partial:
                    return string.Format(Resources.ClusterMember_SyncStatus_SourcePartialSuccess_OtherDate,
                        lastEndTime.ToShortDateString());
                default:
                    return string.Format(Resources.ClusterMember_SyncStatus_SourceFail_OtherDate,
                        lastEndTime.ToShortDateString());
            }
        }

        /// <summary>
        /// For targets, offline status or missing sync state wins over the date. After that, only
        /// Success counts as success, and every other status uses the failure wording. Each message
        /// names the last source server together with the time or date.
        /// </summary>
        internal static string GetTargetServerStatusMessage(SynchronizationStatus syncStatus, SynchronisationState state)
        {
            if (syncStatus == SynchronizationStatus.Offline || state == null)
            {
                return Resources.ClusterMember_SyncStatus_TargetFail_ServerOffline;
            }

            // Uses the same "today" and "yesterday" date rules as GetSourceServerStatusMessage.
            if (state.LastEndTime.Date == DateTime.Today)
            {
                if (syncStatus != SynchronizationStatus.Success)
                {
                    return string.Format(Resources.ClusterMember_SyncStatus_TargetFail_Today,
                        state.LastSourceServerName, state.LastEndTime.ToShortTimeString());
                }

                return string.Format(Resources.ClusterMember_SyncStatus_TargetSuccess_Today,
                    state.LastSourceServerName, state.LastEndTime.ToShortTimeString());
            }

            if ((DateTime.Today - state.LastEndTime.Date).Days == 1)
            {
                if (syncStatus != SynchronizationStatus.Success)
                {
                    return string.Format(Resources.ClusterMember_SyncStatus_TargetFail_Yesterday,
                        state.LastSourceServerName, state.LastEndTime.ToShortTimeString());
                }

                return string.Format(Resources.ClusterMember_SyncStatus_TargetSuccess_Yesterday,
                    state.LastSourceServerName, state.LastEndTime.ToShortTimeString());
            }

            // Used when the last sync ended before yesterday or after today; the short date is
            // shown instead of the time.
            if (syncStatus != SynchronizationStatus.Success)
            {
                return string.Format(Resources.ClusterMember_SyncStatus_TargetFail_OtherDate,
                    state.LastSourceServerName, state.LastEndTime.ToShortDateString());
            }

            return string.Format(Resources.ClusterMember_SyncStatus_TargetSuccess_OtherDate,
                state.LastSourceServerName, state.LastEndTime.ToShortDateString());


        }

        /// <summary>
        /// Limits the service events this node reacts to, to those that
        /// AdminConsoleServices.IsForCluster accepts.
        /// </summary>
        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForCluster(eventArgs);
        }

        #endregion
    }
}
