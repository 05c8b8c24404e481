/*
 * Stops the cluster join service when the cluster service is running, asking for confirmation
 * first when a join still looks active. If the service is stopped, the cmdlet does nothing and
 * writes neither output nor an error.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.Properties;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ServerGroup.Cmdlets;

namespace Obrotro.StoreFront.WindowsServices.Cluster.Cmdlets
{
    /// <summary>
    /// Stops the currently running server group join process
    /// Powershell command is Stop-STFServerGroupJoin.
    /// </summary>
    [CmdletDescription("Stop the server join process", "Terminates the server join process. The join process will be stopped if a join is not currently in progress.")]
    [CmdletExample(ExampleName = "Stop a Server Group Join", ExampleCommand = "Stop-STFServerGroupJoin", ExampleRemarks = "Stopping an in progress join may result in corrupted configuration on the joining server.")]
    [CmdletRelatedCmdlets(typeof(StartServerGroupJoin), typeof(RemoveServerGroupMember), typeof(WaitServerGroupJoin))]
    [Cmdlet(VerbsLifecycle.Stop, "STFServerGroupJoin", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StopServerGroupJoin : ServerGroupJoinCmdletBase
    {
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
                    // The Status value is read once here; it decides whether confirmation is
                    // needed and also appears in the confirmation message.
                    var clusterJoinStatus = ClusterServiceManagement.GetClusterJoinStatus().Status;

                    // Confirm if currently joining
                    if (!IsCompleteState(clusterJoinStatus) || clusterJoinStatus == ClusterJoinStatus.JoinAuthorizerConfiguring)
                    {
                        // Confirmation is needed for any state that is not complete, and for an
                        // authorizer that is still configuring even if that state counts as
                        // complete. Because the cmdlet declares ConfirmImpact High, PowerShell
                        // prompts by default; declining leaves the join running.
                        if (ShouldProcess(string.Format(Resources.StopActiveJoinMessage, clusterJoinStatus)))
                        {
                            ClusterServiceManagement.StopClusterJoinService();
                        }
                    }
                    else
                    {
                        // A finished join stops the service without any prompt, so ShouldProcess
                        // is not consulted on this path.
                        ClusterServiceManagement.StopClusterJoinService();
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including one from the status query or the stop call, is logged and
                // written as a non-terminating error.
                this.LogException(exception, 3, 2852, false);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
        #endregion
    }
}
