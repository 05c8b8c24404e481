/*
 * Asks the local Configuration Replication service to start a configuration update for the server
 * named by the mandatory -Hostname. ProcessRecord always connects to localhost over net.tcp with
 * certificate authentication, WS-Security and the shared Constants timeouts. It confirms against
 * the host name, passes that name to StartUpdateServer and closes the proxy. Nothing is written on
 * success; failures become a non-terminating error record.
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
    /// Starts a local update of configuration by reading configuration files from the deploy folder.
    /// </summary>
    [Cmdlet(VerbsLifecycle.Start, "DSConfigurationReplicationLocalUpdate", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class StartDSConfigurationReplicationLocalUpdate : DSCmdletBase
    {
        /// <summary>
        /// Gets or sets the hostname of the server to query.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "HostnameParameter")]
        [ValidateNotNullOrEmpty()]
        public string Hostname { get; set; }

        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The connection target is always localhost; Hostname serves only as the prompt
                // target and as the argument to StartUpdateServer.
                Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

                // With ConfirmImpact High this prompts under the default confirm preference and
                // names the given host, e.g. "srv1".
                if (!this.ShouldProcess(this.Hostname, "Start update of local configuration"))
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
                // Hostname is non-null and non-empty here, because the parameter is mandatory and
                // has ValidateNotNullOrEmpty.
                proxyWrapper.StartUpdateServer(this.Hostname);
                proxyWrapper.Close();
            }
            catch (Exception e)
            {
                // This constant has the same value as the literal noun in the Cmdlet attribute,
                // giving e.g. "Start-DSConfigurationReplicationLocalUpdate, " plus the exception's
                // full type name.
                string errorId = string.Format("{0}-{1}", "Start", ConfigurationReplication.ConfigurationReplicationLocalUpdateNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
