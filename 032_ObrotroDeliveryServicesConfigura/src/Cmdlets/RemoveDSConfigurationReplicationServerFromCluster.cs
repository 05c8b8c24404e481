namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Remove the server from its cluster, if it is in one.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ConfigurationReplication.ConfigurationReplicationRemoveServerNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class RemoveDSConfigurationReplicationServerFromCluster : DSCmdletBase
    {
        /// <summary>
        /// Gets or sets the hostname of the server to remove.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, HelpMessageBaseName = "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources", HelpMessageResourceId = "HostnameParameter")]
        [ValidateNotNullOrEmpty()]
        public string Hostname { get; set; }

        /// <summary>
        /// The method implementing the cmdlet.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Hostname is not mandatory, but omitting it is reported as an error through the
                // catch. It does not default to localhost.
                if (this.Hostname == null)
                {
                    throw new ArgumentNullException("Hostname");
                }

                // ConfirmImpact is High, so PowerShell prompts by default. The message warns that
                // replication with the other members stops.
                if (!this.ShouldProcess(this.Hostname, string.Format(Resources.RemoveServerFromClusterConfirm, this.Hostname)))
                {
                    return;
                }

                // The request is sent to the named server's replication endpoint, which then
                // forwards the removal to its cluster manager.
                Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", this.Hostname));

                ConfigurationReplicationClientSettingsBase settings = new ConfigurationReplicationClientSettingsBase
                {
                    Endpoint = new ClientEndpointBase
                    {
                        AuthenticationMode = AuthenticationMode.certificate,
                        OpenTimeout = Constants.OpenTimeout,
                        CloseTimeout = Constants.CloseTimeout,
                        SendTimeout = Constants.SendTimeout,
                        Uri = endpoint
                    }
                };

                // This trace goes to the .NET Trace listeners, not to the PowerShell streams.
                Trace.WriteLine(string.Format("[Remove-DSConfigurationReplicationServerFromCluster]:Calling remote proxy"));

                // This operation must be executed on the agent being removed as Configuration Replication's certificate is stored only on this agent. This agent will then pass the
                // remove operation to its Cluster Manager via the local proxy.
                ConfigurationReplicationProxyWrapper proxyWrapper = new ConfigurationReplicationProxyWrapper(settings);
                // No output is written on success. Failures surface only as an error record with
                // id "Remove-DSConfigurationReplicationServerFromCluster, <exception type>".
                proxyWrapper.RemoveFromCluster();
            }
            catch (Exception e)
            {
                string errorId = string.Format("{0}-{1}", "Remove", ConfigurationReplication.ConfigurationReplicationRemoveServerNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
