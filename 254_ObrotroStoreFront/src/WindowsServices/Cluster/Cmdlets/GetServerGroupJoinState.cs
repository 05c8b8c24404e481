/*
 * Reports the server group join status by asking the cluster service management object for its
 * current join status, but only while that service is running. If the service is stopped, or any
 * step fails, the cmdlet writes a non-terminating error instead of an object.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WindowsServices.Cluster.Cmdlets
{
    /// <summary>
    /// Get the Server Group join state
    /// Powershell command is Get-STFServerGroupJoinState.
    /// </summary>
    [CmdletDescription("Get the current server join state", "Gets the current state of the server group join. Can be used on either the existing group member or the joining server to determine the current status.")]
    [CmdletExample(ExampleName = "Get the Join State", ExampleCommand = "Get-STFServerGroupJoinState", ExampleRemarks = "Get the server join state while waiting for the joining server.", ExampleOutput= "RemoteServer                                                                 Status StatusMessage                           \r\n------------                                                                 ------ -------------                           \r\n                                                                               Idle Idle")]
    [Cmdlet(VerbsCommon.Get, "STFServerGroupJoinState", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.High)]
    public class GetServerGroupJoinState : ServerGroupJoinCmdletBase
    {
        /// <summary>
        /// Calls when record processed.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The running check comes first, so a stopped service is reported with its own
                // message before any status query is made.
                if (ClusterServiceManagement.ServiceRunning)
                {
                    // The whole join status object is written, not just its Status value, so
                    // callers receive every field it carries.
                    WriteObject(ClusterServiceManagement.GetClusterJoinStatus());
                }
                else
                {
                    throw new Exception("Cluster service not running");
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and then wrapped in an ErrorRecord, so the cmdlet reports
                // the failure without terminating the pipeline.
                this.LogException(exception, 3, 2852, false);
                this.WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
