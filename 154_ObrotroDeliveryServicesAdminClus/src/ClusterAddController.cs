/*
 * Adds a server to the cluster from the local node. DoAddClusterMember starts the local join
 * service, fetches a local passcode and puts it on the view model, then polls the join status
 * until it ends. On JoinSuccess it hands the work to a ClusterPropagateController. The
 * JoinServiceStarted flag is shared by the start, monitor and stop steps, so the service is
 * stopped only while this controller holds it as started. Failures while starting, fetching the
 * passcode or monitoring are recorded in JoinStatus rather than thrown, so callers read JoinStatus
 * after DoAddClusterMember returns. Polling blocks the calling thread with Thread.Sleep.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.AddClusterMember;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Utilities;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode
{
    public class ClusterAddController
    {
        public ClusterAddController()
        {
            // Resolved once from the container; every join service call below goes through it.
            ClusterBL = IoC.Resolve<IClusterConfigurationBL>();

            JoinServiceStarted = false;
            // Starts as an empty response so the failure paths can set its fields without a null
            // check.
            JoinStatus = new ClusterJoinResponse();
        }

        /// <summary>
        /// StopJoinService calls the service only while this is true and clears it afterwards.
        /// </summary>
        private bool JoinServiceStarted { get; set; }

        private IClusterConfigurationBL ClusterBL { get; set; }

        /// <summary>
        /// Must be assigned before DoAddClusterMember, which uses it without a null check.
        /// </summary>
        public AddClusterMemberViewModel ViewModel { get; set; }

        public ClusterJoinResponse JoinStatus { get; private set; }

        public void DoAddClusterMember()
        {
            Logger.TraceInfo("ClusterAddController.DoAddClusterMember: Preparing for adding new cluster member");

            // On a false result JoinStatus already holds JoinFailure, and nothing else runs.
            if (StartJoinService())
            {
                ClusterPasscodeResponse passcodeResponse = GetLocalPasscode();
                // Any status other than Success is copied into JoinStatus and the method returns
                // without exposing a passcode.
                if (passcodeResponse.Status != ClusterJoinStatus.Success)
                {
                    JoinStatus.Status = passcodeResponse.Status;
                    JoinStatus.StatusMessage = passcodeResponse.StatusMessage;
                    return;
                }

                ViewModel.AuthorizationPasscode = passcodeResponse.Passcode;
                ViewModel.AuthorizerHostname = ServerInfo.LocalServer.Hostname;

                ViewModel.EventMessage = Properties.Resources.AddClustermember_ServiceStarted_StatusMsg;
                ViewModel.IsInProgress = true;

                // Blocks until the join reaches a final status, which it copies into JoinStatus;
                // the join service has been stopped by the time it returns.
                MonitorJoinProgress();

                // Only JoinSuccess leads to propagation. The ProgressPercent passed along is
                // capped at 50 once GetProgressPercent has run.
                if (JoinStatus.Status == ClusterJoinStatus.JoinSuccess)
                {
                    ViewModel.ShowFooterContent = true;
                    ViewModel.InProgressMessage = Properties.Resources.AddClusterMemberDialog_StatusMessage_PropagatingChanges;

                    var propagateController = new ClusterPropagateController();
                    propagateController.ProgressViewModel = ViewModel.PropagationProgressDetails;
                    propagateController.DoPropagateConfiguration(ViewModel.ProgressPercent);
                }
            }
        }

        private bool StartJoinService()
        {
            Logger.TraceInfo("ClusterAddController.StartJoinService: Starting Join Service");

            try
            {
                // If the service is already started, the start call is skipped and the method
                // returns true.
                if (!JoinServiceStarted)
                {
                    JoinServiceStarted = ClusterBL.StartJoinService();
                    if (!JoinServiceStarted)
                    {
                        Logger.TraceError("ClusterAddController.StartJoinService: Unable to start join service");

                        JoinStatus.Status = ClusterJoinStatus.JoinFailure;
                        JoinStatus.StatusMessage = Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("ClusterAddController.StartJoinService: Exception start join service: {0}", e);
                StopJoinService();

                // A thrown exception gives the same JoinFailure result as a false return from the
                // service.
                JoinStatus.Status = ClusterJoinStatus.JoinFailure;
                JoinStatus.StatusMessage = Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg;
                return false;
            }

            return true;
        }

        private ClusterPasscodeResponse GetLocalPasscode()
        {
            Logger.TraceInfo("ClusterAddController.GetLocalPasscode: Fetching local passcode");

            ClusterPasscodeResponse response;

            try
            {
                response = ClusterBL.GetLocalPasscode();
            }
            catch (Exception e)
            {
                Logger.TraceInfo("ClusterAddController.GetLocalPasscode: Exception fetching local passcode: {0}", e);

                // The exception becomes a JoinFailure response with a null passcode. The caller's
                // status check then returns before the passcode is used.
                response = new ClusterPasscodeResponse(Properties.Resources.AddClustermember_ServiceUnavailable_StatusMsg, ClusterJoinStatus.JoinFailure, null);
                StopJoinService();
            }

            return response;
        }

        private void MonitorJoinProgress()
        {
            Logger.TraceInfo("ClusterAddController.MonitorJoinProgress: Monitoring join progress");

            ClusterJoinResponse response = null;
            try
            {
                // wait while join was not started
                do
                {
                    // Polls every half second while the status is JoinCheckingLicense or
                    // JoinPrepared. The do-while polls at least once, and each message is shown
                    // through EventMessage.
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));

                    response = ClusterBL.GetLocalJoinServiceStatus();
                    ViewModel.EventMessage = response.StatusMessage;
                } while (JoinWaitingToStart(response.Status));

                // If the wait ended on a final status (timeout, failure or success), the progress
                // view is skipped and that response goes straight to JoinStatus.
                if (JoinIsInProgress(response.Status))
                {
                    ViewModel.ShowHeaderContent = false;
                    ViewModel.IsInProgress = false;
                    ViewModel.InProgress = true;

                    ViewModel.Title = Properties.Resources.AddClusterMemberDialog_AddingServer;
                    ViewModel.Description = null;

                    // monitor the progress every 2 seconds
                    do
                    {
                        // Polls every 2 seconds until a final status arrives.
                        Thread.Sleep(TimeSpan.FromSeconds(2));

                        response = ClusterBL.GetLocalJoinServiceStatus();
                        Logger.TraceInfo("ClusterAddController.MonitorJoinProgress: {0} - {1}", response.Status, response.StatusMessage);

                        ViewModel.InProgressMessage = GetInProgressMessage(response);
                        // Example starting from 0: each default status adds 1, up to 30.
                        // JoinGettingConfighash jumps to 31 and climbs to 49, and JoinSuccess sets
                        // 50.
                        ViewModel.ProgressPercent = GetProgressPercent(ViewModel.ProgressPercent, response.Status);
                    } while (JoinIsInProgress(response.Status));
                }

                JoinStatus.RemoteServer = response.RemoteServer;
                JoinStatus.Status = response.Status;
                JoinStatus.StatusMessage = response.StatusMessage;
            }
            catch (Exception e)
            {
                // The exception is recorded only while the service is still marked started;
                // otherwise JoinStatus keeps its earlier values.
                if (JoinServiceStarted)
                {
                    Logger.TraceError("ClusterAddController.MonitorJoinProgress: Exception monitoring the join: {0}", e);

                    JoinStatus.Status = ClusterJoinStatus.JoinFailure;
                    if (response != null)
                    {
                        // Includes the last status polled. If the first poll threw, response is
                        // still null and the generic text is used.
                        JoinStatus.StatusMessage = String.Format(Properties.Resources.ErrorMonitoringJoin_Error_FormatText, response.Status);
                    }
                    else
                    {
                        JoinStatus.StatusMessage = Properties.Resources.ErrorMonitoringJoin_Error_Text;
                    }
                }
            }
            finally
            {
                // Runs on every exit, so the join service is stopped after success, failure or an
                // exception.
                StopJoinService();
            }
        }

        /// <summary>
        /// Every status other than these three counts as in progress, so the loop continues until
        /// one of them arrives.
        /// </summary>
        private bool JoinIsInProgress(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.JoinWaitForPassphraseTimedOut:
                case ClusterJoinStatus.JoinFailure:
                case ClusterJoinStatus.JoinSuccess:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only these two statuses keep the wait loop running; any other status ends it.
        /// </summary>
        private bool JoinWaitingToStart(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.JoinCheckingLicense:
                case ClusterJoinStatus.JoinPrepared:
                    return true;
            }

            return false;
        }

        private string GetInProgressMessage(ClusterJoinResponse response)
        {
            switch (response.Status)
            {
                case ClusterJoinStatus.JoinServiceStarting:
                    return Properties.Resources.AddClusterMemberDialog_StatusMessage_Preparing;
                case ClusterJoinStatus.JoinSuccess:
                    return String.Format(Properties.Resources.AddClusterMemberDialog_StatusMessage_AddedServer, response.RemoteServer);
                default:
                    return String.Format(Properties.Resources.AddClusterMemberDialog_StatusMessage_AddingServer, response.RemoteServer);
            }
        }

        /// <summary>
        /// The count rises by one per poll while below 50. The cap depends on the status: 30 by
        /// default, and 31 to 49 for JoinGettingConfighash. For example, at 30 a default status
        /// gives 31, which is capped back to 30, while JoinGettingConfighash gives 31.
        /// </summary>
        private int GetProgressPercent(int currentPercent, ClusterJoinStatus status)
        {
            if (currentPercent < 50)
                currentPercent = currentPercent + 1;

            switch (status)
            {
                case ClusterJoinStatus.JoinGettingConfighash:
                    if (currentPercent < 31)
                        currentPercent = 31;

                    return Math.Min(currentPercent, 49);
                case ClusterJoinStatus.JoinSuccess:
                    return 50;
            }

            return Math.Min(currentPercent, 30);
        }

        /// <summary>
        /// Public so callers can stop the service themselves. A repeat call does nothing once the
        /// flag is cleared. A stop exception is logged, not thrown, and leaves the flag set.
        /// </summary>
        public void StopJoinService()
        {
            Logger.TraceInfo("ClusterAddController.StopJoinService: Stop join service");

            try
            {
                if (JoinServiceStarted)
                {
                    ClusterBL.StopJoinService();
                    JoinServiceStarted = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, Properties.Resources.ExceptionStoppingJoinService_LogMessage);
            }
        }
    }
}
