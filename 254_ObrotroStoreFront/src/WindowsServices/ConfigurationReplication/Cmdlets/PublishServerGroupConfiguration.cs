/*
 * PowerShell cmdlet that pushes this server's configuration to the other servers in its group and,
 * unless AsBackgroundJob is set, shows progress until the update ends. ProcessRecord checks group
 * membership, that the local replication service is running, the confirmation prompt and that no
 * update is in progress. It then starts a monitor thread and calls UpdateCluster. The monitor
 * polls every five seconds, swaps a shared ProgressRecord under progressSync and signals
 * progressEvent. The pipeline thread, the only one PowerShell lets call WriteProgress, waits on
 * both events, redraws on progressEvent and stops on exitEvent.
 */
using System;
using System.DirectoryServices;
using System.Management.Automation;
using System.Threading;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Security;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;

namespace Obrotro.StoreFront.WindowsServices.ConfigurationReplication.Cmdlets
{
    [CmdletDescription("Publish the configuration from the server to the group",
        "Publishes the configuration of the server on which the command is executed to the other servers within the group.")]
    [CmdletExampleAttribute(ExampleName = @"Publish configuration without progress",
        ExampleCommand = "Publish-STFServerGroupConfiguration -Confirm:$false -AsBackgroundJob\r\nWrite-Host 'Publish is going on in the background'",
        ExampleRemarks = @"Publishes the configuration to servers within the group as a background job. A message is output without waiting for publish to complete.")
    ]
    [Cmdlet(VerbsData.Publish, "STFServerGroupConfiguration", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletRelatedCmdlets(typeof(WaitPublishServerGroupConfiguration))]
    [OutputType(typeof(SynchronisationState))]
    public class PublishServerGroupConfiguration : ServerGroupConfigurationCmdletBase
    {
        /// <summary>
        /// Manual reset: once the monitor's finally block or StopProcessing sets it, it stays
        /// signalled and ends the wait loop.
        /// </summary>
        private readonly ManualResetEvent exitEvent = new ManualResetEvent(false);
        /// <summary>
        /// Auto reset: each Set wakes the wait loop for exactly one redraw.
        /// </summary>
        private readonly AutoResetEvent progressEvent = new AutoResetEvent(false);
        /// <summary>
        /// Serializes the monitor thread's swap of publishProgress against the pipeline thread's
        /// WriteProgress.
        /// </summary>
        private readonly object progressSync = new object();
        /// <summary>
        /// exitEvent comes first because WaitAny returns the lowest signalled index, so an exit
        /// wins over a pending progress signal.
        /// </summary>
        private System.Threading.WaitHandle[] evts;
        private System.Threading.Thread monitorThread;
        /// <summary>
        /// Static, so every instance of this cmdlet in the process shares it.
        /// </summary>
        private static ProgressRecord publishProgress;

        public PublishServerGroupConfiguration()
        {
        }

        /// <summary>
        /// Gets or sets whether a progress status should be displayed
        /// </summary>
        [Parameter(Position = 0, Mandatory = false,
            HelpMessage = "Do not show the publishing progress or wait for completion before exiting.")]
        public SwitchParameter AsBackgroundJob { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The membership flag was read once, in the base constructor.
                if (!ExistingClusterMember)
                {
                    throw new Exception("Not a member of a Server group. Configuration cannot be published.");
                }

                if (ConfigurationReplicationServiceManagement.LocalServiceRunning)
                {
                    if (!ShouldProcess(string.Format(Properties.Resources.PublishClusterConfigurationConfirmMessage, CmdletName)))
                    {
                        return;
                    }

                    // Refuses to publish while an update is neither finished nor Idle, that is,
                    // still running. In that case it writes a warning and produces no output.
                    var status = ConfigurationReplicationServiceManagement.GetUpdateStatus().CurrentUpdateStatus;
                    if (!IsCompleteState(status) && status != UpdateStatus.Idle)
                    {
                        WriteWarning(Properties.Resources.ClusterServiceBusy);
                        return;
                    }


                    // The monitor thread and the wait handles exist only for foreground runs. With
                    // AsBackgroundJob, evts and monitorThread stay null.
                    if (!AsBackgroundJob)
                    {
                        publishProgress = new ProgressRecord(1, Properties.Resources.PublishClusterConfigurationMessage, Properties.Resources.PublishClusterConfigurationWaitingMessage)
                                          {
                                                  RecordType =
                                                      ProgressRecordType.Processing
                                          };

                        WriteProgress(publishProgress);

                        monitorThread = new Thread(CheckProgress);
                        // Polling starts before UpdateCluster is called, so it is already running
                        // during that call.
                        monitorThread.Start();

                        evts = new WaitHandle[]
                               {
                                       exitEvent,
                                       progressEvent
                               };
                    }

                    // Starts the group update. In background mode the cmdlet only writes the
                    // current status after this call.
                    ConfigurationReplicationServiceManagement.UpdateCluster();

                    if (!AsBackgroundJob)
                    {
                        // Index 0 (exitEvent) ends the loop; index 1 redraws the latest record.
                        while (WaitHandle.WaitAny(evts) != 0)
                        {
                            // Without braces the lock covers only the WriteProgress call that
                            // follows, so the monitor cannot swap the record during the write.
                            lock (progressSync)

                            WriteProgress(publishProgress);
                        }
                    }

                    if (!AsBackgroundJob)
                    {
                        // Marks the record 100% and Completed, so the host removes the progress
                        // bar.
                        publishProgress.PercentComplete = 100;
                        publishProgress.RecordType = ProgressRecordType.Completed;
                        WriteProgress(publishProgress);
                    }
                    // The output is a fresh status read, not the last one the monitor polled.
                    WriteObject(ConfigurationReplicationServiceManagement.GetUpdateStatus());
                }
                else
                {
                    throw new Exception("Obrotro Configuration Replication Service not running");
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and written as non-terminating error records instead of
                // being thrown to the caller.
                LogException(ex, 3, 2852, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.InvalidOperation, null));
            }
            finally
            {
                // Runs on every exit path where a monitor thread was created, even after that
                // thread has already finished.
                if (monitorThread != null)
                {
                    monitorThread.Abort();
                }
            }
        }

        /// <summary>
        /// PowerShell calls this on Ctrl+C from another thread. It aborts the monitor and sets both
        /// events, so a WaitAny blocked in ProcessRecord returns and the loop ends through
        /// exitEvent.
        /// </summary>
        protected override void StopProcessing()
        {
            if (monitorThread != null)
            {
                monitorThread.Abort();
            }
            progressEvent.Set();
            exitEvent.Set();
            base.StopProcessing();
        }

        /// <summary>
        /// Polls until the status is finished or Idle, posting ClusterUpdateProgress as the
        /// percentage. Completion is tested at the top of the loop and Idle only after each sleep.
        /// So a first reading of Idle still posts one record and waits five seconds, while a first
        /// reading of Complete exits at once.
        /// </summary>
        private void CheckProgress()
        {
            try
            {
                var status = ConfigurationReplicationServiceManagement.GetUpdateStatus();

                while (!IsCompleteState(status.CurrentUpdateStatus))
                {
                    var progressRecord = new ProgressRecord(1, Properties.Resources.PublishClusterConfigurationMessage, Properties.Resources.PublishClusterConfigurationPublishingMessage)
                                         {
                                                 PercentComplete = status.ClusterUpdateProgress
                                         };

                    lock (progressSync)
                    {
                        publishProgress = progressRecord;
                        progressEvent.Set();
                    }

                    Thread.Sleep(TimeSpan.FromSeconds(5));

                    status = ConfigurationReplicationServiceManagement.GetUpdateStatus();

                    if (status.CurrentUpdateStatus == UpdateStatus.Idle)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // The user may have cancelled the cmdlet by pressing CTRL+C so we shouldn't surface
            }
            finally
            {
                // Set however the thread ends, including an exception or an abort, so the wait in
                // ProcessRecord always has a signal to finish on.
                exitEvent.Set();
            }
        }
    }
}
