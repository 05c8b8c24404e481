/*
 * Reads the replication synchronisation state from a Configuration Replication service on a chosen
 * host, or on localhost when -Hostname is omitted. ProcessRecord builds a net.tcp URI and confirms
 * against its host part. It then connects through ConfigurationReplicationProxyWrapper with
 * certificate authentication, WS-Security and the shared Constants timeouts, and writes the
 * returned ServiceStatus.SynchronisationState to the pipeline. Any failure, including a host name
 * that does not form a valid URI, is reported as a non-terminating error.
 */
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;
    using System.Management.Automation;
    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Get the state of the Configuration Replication.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ConfigurationReplication.ConfigurationReplicationStateNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSConfigurationReplicationState : DSCmdletBase
    {
        /// <summary>
        /// Gets or sets the hostname of the server to query.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "HostnameParameter")]
        [ValidateNotNullOrEmpty()]
        public string Hostname { get; set; }

        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", this.Hostname ?? "localhost"));

                // endpoint.Host is the host as parsed from the URI, so the prompt names the server
                // that would actually be contacted.
                if (!this.ShouldProcess(endpoint.Host, "Get replication state"))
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
                
                // The state is fetched while the proxy is open and is written to the pipeline only
                // after Close has returned.
                ServiceStatus.SynchronisationState state = proxyWrapper.GetServiceState();
                proxyWrapper.Close();

                this.WriteObject(state);
            }
            catch (Exception e)
            {
                // For example, the ID becomes "Get-DSConfigurationReplicationState, " followed by
                // the exception's full type name.
                string errorId = string.Format("{0}-{1}", "Get", ConfigurationReplication.ConfigurationReplicationStateNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
