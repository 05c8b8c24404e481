namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer.Cmdlets
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Abstractions;
    using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>
    /// Returns detailed version of the Obrotro.DeliveryServices.ConfigurationReplication service.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ConfigurationReplication.ConfigurationReplicationVersionNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.None)]
    public class GetDSServerVersion : DSCmdletBase
    {
        /// <summary>
        /// TimeSpan used to determine how long to wait when attempting to connect to Configuration Replication Service
        /// </summary>
        private readonly TimeSpan openTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// TimeSpan used to determine how long to wait when attempting to close a connection to Configuration Replication Service
        /// </summary>
        private readonly TimeSpan closeTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// TimeSpan used to determine how long to wait when attempting to send input to Configuration Replication Service or
        /// receive input back.
        /// </summary>
        private readonly TimeSpan sendTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Gets or sets the hostname of the server to query.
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
                // Hostname defaults to the local machine, so the confirmation target and the
                // endpoint both show "localhost".
                if (this.Hostname == null)
                {
                    this.Hostname = "localhost";
                }

                // ConfirmImpact is None, so this prompts only when -Confirm is given explicitly.
                if (!this.ShouldProcess(this.Hostname, "Get server version"))
                {
                    return;
                }

                // Any failure to reach the service, such as the service not running, an
                // unreachable host or a timeout, is absorbed here. It is never raised as an error.
                string version;
                try
                {
                    // This call will throw an exception if the Configuration Replication Service is not in fact running.
                    version = this.QueryStoreFrontVersion();
                }
                catch (Exception e)
                {
                    Trace.WriteLine(string.Format("[Get-DSServerVersion]:Unable to determine if version is 2.0:  {0}", e));
                    version = "0.0.0.0";
                }

                // Exactly one string is written per record, either the real version or the
                // sentinel.
                this.WriteObject(version);
            }
            catch (Exception e)
            {
                string errorId = string.Format("{0}-{1}", "Get", ConfigurationReplication.ConfigurationReplicationVersionNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }

        /// <summary>
        /// Queries Configuration Replication's service.
        /// </summary>
        /// <returns>Product version.</returns>
        private string QueryStoreFrontVersion()
        {
            // The "?? localhost" guard keeps this method usable even if it is called before
            // ProcessRecord applies its default.
            Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", this.Hostname ?? "localhost"));
            ConfigurationReplicationClientSettingsBase settings = new ConfigurationReplicationClientSettingsBase
            {
                Endpoint = new ClientEndpointBase
                {
                    AuthenticationMode = AuthenticationMode.certificate,
                    OpenTimeout = this.openTimeout, 
                    CloseTimeout = this.closeTimeout,
                    SendTimeout = this.sendTimeout,
                    Uri = endpoint
                }
            };

            ConfigurationReplicationProxyWrapper proxyWrapper = new ConfigurationReplicationProxyWrapper(settings);

            // finally closes the proxy on both success and failure. Each of the three timeouts is
            // 10 seconds, so a dead host fails within seconds rather than hanging.
            try
            {
                return proxyWrapper.GetVersion();
            }
            finally
            {
                proxyWrapper.Close();
            }
        }
    }
}
