/*
 * Implements Start-DSClusterJoin. It sends a join request to the local cluster service over a
 * named pipe. The request names the authorizer host, uses this machine as the joiner, and carries
 * the supplied passcode. The service's response is written to the pipeline. Any exception becomes
 * an error record.
 */
using System;
using System.Management.Automation;
using System.Net.Sockets;
using Obrotro.DeliveryServices.ClusterService.ClientProxy;
using Obrotro.DeliveryServices.ClusterService.Contract;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance;
using Obrotro.DeliveryServices.ClusterService.FeatureInstance.Properties;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ClusterService.Installer.Cmdlets
{
    /// <summary>
    /// Cmdlet to start the cluster joining process.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, @"DSClusterJoin", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class StartDSClusterJoin : DSCmdletBase
    {
        protected string authorizerHostName;
        protected string authorizerMachineName;
        protected string passcode;

        /// <summary>
        /// Holds the host name of the server that authorizes the join. The request uses it for both
        /// arguments of ServerInfo.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources", HelpMessageResourceId = "AuthorizerHostNameParameter")]
        [ValidateNotNullOrEmpty()]
        public string AuthorizerHostName
        {
            get { return authorizerHostName; }
            set
            {
                authorizerHostName = value;
            }
        }

        /// <summary>
        /// The passcode is copied into the join request unchanged.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = @"Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources", HelpMessageResourceId = "PasscodeParameter")]
        [ValidateNotNullOrEmpty()]
        public string Passcode
        {
            get { return passcode; }
            set { passcode = value; }
        }

        protected override void ProcessRecord()
        {
            // The confirmation check runs before the tracer is created, so a declined run produces
            // no trace output.
            if (!ShouldProcess("Start", "Join Server Group"))
            {
                return;
            }

            using (CreateCmdletTracer())
            {
                try
                {
                    // we establish the local client endpoint
                    ClientEndpointBase localClientEndpoint = new ClientEndpointBase
                    {
                        AuthenticationMode = AuthenticationMode.none,
                        WsSecurityEnabled = true,
                        OpenTimeout = Constants.OpenTimeout,
                        CloseTimeout = Constants.CloseTimeout,
                        SendTimeout = Constants.SendTimeout,
                        Uri = new Uri(string.Format("net.pipe://localhost/Obrotro/ClusterService"))
                    };

                    //create the local client proxy wrapper around the local endpoint
                    ClusterJoinLocalClientProxyWrapper clusterClusterJoinServiceProxy = new ClusterJoinLocalClientProxyWrapper(localClientEndpoint);

                    ClusterJoinRequest clusterJoinRequest = new ClusterJoinRequest
                    {
                        Authorizer = new ServerInfo(authorizerHostName, authorizerHostName),
                        Joiner = ServerInfo.LocalServer,
                        Passcode = passcode
                    };

                    // The local service is asked to start the join and returns a ClusterResponse.
                    // GetDSClusterServiceState can then be used to read the join status.
                    ClusterResponse response = clusterClusterJoinServiceProxy.StartJoinCluster(clusterJoinRequest);

                    WriteObject(response);
                }
                catch (Exception ex)
                {
                    // This gives an error id such as "Start-DSClusterJoin,
                    // System.ServiceModel.EndpointNotFoundException".
                    var activity = string.Format("{0}-{1}", VerbsLifecycle.Start, ClusterService.ClusterServiceJoinNoun);
                    var errorId = string.Format("{0}, {1}", activity, ex.GetType().FullName);
                    var error = new ErrorRecord(ex, errorId, ErrorCategory.NotSpecified, null);
                    WriteError(error);
                }
            }
        }
    }
}
