/*
 * Asks the local Configuration Replication service to clear its cached cluster member details.
 * ProcessRecord builds a net.tcp client endpoint to localhost with certificate authentication,
 * WS-Security and the shared Constants timeouts. It makes one ClearClusterMemberDetailsCache call
 * through the proxy wrapper and closes it. The cmdlet takes no parameters and writes nothing on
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
    /// Clears the member cache for a server within replication
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, ConfigurationReplication.ConfigurationReplicationClusterMemberCacheNoun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Low)]
    public class ClearDSConfigurationReplicationClusterMemberCache : DSCmdletBase
    {
        /// <summary>
        /// The ProcessRecord method
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
            // The host is fixed and there is no host parameter, so this cmdlet acts only on the
            // service of the machine it runs on.
            Uri endpoint = new Uri(string.Format(@"net.tcp://{0}/Obrotro/ConfigurationReplication", "localhost"));

            // The confirmation comes after the URI is built but before any proxy is created, so
            // -WhatIf opens no connection.
            if (!this.ShouldProcess("Clear local cluster member cache"))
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
                // The proxy wrapper is created from the settings immediately before this single
                // call and is not reused afterwards.
                proxyWrapper.ClearClusterMemberDetailsCache();
                proxyWrapper.Close();
            }
            catch (Exception e)
            {
                // The ID is the verb and noun joined by a hyphen, followed by the exception's full
                // type name, e.g. "Clear-DSConfigurationReplicationClusterMemberCache,
                // System.TimeoutException".
                string errorId = string.Format("{0}-{1}", "Clear", ConfigurationReplication.ConfigurationReplicationClusterMemberCacheNoun);
                var error = new ErrorRecord(e, string.Format("{0}, {1}", errorId, e.GetType().FullName), ErrorCategory.NotSpecified, null);
                this.WriteError(error);
            }
        }
    }
}
