/*
 * Implements Get-DSClusterServiceLocalPasscode. It connects to the locally running cluster service
 * over a named pipe and writes the service's passcode response to the pipeline. Any exception,
 * including a failed connection, becomes an error record.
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
    [Cmdlet(VerbsCommon.Get, @"DSClusterServiceLocalPasscode", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSClusterServiceLocalPasscode : DSCmdletBase
    {
        protected override void ProcessRecord()
        {
            try
            {
                // This check is inside the try, so exceptions raised by the confirmation prompt
                // are also turned into error records.
                if (!ShouldProcess("Local", "Get Cluster Service passcode"))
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
                // The endpoint is fixed to localhost, so only the cluster service on this machine
                // is queried.
                ClusterPasscodeResponse response = clusterClusterJoinServiceProxy.GetPasscode();
                WriteObject(response);
            }
            catch (Exception ex)
            {
                // This gives an error id such as "Get-DSClusterServiceLocalPasscode,
                // System.TimeoutException".
                var activity = string.Format("{0}-{1}", VerbsCommon.Get, ClusterService.ClusterServicePasscodeNoun);
                var errorId = string.Format("{0}, {1}", activity, ex.GetType().FullName);
                var error = new ErrorRecord(ex, errorId, ErrorCategory.NotSpecified, null);
                WriteError(error);
            }
        }
    }
}
