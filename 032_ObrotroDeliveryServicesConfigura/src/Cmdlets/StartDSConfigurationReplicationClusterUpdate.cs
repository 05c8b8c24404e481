/*
 * Starts a configuration update on all servers of the cluster through a single
 * StartUpdateAllServers call to the local Configuration Replication service. ProcessRecord builds
 * a net.tcp endpoint to localhost with certificate authentication, WS-Security and the shared
 * Constants timeouts. It confirms first and then makes the call and closes the proxy. Because
 * ConfirmImpact is High, the default confirm preference prompts before running. Nothing is written
 * on success; failures become a non-terminating error record.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;

    using System.Management.Automation;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Starts an update of the configuration on all servers of the cluster.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, ConfigurationReplication.ConfigurationReplicationClusterUpdateNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StartDSConfigurationReplicationClusterUpdate : DSCmdletBase
    {
        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // There is no host parameter; the one request always goes to the service on the
                // local machine.
                Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

                // The confirmation comes before the proxy is created, so declining or -WhatIf
                // sends no request.
                if (!this.ShouldProcess("Start update of cluster configuration"))
                {
                    return;
                }

                ConfigurationReplicationClientSettingsBase settings = new ConfigurationReplicationClientSettingsBase
                {
                    Endpoint = new ClientEndpointBase
                    {
                        AuthenticationMode = AuthenticationMode.certificate,
                        WsSecurityEnabled = true, 
                        OpenTimeout = Constants.OpenTimeout, 
                        CloseTimeout = Constants.CloseTimeout, 
                        SendTimeout = Constants.SendTimeout,
                        Uri = endpoint
                    }
                };

                ConfigurationReplicationProxyWrapper proxyWrapper = new ConfigurationReplicationProxyWrapper(settings);
                // This call only starts the update; the cmdlet writes no result and does not wait
                // for any outcome beyond the call returning.
                proxyWrapper.StartUpdateAllServers();
                proxyWrapper.Close();
            }
            catch (Exception e)
            {
                // For example, the ID becomes "Start-DSConfigurationReplicationClusterUpdate, "
                // followed by the exception's full type name.
                string errorId = string.Format("{0}-{1}", "Start", ConfigurationReplication.ConfigurationReplicationClusterUpdateNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
