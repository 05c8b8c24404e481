using System;
using System.Management.Automation;
using System.ServiceModel;
using System.Threading;
using Obrotro.StoreFront.Properties;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ServerGroup.Cmdlets;

namespace Obrotro.StoreFront.WindowsServices.Cluster.Cmdlets
{
    /// <summary>
    /// Wait for the join process to complete
    /// Powershell command is Wait-STFServerGroupJoin.
    /// </summary>
    [CmdletDescription("Wait for the Server Group join process to complete", "Waits for the Server Group join process to complete showing a status bar to indicate activity is ongoing.")]
    [CmdletExample(ExampleName = "Wait for Join to complete", ExampleCommand = "Wait-STFServerGroupJoin  -Confirm:$false", ExampleRemarks = "Wait for the server group join to complete. The command can be terminated before completion using the key combination CTRL+C.")]
    [CmdletRelatedCmdlets(typeof(StopServerGroupJoin), typeof(RemoveServerGroupMember), typeof(StartServerGroupJoin))]
    [Cmdlet(VerbsLifecycle.Wait, "STFServerGroupJoin", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class WaitServerGroupJoin : ServerGroupJoinCmdletBase
    {
        #region Variables
        /// <summary>
        /// Variable to store end time
        /// </summary>
        private DateTime abortTime;

        /// <summary>
        /// Stop event for watching processing
        /// </summary>
        private readonly ManualResetEvent exitEvent = new ManualResetEvent(false);

        /// <summary>
        /// Event used to indicate that the progress bar has been changed
        /// </summary>
        private readonly AutoResetEvent progressEvent = new AutoResetEvent(false);

        /// <summary>
        /// Thread used to monitor for changes in the join state
        /// </summary>
        private Thread monitorThread;

        /// <summary>
        /// Used to sync changes to the progress bar details
        /// </summary>
        private readonly object progressSync = new object();

        /// <summary>
        /// Syncing wait handle to stop async work once join is complete
        /// </summary>
        private WaitHandle[] evts;

        /// <summary>
        /// Progress bar object
        /// </summary>
        private static ProgressRecord joinProgress;
        #endregion

        #region Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public WaitServerGroupJoin()
        {
            // Zero means no timeout, so the wait runs until the join reaches a complete state or
            // the cmdlet is stopped.
            WaitTimeout = 0;
        }
        #endregion

        #region Parameters

        /// <summary>
        /// Gets or sets the time to wait period for joining
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, HelpMessage = "The length of time in minutes to wait for the join to complete. The default is to wait indefinitely.")]
        [ValidateRange(0, int.MaxValue)]
        public int WaitTimeout { get; set; }
        #endregion

        #region Public Methods & Operators

        /// <summary>
        /// Calls when process record.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                if (ClusterServiceManagement.ServiceRunning)
                {
                    if (!this.ShouldProcess(CmdletName))
                    {
                        return;
                    }

                    // The deadline is fixed once here; both the monitor thread and the final check
                    // compare against it, and it is only consulted when WaitTimeout is not zero.
                    abortTime = DateTime.Now.AddMinutes(WaitTimeout);
                    // The authorizing member and the joining server show different waiting text so
                    // the user can tell which side of the join this console is on.
                    if (ExistingClusterMember)
                    {
                        joinProgress = new ProgressRecord(1, 
                            Resources.ClusterJoinMessage, 
                            Resources.ClusterJoinAuthorizerWaitingMessage);
                    }
                    else
                    {
                        joinProgress = new ProgressRecord(1, 
                            Resources.ClusterJoinMessage, 
                            Resources.ClusterJoinJoinerWaitingMessage);
                    }

                    joinProgress.RecordType = ProgressRecordType.Processing;

                    this.WriteProgress(joinProgress);

                    // Status polling runs on a separate thread because WriteProgress may only be
                    // called from the pipeline thread; the monitor signals and this thread does
                    // the writing.
                    monitorThread = new Thread(CheckProgress);
                    monitorThread.Start();

                    // Create a notification event that is used to control whether the progress bar should stop
                    evts = new WaitHandle[] { this.exitEvent, this.progressEvent };
                   
                    // Display processing
                    while (WaitHandle.WaitAny(evts) != 0)
                    {
                        // The lock pairs with the monitor thread's swap of joinProgress, so a
                        // record is never written while it is being replaced.
                        lock (this.progressSync)
                        {
                            this.WriteProgress(joinProgress);
                        }
                    }

                    // Closing the bar with Completed removes it from the host; without this the
                    // last bar can stay on screen.
                    joinProgress.PercentComplete = 100;
                    joinProgress.RecordType = ProgressRecordType.Completed;
                    this.WriteProgress(joinProgress);

                    // Get the actual status now that server are done
                    WriteObject(ClusterServiceManagement.GetClusterJoinStatus().Status);
                    // Only the non-zero timeout case is checked, since with zero abortTime equals
                    // the start time and would always look exceeded.
                    if (WaitTimeout != 0 && abortTime < DateTime.Now)
                    {
                        this.WriteWarning("Wait timeout exceeded");
                        return;
                    }

                    // The join service is stopped only when the wait ends without hitting the
                    // timeout.
                    if (ClusterServiceManagement != null)
                    {
                        ClusterServiceManagement.StopClusterJoinService();
                    }

                }
                else
                {
                    this.WriteWarning(Resources.ClusterServiceNotRunning);
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and written as non-terminating errors, so the pipeline
                // carries on.
                this.LogException(exception, 3, 2852, false);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }

            finally
            {
                // The monitor thread is aborted on every exit path so it does not go on polling
                // the service after the cmdlet returns.
                if (monitorThread != null)
                {
                    monitorThread.Abort();
                }
            }
        }

        /// <summary>
        /// Stops the cmdlet
        /// </summary>
        protected override void StopProcessing()
        {
            // Ctrl+C arrives here on another thread; setting both events releases WaitAny in
            // ProcessRecord so it leaves its loop.
            if (monitorThread != null)
            {
                monitorThread.Abort();
            }

            this.progressEvent.Set();
            this.exitEvent.Set();
            base.StopProcessing();
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Monitors the join progress ensuring the progress bar reflect the join state. Timesout if local process is completed or timeout reached
        /// </summary>
        private void CheckProgress()
        {
            try
            {
                // The percentage is simulated because the service reports only a status, not real
                // progress: it climbs by 10 and, once at 100, drops back to 70 and climbs again,
                // e.g. 10, 20, ... 100, 70, 80.
                var percentComplete = 0;
                ProgressRecord progress = null;
                var status = ClusterServiceManagement.GetClusterJoinStatus().Status;
                while (!IsCompleteState(status))
                {
                    // When residing in Validting ports keep status at 1 until update (no update if not supported with old server)
                    if (status != ClusterJoinStatus.JoinPrepared)
                    {
                        // Simulate percentage
                        if (percentComplete < 100)
                        {
                            percentComplete += 10;
                        }
                        else
                        {
                            percentComplete = 70;
                        }

                        if (ExistingClusterMember)
                        {
                            progress = new ProgressRecord(1, Resources.ClusterJoinMessage, Resources.ClusterJoinAuthorizerMessage);
                        }
                        else
                        {
                            progress = new ProgressRecord(1, Resources.ClusterJoinMessage, Resources.ClusterJoinJoiningMessage);
                        }
                        progress.PercentComplete = percentComplete;
                    }

                    // A fresh record is published instead of editing joinProgress in place, so the
                    // pipeline thread never sees a half-updated record.
                    lock (this.progressSync)
                    {
                        if (progress != null)
                        {
                            joinProgress = progress;
                        }

                        // Show progress
                        this.progressEvent.Set();
                    }

                    // Pacify timeout
                    Thread.Sleep(TimeSpan.FromSeconds(5));

                    // Get new status
                    status = ClusterServiceManagement.GetClusterJoinStatus().Status;

                    // On timeout this thread calls StopProcessing itself, which sets exitEvent and
                    // ends the display loop.
                    if (WaitTimeout != 0 && abortTime < DateTime.Now)
                    {
                        this.StopProcessing();
                        break;
                    }
                }

                // After completion the bar is walked up one percent every 25 ms to 100, e.g. from
                // 70 that is 31 steps, about 0.8 seconds.
                if (percentComplete < 100)
                {
                    var itemsToComplete = 100 - percentComplete;
                    for (var index = 0; index <= itemsToComplete; index++)
                    {
                        progress = new ProgressRecord(1, Resources.ClusterJoinMessage, Resources.ClusterJoinCompletingMessage)
                        {
                            PercentComplete = percentComplete
                        };
                        percentComplete++;
                        lock (this.progressSync)
                        {
                            joinProgress = progress;

                            // Set so show progress
                            this.progressEvent.Set();
                        }

                        // Pacify timeout
                        Thread.Sleep(25);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // exitEvent is set in finally so that ProcessRecord's wait always ends, even if
                // polling throws.
                this.exitEvent.Set();
            }
        }

        #endregion
    }
}
