/*
 * PowerShell cmdlet that blocks until a configuration publish on the local replication service
 * finishes, optionally for at most WaitTimeout minutes, then writes the final status. It uses the
 * same two-thread pattern as the publish cmdlet: a monitor thread polls every five seconds and
 * hands a new ProgressRecord to the pipeline thread through progressSync and progressEvent, and
 * exitEvent ends the wait. Unlike publishing, the monitor keeps waiting through Idle until it has
 * seen an update running, so this cmdlet can be started before the publish begins.
 */
using System;
using System.DirectoryServices;
using System.Management.Automation;
using System.Threading;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WindowsServices.ConfigurationReplication;

namespace Obrotro.StoreFront.WindowsServices.ConfigurationReplication.Cmdlets
{
    [CmdletDescription("Wait for the Server Group configuration to be published",
        "Waits for the Server Group configuration to be published showing a status bar to indicate activity is ongoing.")]
    [CmdletExample(ExampleName = @"Wait for Publish to complete",
 ExampleCommand = "Wait-STFPublishServerGroupConfiguration  -Confirm:$false",
 ExampleRemarks = @"Wait for the server group publish to complete. The command can be terminated before completion using the key combination CTRL+C.")
    ]
    [CmdletRelatedCmdlets(typeof(PublishServerGroupConfiguration))]
    [Cmdlet(VerbsLifecycle.Wait, "STFPublishServerGroupConfiguration", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    [OutputType(typeof(SynchronisationState))]
    public class WaitPublishServerGroupConfiguration : ServerGroupConfigurationCmdletBase
    {
        /// <summary>
        /// Manual reset, so it stays set once any path signals the end of the wait.
        /// </summary>
        private readonly ManualResetEvent exitEvent = new ManualResetEvent(false);
        private readonly AutoResetEvent progressEvent = new AutoResetEvent(false);
        private readonly object progressSync = new object();
        private System.Threading.WaitHandle[] evts;
        private System.Threading.Thread monitorThread;
        /// <summary>
        /// Static, so every instance of this cmdlet in the process shares it.
        /// </summary>
        private static ProgressRecord waitProgressRecord;
        /// <summary>
        /// Absolute deadline set in ProcessRecord; it is only consulted when WaitTimeout is
        /// non-zero.
        /// </summary>
        private DateTime abortTime;

        public WaitPublishServerGroupConfiguration()
        {
            // Zero means there is no deadline.
            WaitTimeout = 0;
        }

        /// <summary>
        /// Gets sets the amount of time to wait for the configuration publish.
        /// Default is to wait indefinitely.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false,
            HelpMessage = "The length of time in minutes to wait for the configuration publish to complete. The default is to wait indefinitely.")]
        [ValidateRange(0, int.MaxValue)]
        public int WaitTimeout { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                if (ConfigurationReplicationServiceManagement.LocalServiceRunning)
                {
                    // Unlike the publish cmdlet, confirmation here shows just the cmdlet name.
                    if (!ShouldProcess(CmdletName))
                    {
                        return;
                    }

                    // With WaitTimeout 15 the deadline is 15 minutes from now. With 0 it is now,
                    // but the zero checks elsewhere keep that deadline from ever applying.
                    abortTime = DateTime.Now.AddMinutes(WaitTimeout);

                    waitProgressRecord = new ProgressRecord(1, Properties.Resources.WaitPublishClusterConfigurationMessage, Properties.Resources.WaitPublishClusterConfigurationPublishingMessage)
                                  {
                                          RecordType = ProgressRecordType.Processing
                                  };

                    WriteProgress(waitProgressRecord);

                    monitorThread = new System.Threading.Thread(CheckProgress);
                    monitorThread.Start();

                    evts = new WaitHandle[] { exitEvent, progressEvent, };

                    // Index 0 ends the wait; each progressEvent signal redraws the current record.
                    while (WaitHandle.WaitAny(evts) != 0)
                    {
                        // Without braces the lock covers only the following WriteProgress call.
                        lock (progressSync)

                        WriteProgress(waitProgressRecord);
                    }

                    // Forces a Completed record at 100% so the host clears the bar, even after a
                    // timeout.
                    waitProgressRecord.PercentComplete = 100;
                    waitProgressRecord.RecordType = ProgressRecordType.Completed;
                    WriteProgress(waitProgressRecord);

                    WriteObject(ConfigurationReplicationServiceManagement.GetUpdateStatus());

                    // A timeout only adds a warning after the status has been written; it is not
                    // reported as an error.
                    if (WaitTimeout != 0 && abortTime < DateTime.Now)
                    {
                        WriteWarning("Wait timeout exceeded");
                    }
                }
                else
                {
                    // A stopped service produces just a warning here, whereas the publish cmdlet
                    // raises an error.
                    WriteWarning(Properties.Resources.ClusterServiceNotRunning);
                }
            }
            catch (Exception ex)
            {
                LogException(ex, 3, 2852, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.InvalidOperation, null));
            }
            finally
            {
                if (monitorThread != null)
                {
                    monitorThread.Abort();
                }
            }
        }

        /// <summary>
        /// Called by PowerShell on Ctrl+C, and also by the monitor thread itself when the deadline
        /// passes.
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
        /// watchedUpdate becomes true only once an unfinished, non-Idle status is seen; only then
        /// do records get posted and an Idle reading end the wait. For example, the readings Idle,
        /// Idle, Running at 40, Complete post one 40% record and then stop. A first reading that is
        /// already finished skips the loop entirely.
        /// </summary>
        private void CheckProgress()
        {
            try
            {
                var status = ConfigurationReplicationServiceManagement.GetUpdateStatus();

                var watchedUpdate = false;

                while (!IsCompleteState(status.CurrentUpdateStatus))
                {
                    if (status.CurrentUpdateStatus != UpdateStatus.Idle)
                    {
                        watchedUpdate = true;
                        var progressRecord = new ProgressRecord(1, Properties.Resources.WaitPublishClusterConfigurationMessage, Properties.Resources.WaitPublishClusterConfigurationPublishingMessage)
                                             {
                                                 PercentComplete = status.CurrentUpdateProgress,
                                             };

                        lock (progressSync)
                        {
                            waitProgressRecord = progressRecord;
                            progressEvent.Set();
                        }
                    }


                    Thread.Sleep(TimeSpan.FromSeconds(5));

                    status = ConfigurationReplicationServiceManagement.GetUpdateStatus();

                    // Ends once a watched update reaches a terminal state or falls back to Idle;
                    // before anything has been watched, Idle keeps the loop going.
                    if (watchedUpdate && (IsCompleteState(status.CurrentUpdateStatus) || status.CurrentUpdateStatus == UpdateStatus.Idle))
                    {
                        break;
                    }

                    // On timeout StopProcessing runs on this thread, and its Abort targets this
                    // thread. Control then passes to the catch and finally blocks, where exitEvent
                    // is still set.
                    if (WaitTimeout != 0 && abortTime < DateTime.Now)
                    {
                        StopProcessing();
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
                // Guarantees that ProcessRecord's wait ends however the monitor stops.
                exitEvent.Set();
            }
        }
    }
}
