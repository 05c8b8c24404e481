/*
 * Pushes the local server's configuration to the rest of the cluster, then reports progress into a
 * view model until the push ends. DoPropagateConfiguration records the local server and its end
 * time before the push. It gives each other cluster member a progress row and a baseline end time,
 * asks the replication layer to push, and then blocks the calling thread in a polling loop. Every
 * half second the loop reads the local synchronisation state, rescales its overall percent above
 * the starting percent and refreshes each member's row text. The loop stops once the local status
 * summarises as Completed or Errored, and a last read then decides whether any member errored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Framework.Utilities;
using System.Net.NetworkInformation;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;


namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    public class ClusterPropagateController
    {
        private readonly IClusterConfigurationBL clusterConfigurationBL;
        private readonly IConfigurationReplicationBL configurationReplicationBL;
        private ServerInfo localServer;
        /// <summary>
        /// Local end time read before the push; a later reading that differs from it marks the
        /// local run as Completed.
        /// </summary>
        private DateTime lastSyncEndTime;
        /// <summary>
        /// Baseline end time per remote member, with keys matched ignoring case. Every entry starts
        /// at DateTime.MinValue, so a member with an end time other than MinValue and a status
        /// outside both status lists reads as Completed.
        /// </summary>
        private Dictionary<string, DateTime> clusterLastSyncEndTimes;
        /// <summary>
        /// Both dependencies come from the IoC container, so the container must be registered
        /// before this controller is created.
        /// </summary>
        public ClusterPropagateController()
        {
            clusterConfigurationBL = IoC.Resolve<IClusterConfigurationBL>();
            configurationReplicationBL = IoC.Resolve<IConfigurationReplicationBL>();
        }
        /// <summary>
        /// Must be assigned before DoPropagateConfiguration runs, because both methods use it
        /// without a null check.
        /// </summary>
        public PropagationProgressViewModel ProgressViewModel { get; set; }
        /// <summary>
        /// Propagate Configuration to entire Cluster
        /// </summary>
        public void DoPropagateConfiguration()
        {
            // A start of 0 lets the propagation fill the whole progress bar.
            DoPropagateConfiguration(0);
        }
        /// <summary>
        /// Propagate Configuration to entire Cluster. Start the progress bar progress at the percentage denoted by the startPercent.
        /// </summary>
        /// <param name="startPercent">This is the % of total progress already accounted for. The Propagation bits account for the rest of the progress.</param>
        public void DoPropagateConfiguration(int startPercent)
        {
            Logger.TraceInfo("ClusterPropagatecontroller.DoPropagateConfiguration: {0}", startPercent);

            ProgressViewModel.ProgressPercent = startPercent;

            #region Update LocalServer to cluster

            var utilItBL= IoC.Resolve<IUtilitiesBL>();
                        
            localServer = utilItBL.LocalServer;

            // Read before the push so that the monitor can tell the new run's end time from the
            // previous one.
            var syncState = configurationReplicationBL.GetLocalSynchronisationState();
            lastSyncEndTime = syncState.LastEndTime;


            List<string> clusteredMembers = clusterConfigurationBL.GetClusterMembersName();

            clusterLastSyncEndTimes = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
            // The local server gets no row. Row keys are upper-cased here, and the monitor
            // upper-cases server names again so that UpdateItem hits the same key.
            foreach (string member in clusteredMembers.Where(member => !member.Equals(localServer.Hostname, StringComparison.InvariantCultureIgnoreCase)))
            {
                ProgressViewModel.AddItem(member.ToUpper(), Properties.Resources.SummarySynchronizationState_NotStarted);
                // Add throws if the member list repeats a name, even one that differs only in
                // case.
                clusterLastSyncEndTimes.Add(member, DateTime.MinValue);
            }

            ProgressViewModel.KeyTitle = Properties.Resources.PropagatingChangesMessageBox_Servers;
            ProgressViewModel.ValueTitle = Properties.Resources.PropagatingChangesMessageBox_Status;
            #endregion

            // now push notification about latest local configuration
            configurationReplicationBL.PushConfigurationToCluster();

            // monitor process
            MonitorPropagationProgress(startPercent); 
        }
        #region MonitorPropagationProgress
        private void MonitorPropagationProgress(int startPercent)
        {
            Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProgress: Monitoring the propagation process");

            try
            {
                SynchronisationState currentState;
                bool finalIsErrored;
                do
                {
                    // Every poll waits first, so the state is read at least once, half a second
                    // after the push starts.
                    Thread.Sleep(new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 0, milliseconds: 500)); // 500ms - Fast UI response.

                    currentState = configurationReplicationBL.GetLocalSynchronisationState();
                    Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: CurrentUpdateStatus is {0}", currentState.CurrentUpdateStatus);

                    // Overall percent
                    ProgressViewModel.ProgressPercent = CalibratedPercent(currentState.ClusterUpdateProgress, startPercent);

                    // Per Cluster Member Progress
                    foreach (ServerSynchronisationState member in currentState.ServerStates)
                    {
                        if (member.ServerName.Equals(localServer.Hostname, StringComparison.InvariantCultureIgnoreCase)) continue;

                        Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: {0} status is {1}", member.ServerName, member.LastUpdateStatus);

                        Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: Sending updated progress message to '{0}'", member.ServerName);
                        
                        // A server reported in the state but not seeded at the start is logged but
                        // gets no row update.
                        if (clusterLastSyncEndTimes.ContainsKey(member.ServerName))
                        {
                            var clusterInfo = GetSummarySynchronizationState(member.LastUpdateStatus, member.LastEndTime, clusterLastSyncEndTimes[member.ServerName]);
                            Logger.TraceInfo("ClusterPropagateController.MonitorPropagationProcess: Found server '{0}', updating status text to '{1}'.", member.ServerName, StateDescription(clusterInfo));
                            ProgressViewModel.UpdateItem(member.ServerName.ToUpper(), StateDescription(clusterInfo));
                        }
                    }
                }
                while (!IsSynchronizationCompleted(currentState));

                // We have to derive isErrored at this stage, because we only know that the synchronization is done.
                finalIsErrored = false;

                // Reads the state once more after the loop. Only seeded remote members decide the
                // errored flag, and the scan stops at the first one summarised as Errored.
                currentState = configurationReplicationBL.GetLocalSynchronisationState();
                foreach (ServerSynchronisationState member in currentState.ServerStates)
                {
                    if (clusterLastSyncEndTimes.ContainsKey(member.ServerName))
                    {
                        var clusterInfo = GetSummarySynchronizationState(member.LastUpdateStatus, member.LastEndTime, clusterLastSyncEndTimes[member.ServerName]);
                        finalIsErrored = (clusterInfo == SummarySynchronizationState.Errored);
                        if (finalIsErrored) break;
                    }
                }

                // IsCompleted is set even when the run errored; IsErrored is what tells the two
                // outcomes apart.
                ProgressViewModel.IsCompleted = true;
                ProgressViewModel.IsErrored = finalIsErrored;
            }
            catch (Exception exception)
            {
                // An exception while polling is logged and swallowed. In that case this method
                // never sets IsCompleted or IsErrored.
                OnPropagationError(exception);
            }
        }

        /// <summary>
        /// Summarises the local overall status against the end time captured before the push, so an
        /// unchanged end time with an idle status keeps the loop polling.
        /// </summary>
        private bool IsSynchronizationCompleted(SynchronisationState currentState)
        {
            Logger.TraceInfo("IsSynchronizationCompleted: Current Status for progress check: {0}.", currentState.CurrentUpdateStatus);
            DumpSynchronizationState(currentState);
            var status = GetSummarySynchronizationState(currentState.CurrentUpdateStatus, currentState.LastEndTime, lastSyncEndTime);

            return status == SummarySynchronizationState.Completed || status == SummarySynchronizationState.Errored;
        }

        /// <summary>
        /// Logs the local state and each server's state. It tolerates a null state or a null server
        /// list.
        /// </summary>
        private void DumpSynchronizationState(SynchronisationState currentState)
        {
            if (currentState == null)
            {
                Logger.TraceInfo("Synchronisation State is (null).");
                return;
            }

            Logger.TraceInfo("SynchronisationState Details for Server: {0}", currentState.ServerName);
            Logger.TraceInfo("[Last Status: {0}] [Current Status: {1}] [Last Start Time: {2}] [Last End Time: {3}] [Last Error: {4}]", currentState.LastUpdateStatus, currentState.CurrentUpdateStatus, currentState.LastStartTime, currentState.LastEndTime, currentState.LastError);

            if (null == currentState.ServerStates)
                return;


            foreach(var serverState in currentState.ServerStates)
            {
                Logger.TraceInfo("SynchronisationState Details for Server: {0}", serverState.ServerName);
                Logger.TraceInfo("[Last Status: {0}] [Last Start Time: {1}] [Last End Time: {2}] [Last Error: {3}]", serverState.LastUpdateStatus, serverState.LastStartTime, serverState.LastEndTime, serverState.LastError);
            }
        }

        /// <summary>
        /// Maps a detailed status to the summary. Active statuses give InProgress, Errored and Faulted give
        /// Errored. Any other status is judged by end time: a change from compareEndTime means
        /// Completed, otherwise NotStarted.
        /// </summary>
        private static SummarySynchronizationState GetSummarySynchronizationState(UpdateStatus updateStatus, DateTime lastEndTime, DateTime compareEndTime)
        {
            Logger.TraceInfo("GetSummarySynchronizationState: Status:{0}", updateStatus);
            switch (updateStatus)
            {
                case UpdateStatus.UpdatingCluster:
                case UpdateStatus.InProgress:
                case UpdateStatus.FrameworkTenants:
                case UpdateStatus.Features:
                case UpdateStatus.FeatureInstances:
                case UpdateStatus.Configuration:
                case UpdateStatus.Certificates:
                case UpdateStatus.FrameworkProperties:
                case UpdateStatus.InstanceFiles:
                case UpdateStatus.AdhocFolderFiles:
                case UpdateStatus.RestartServices:
                    return SummarySynchronizationState.InProgress;
                case UpdateStatus.Errored:
                case UpdateStatus.Faulted:
                    return SummarySynchronizationState.Errored;
                default:
                    // Last end time is different to compare end time - success, we assume completed.
                    var info = lastEndTime != compareEndTime ? SummarySynchronizationState.Completed : SummarySynchronizationState.NotStarted;
                    Logger.TraceInfo("Synchronization state? {0} (currentState.LastEndTime {1}, lastSyncEndTime {2}).", info, lastEndTime, compareEndTime);
                    return info;
            }
        }

        /// <summary>
        /// Builds a resource key such as "SummarySynchronizationState_Completed".
        /// ResourceManager.GetString returns null when no such key exists.
        /// </summary>
        private static string StateDescription(SummarySynchronizationState state)
        {
            var enumName = String.Format("{0}_{1}", state.GetType().Name, state);
            return Properties.Resources.ResourceManager.GetString(enumName);
        }

        /// <summary>
        /// Maps a 0 to 100 task percent onto the range from startPercent to 100, with integer
        /// division truncating. For example, startPercent 30 and percent 33 give remaining 70, 70 *
        /// 33 / 100 = 23, and a result of 53.
        /// </summary>
        private int CalibratedPercent(int percent, int startPercent)
        {
            int remaining = (100 - startPercent);
            int taskPercent = (remaining * percent)/100;

            return startPercent + taskPercent;
        }
        #endregion


        /// <summary>
        /// Only logs the error and does not mark the view model as completed or errored.
        /// </summary>
        private void OnPropagationError(Exception exception)
        {
            Logger.LogException(exception, Properties.Resources.Synchronization_Exception_Log_Text);
        }

        
    }
}
