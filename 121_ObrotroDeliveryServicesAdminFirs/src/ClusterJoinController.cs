/*
 * Drives one cluster join for the join dialog. It starts the local join service, asks the
 * authorizer host to admit this server, then polls the local join status every half second until
 * authorization, the join and the configuration download each reach an end state. DoJoinCluster is
 * the only entry point and runs the private steps in a fixed order. Each failure path writes
 * Failed and a resource message into JoinResponse, which callers read after the call returns.
 * ServiceStarted ties StartJoinService to StopService so the service is stopped only after it was
 * started, and the finally block stops it however the join ends. Progress and messages go into
 * ViewModel as polling runs: the join phase fills up to 50 percent, and the configuration download
 * adds half its own progress on top of 50.
 */
using System;
using System.Threading;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Dialogs.JoinCluster;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.ScopeNode
{
    public class ClusterJoinController
    {
        #region Private Properties

        private IClusterConfigurationBL ClusterBL { get; set; }

        private IConfigurationReplicationBL ConfigReplicationBL { get; set; }

        /// <summary>
        /// True only between a successful ClusterBL.StartJoinService and the next StopJoinService
        /// that doesn't throw. StopService checks it, so the later stop calls from catch blocks and
        /// the finally do nothing after the first.
        /// </summary>
        private bool ServiceStarted { get; set; }

        #endregion Private Properties

        #region Properties

        /// <summary>
        /// Set only by MonitorReceiveConfiguration. It keeps its last value when a later join ends
        /// before the download phase.
        /// </summary>
        public bool ReceiveConfigurationErrored { get; private set; }

        /// <summary>
        /// DoJoinCluster writes to this throughout, so it must be assigned before that call.
        /// </summary>
        public JoinClusterViewModel ViewModel { get; set; }

        /// <summary>
        /// Created once per controller and overwritten field by field on each attempt. A controller
        /// reused for a retry keeps RemoteServer from an earlier attempt until a later attempt
        /// reaches the monitoring step.
        /// </summary>
        public ClusterJoinResponse JoinResponse { get; private set; }

        #endregion Properties

        public ClusterJoinController()
        {
            // Resolves the registrations FirstTimeConfigurationNode.Initialize makes with a
            // container-controlled lifetime, so every controller shares the same BL instances.
            this.ClusterBL = IoC.Resolve<IClusterConfigurationBL>();
            this.ConfigReplicationBL = IoC.Resolve<IConfigurationReplicationBL>();

            this.ServiceStarted = false;
            this.JoinResponse = new ClusterJoinResponse();
        }

        /// <summary>
        /// Returns nothing; the outcome is left in JoinResponse and ReceiveConfigurationErrored.
        /// Exceptions from the authorization wait or the configuration polling are not caught here
        /// and leave only after the finally has stopped the service.
        /// </summary>
        public void DoJoinCluster(string authorizerHostname, string authorizerPasscode)
        {
            Logger.TraceInfo("ClusterJoinController.DoJoinCluster: Start");
            this.ViewModel.IsBusy = true;

            try
            {
                // The && short-circuits, so the join is initiated only once the service is
                // running. When either step fails, it has already written Failed into
                // JoinResponse, and control falls through to the finally.
                if (this.StartJoinService() == true && this.InitiateJoin(authorizerHostname, authorizerPasscode) == true)
                {
                    ClusterJoinResponse getAuthorisationResultResponse = this.GetJoinAuthorisationResult();

                    // An end state straight after authorization, such as Rejected or
                    // RetryRequired, is copied out as is, without progress monitoring.
                    if (this.IsInProgress(getAuthorisationResultResponse.Status) == false)
                    {
                        this.JoinResponse.Status = getAuthorisationResultResponse.Status;
                        this.JoinResponse.StatusMessage = getAuthorisationResultResponse.StatusMessage;
                        return;
                    }

                    this.ViewModel.IsBusy = false;
                    // Set only on this path; the caller puts it into the success message.
                    this.JoinResponse.RemoteServer = authorizerHostname;
                    this.MonitorJoinProgress();

                    // Initial join operation completed successfully...
                    if (this.JoinResponse.Status == ClusterJoinStatus.Completed)
                    {
                        // Only a Completed join goes on to the configuration download. Other end
                        // states keep the status that MonitorJoinProgress copied.
                        this.MonitorReceiveConfiguration();
                        return;
                    }
                }
            }
            finally
            {
                this.StopService();
            }
        }

        /// <summary>
        /// Returns true when the service is already marked started or starts now. A false return
        /// from ClusterBL and an exception both set Failed with the same message.
        /// </summary>
        private bool StartJoinService()
        {
            Logger.TraceInfo("[ClusterJoinController::StartJoinService] Starting Join Service");

            try
            {
                if (this.ServiceStarted == false)
                {
                    this.ServiceStarted = this.ClusterBL.StartJoinService();
                    if (this.ServiceStarted == false)
                    {
                        Logger.TraceError("[ClusterJoinController::StartJoinService] Unable to start join service");
                        this.JoinResponse.Status = ClusterJoinStatus.Failed;
                        this.JoinResponse.StatusMessage = Resources.UnableToStartJoinService_Error_Text;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("[ClusterJoinController::StartJoinService] Exception start join service: {0}", e);

                // Does nothing unless ServiceStarted was already true, because a throwing
                // StartJoinService call never reaches the assignment of the flag.
                this.StopService();

                this.JoinResponse.Status = ClusterJoinStatus.Failed;
                this.JoinResponse.StatusMessage = Resources.UnableToStartJoinService_Error_Text;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Any status other than Initiated counts as failure, and the service is stopped at once.
        /// The caller's finally then finds ServiceStarted false and skips the stop.
        /// </summary>
        private bool InitiateJoin(string authorizerHostname, string passcode)
        {
            Logger.TraceInfo("[ClusterJoinController::InitiateJoin] Initiating cluster join");
            try
            {
                ClusterResponse response = this.ClusterBL.InitiateClusterJoin(authorizerHostname, passcode);

                if (response.Status != ClusterJoinStatus.Initiated)
                {
                    Logger.TraceError("[ClusterJoinController::InitiateJoin] Unable to initiate join");
                    this.StopService();
                    this.JoinResponse.Status = ClusterJoinStatus.Failed;
                    this.JoinResponse.StatusMessage = Resources.UnableToStartClusterJoin_Error_Text;
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("[ClusterJoinController::InitiateJoin] Exception initiating join: {0}", e);

                this.StopService();

                this.JoinResponse.Status = ClusterJoinStatus.Failed;
                this.JoinResponse.StatusMessage = Resources.UnableToStartClusterJoin_Error_Text;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polls every 0.5 s while the status is Authorizing and returns the first other status.
        /// The loop ends only when the status changes, and exceptions from the status call
        /// propagate to DoJoinCluster.
        /// </summary>
        private ClusterJoinResponse GetJoinAuthorisationResult()
        {
            ClusterJoinResponse localJoinServiceStatus = this.ClusterBL.GetLocalJoinServiceStatus();

            // wait for join authorisation result...
            bool stillProcessing = (localJoinServiceStatus.Status == ClusterJoinStatus.Authorizing);
            while (stillProcessing == true)
            {
                Thread.Sleep(TimeSpan.FromSeconds(0.5));
                localJoinServiceStatus = this.ClusterBL.GetLocalJoinServiceStatus();

                stillProcessing = (localJoinServiceStatus.Status == ClusterJoinStatus.Authorizing);
            }

            return localJoinServiceStatus;
        }

        /// <summary>
        /// Runs two loops. The first waits out AuthorizationSuccessful and polls at least once. If
        /// the status that follows is still in progress, the view model switches to its progress
        /// display, and the second loop polls until IsInProgress is false, updating ProgressPercent
        /// on each pass.
        /// </summary>
        private void MonitorJoinProgress()
        {
            Logger.TraceInfo("[ClusterJoinController::MonitorJoinProgress] Monitoring join progress");

            ClusterJoinResponse localJoinServiceStatus = null;

            try
            {
                localJoinServiceStatus = this.ClusterBL.GetLocalJoinServiceStatus();
                do
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));
                    localJoinServiceStatus = this.ClusterBL.GetLocalJoinServiceStatus();
                }
                while (localJoinServiceStatus.Status == ClusterJoinStatus.AuthorizationSuccessful);

                bool inProgress = this.IsInProgress(localJoinServiceStatus.Status);
                if (inProgress == true)
                {
                    this.ViewModel.ShowHeaderContent = false;

                    this.ViewModel.InProgress = true;
                    this.ViewModel.Title = Resources.JoinExistingClusterDialog_JoiningServerGroup;
                    this.ViewModel.Description = null;
                    this.ViewModel.InProgressMessage = Resources.JoinExistingClusterDialog_StatusMessage_Preparing;

                    do
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(0.5));
                        localJoinServiceStatus = this.ClusterBL.GetLocalJoinServiceStatus();
                        Logger.TraceInfo("ClusterJoinController.MonitorJoinProgress: CurrentUpdateStatus is {0} - {1}", localJoinServiceStatus.Status, localJoinServiceStatus.StatusMessage);
                        this.ViewModel.ProgressPercent = this.GetProgressPercent(this.ViewModel.ProgressPercent, localJoinServiceStatus.Status);
                    }
                    while (this.IsInProgress(localJoinServiceStatus.Status) == true);
                }

                // Copies either the end state the second loop reached or the status that ended the
                // first loop when no progress display was needed.
                this.JoinResponse.Status = localJoinServiceStatus.Status;
                this.JoinResponse.StatusMessage = localJoinServiceStatus.StatusMessage;
            }
            catch (Exception e)
            {
                Logger.TraceError("[ClusterJoinController::MonitorJoinProgress] Exception monitoring the join: {0}", e);

                this.JoinResponse.Status = ClusterJoinStatus.Failed;

                // The variable is null only when the first status call threw; otherwise the
                // message names the last status seen.
                if (localJoinServiceStatus != null)
                {
                    this.JoinResponse.StatusMessage = string.Format(Resources.ErrorMonitoringJoin_Error_FormatText, localJoinServiceStatus.Status);
                }
                else
                {
                    this.JoinResponse.StatusMessage = Resources.ErrorMonitoringJoin_Error_Text;
                }
            }
        }

        /// <summary>
        /// Completed, Rejected, RetryRequired, Failed and Unknown are end states. Every other
        /// value, including Authorizing, AuthorizationSuccessful and Initiated, counts as still in
        /// progress.
        /// </summary>
        private bool IsInProgress(ClusterJoinStatus status)
        {
            switch (status)
            {
                case ClusterJoinStatus.RetryRequired:
                case ClusterJoinStatus.Rejected:
                case ClusterJoinStatus.Failed:
                case ClusterJoinStatus.Unknown:
                case ClusterJoinStatus.Completed:
                    return false;
                default:
                    return true;
            }
        }
        /// <summary>
        /// Adds one per poll while below 50, then clamps by status. With currentPercent 29 and a
        /// status other than RebindingZmqSubscribers or Completed, it returns 30 and stays there.
        /// RebindingZmqSubscribers lifts 20 to 31 and then lets the value climb by one per poll up
        /// to 49, and Completed jumps to 50. A later status outside these two drops the value back
        /// to at most 30.
        /// </summary>
        private int GetProgressPercent(int currentPercent, ClusterJoinStatus status)
        {
            if (currentPercent < 50)
            {
                ++currentPercent;
            }

            switch (status)
            {
                case ClusterJoinStatus.RebindingZmqSubscribers:
                    if (currentPercent < 31)
                    {
                        currentPercent = 31;
                    }
                    return Math.Min(currentPercent, 49); // max 49% - switching to monitoring receive configuration

                case ClusterJoinStatus.Completed:
                    return 50;

                case ClusterJoinStatus.AuthorizationSuccessful:
                default:
                    return Math.Min(currentPercent, 30);
            }
        }

        /// <summary>
        /// Errors from StopJoinService are logged and swallowed, so the catch and finally blocks
        /// that call this can't throw from it; after such an error ServiceStarted stays true.
        /// </summary>
        private void StopService()
        {
            Logger.TraceInfo("[ClusterJoinController::StopService] Stop join service");
            try
            {
                if (this.ServiceStarted == true)
                {
                    this.ClusterBL.StopJoinService();
                    this.ServiceStarted = false;
                }
            }
            catch (Exception e)
            {
                Logger.LogException(e, Resources.ExceptionStoppingJoinService_LogMessage);
            }
        }

        /// <summary>
        /// Polls the replication state every 0.5 s and maps its progress onto the upper half of the
        /// bar. For example, CurrentUpdateProgress 61 gives 50 + 30 = 80 by integer division.
        /// Exceptions here are not caught and leave through DoJoinCluster.
        /// </summary>
        private void MonitorReceiveConfiguration()
        {
            this.ViewModel.InProgressMessage = Resources.JoinExistingClusterDialog_StatusMessage_DownloadingConfiguration;
            SynchronisationState currentSyncState;
            do
            {
                Thread.Sleep(TimeSpan.FromSeconds(0.5));
                currentSyncState = this.ConfigReplicationBL.GetLocalSynchronisationState();
                Logger.TraceInfo("ClusterJoinController.MonitorReceiveConfiguration: CurrentUpdateStatus is {0}", currentSyncState.CurrentUpdateStatus);
                this.ViewModel.ProgressPercent = 50 + (currentSyncState.CurrentUpdateProgress / 2);
            }
            while (this.IsReceiveConfigurationCompleted(currentSyncState.CurrentUpdateStatus, currentSyncState.LastEndTime) == false);
            // Reads the state once more after the loop and takes the errored flag from
            // LastUpdateStatus, not from the CurrentUpdateStatus that ended the loop.
            currentSyncState = this.ConfigReplicationBL.GetLocalSynchronisationState();

            this.ReceiveConfigurationErrored = (currentSyncState.LastUpdateStatus == UpdateStatus.Errored);
        }

        /// <summary>
        /// NotRequired, Queued and the attempting, importing and applying statuses keep the loop
        /// going, and Errored ends it at once. Any other status ends it only when LastEndTime holds
        /// a value other than DateTime.MinValue.
        /// </summary>
        private bool IsReceiveConfigurationCompleted(UpdateStatus status, DateTime lastEndTime)
        {
            switch (status)
            {
                case UpdateStatus.NotRequired:
                case UpdateStatus.Queued:
                case UpdateStatus.AttemptingExternalTrustAccount:
                case UpdateStatus.AttemptingCurrentProcessAccount:
                case UpdateStatus.ApplyingFarmConfiguration:
                case UpdateStatus.ImportingFarmConfiguration:
                case UpdateStatus.ApplyingServerConfiguration:
                case UpdateStatus.ImportingServerConfiguration:
                    return false;

                case UpdateStatus.Errored:
                    return true;

                default:
                    return (lastEndTime != DateTime.MinValue);
            }
        }
    }
}
