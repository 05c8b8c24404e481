/*
 * Implements Get-DSClusterServiceState. It asks the local cluster service, over the same
 * named-pipe endpoint the other cluster cmdlets use, for its current join status. It traces the
 * status and writes the response to the pipeline. Any exception becomes an error record.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance;

namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    [Cmdlet(VerbsCommon.Get, @"DSClusterServiceState", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSClusterServiceState : DSCmdletBase
    {
        protected override void ProcessRecord()
        {
            try
            {
                if (!ShouldProcess("Local", "Get Cluster Service state"))
                {
                    return;
                }

                // we establish the local client endpoint
                ClientEndpointBase localClientEndpoint = new ClientEndpointBase
                {
                    AuthenticationMode = AuthenticationMode.none,
                    WsSecurityEnabled = true,
                    OpenTimeout = Constants.OpenTimeout,
                    CloseTimeout = Constants.CloseTimeout,
                    SendTimeout = Constants.SendTimeout,
                    Uri = new Uri("net.pipe://localhost/Obrotro/ClusterService")
                };

                //create the local client proxy wrapper around the local endpoint
                ClusterJoinLocalClientProxyWrapper clusterClusterJoinServiceProxy = new ClusterJoinLocalClientProxyWrapper(localClientEndpoint);
                // The response is assumed to be non-null here. If it is null, the next line
                // throws, and the catch reports it.
                ClusterJoinResponse response = clusterClusterJoinServiceProxy.GetJoinStatus();
                // When RemoteServer is null, the trace shows "(none)". Status and StatusMessage
                // are formatted as they are.
                System.Diagnostics.Trace.WriteLine(string.Format("Status: {0} Message: {1} RemoteServer: {2}",
                    response.Status, response.StatusMessage, response.RemoteServer ?? "(none)"));
                WriteObject(response);
            }
            catch (Exception ex)
            {
                // Uses the state noun, so the error id starts with "Get-DSClusterServiceState".
                var activity = string.Format("{0}-{1}", VerbsCommon.Get, ClusterService.ClusterServiceStateNoun);
                var errorId = string.Format("{0}, {1}", activity, ex.GetType().FullName);
                var error = new ErrorRecord(ex, errorId, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }
    }
}
