namespace Obrotro.StoreFront.Stores.NGCS
{
    using System;
    using System.Diagnostics;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;

    /// <summary>
    /// This cmdlet sets the gateway service settings held in a <see cref="CloudGatewayService"/> object.
    /// </summary>
    [CmdletDescription("Set the gateway service settings for a Store", "Set the gateway service settings for a Store.")]
    [CmdletExample(
       ExampleName = "Set gateway service settings for a Store",
       ExampleCommand = @"$storeService = Get-STFStoreService
Set-STFStoreGatewayService -StoreService $storeService -Enabled $True -CustomerId $customerId -GetGatewayServiceUrl https://controlpane/Control/PopDnsAddress -PrivateKey $privateKey -ServiceName StoreFront -SecureTicketAuthorityUrl https://cwcstaservice")]
    [CmdletRelatedCmdlets(typeof(GetStoreGatewayServiceSettings))]
    [Cmdlet(VerbsCommon.Set, "STFStoreGatewayService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(StoreGateway))]
    public class SetStoreGatewayServiceSettings : SDKCmdletBase
    {
        /// <summary>
        /// The noun for the cmdlet.
        /// </summary>
        private const string Noun = "StoreGatewayService";

        /// <summary>
        /// Gets or sets the Store service.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Store service from which to get the gateway service settings")]
        [ValidateNotNull]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the gateway service.
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable use of the gateway service")]
        public bool Enabled
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the CWC customer id.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The CWC customer id")]
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the URL of the service used to retrieve gateway address.
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The URL of the service used to retrieve gateway address (FQDN)")]
        public string GetGatewayServiceUrl { get; set; }

        /// <summary>
        /// Gets or sets the private key for communication with the Obrotro gateway service.
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The private key for CWC trust")]
        public string PrivateKey { get; set; }

        /// <summary>
        /// Gets or sets the CWC service name.
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The service name for CWC trust")]
        public string ServiceName { get; set; }

        /// <summary>
        /// Gets or sets the instance id.
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The instance id for CWC trust")]
        public string InstanceId { get; set; }

        /// <summary>
        /// Gets or sets the URL of the STA to use.
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The URL of the CWC STA service")]
        public string SecureTicketAuthorityUrl { get; set; }

        /// <summary>
        /// Gets or sets the STA ticket lifetime.
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The lifetime requested for CWC STA service tickets")]
        public TimeSpan SecureTicketLifetime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to make SSL connections more resilient to network spikes.
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "A value indicating whether session reliability should be enabled")]
        public bool SessionReliability { get; set; }

        /// <summary>
        /// Gets or sets a value indicating that the specified zones should not use the gateway service.
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "A value indicating that the gateway service should not be used for the specified zones")]
        public string[] IgnoreZones
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating that the gateway service should be used for the specified zones.
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "A value indicating that the gateway service should be used for the specified zones")]
        public string[] HandleZones
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use ConfigService instead of GWaaS with version 7.5 servers.
        /// </summary>
        [Parameter(Position = 12, Mandatory = false, ValueFromPipeline = false, HelpMessage = "A value indicating the protocol the gateway service should use. Valid values are GWaaS or ConfigService.")]
        public string GatewayDiscoveryProtocol
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether output is written to the pipeline.
        /// </summary>
        [Parameter(Position = 13, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The result is written to the pipeline")]
        public SwitchParameter PassThru
        {
            get;
            set;
        }

        /// <summary>
        /// Implements ProcessRecord method of the Cmdlet base.
        /// </summary>
        protected override void ProcessRecord()
        {
            using(this.CreateCmdletTracer(this.CmdletName))
            {
                try
                {
                    // SupportsShouldProcess is false, so this check goes through the base cmdlet's
                    // behaviour with no -WhatIf or -Confirm switches to affect it.
                    if (!this.ShouldProcess(this.StoreService.ToString()))
                    {
                        return;
                    }

                    // The settings object is changed in place, so an invalid configuration stays
                    // changed in memory on this StoreService even though it is never saved.
                    CloudGatewayService gatewayService = this.StoreService.GatewayService;
                    // Every setting is taken from its parameter only when that parameter is bound,
                    // and otherwise keeps the stored value. This lets an unbound bool or TimeSpan,
                    // which defaults to false or zero, leave the existing setting alone. For
                    // example, -Enabled $false switches the service off, but leaving out -Enabled
                    // keeps it as it was.
                    gatewayService.Enabled = this.GetParameterValueOrDefault("Enabled", this.Enabled, gatewayService.Enabled);
                    gatewayService.CustomerId = this.GetParameterValueOrDefault("CustomerId", this.CustomerId, gatewayService.CustomerId);
                    gatewayService.InstanceId = this.GetParameterValueOrDefault("InstanceId", this.InstanceId, gatewayService.InstanceId);
                    gatewayService.GetGatewayServiceUrl = this.GetParameterValueOrDefault("GetGatewayServiceUrl", this.GetGatewayServiceUrl, gatewayService.GetGatewayServiceUrl);
                    gatewayService.ServiceName = this.GetParameterValueOrDefault("ServiceName", this.ServiceName, gatewayService.ServiceName);
                    gatewayService.PrivateKey = this.GetParameterValueOrDefault("PrivateKey", this.PrivateKey, gatewayService.PrivateKey);
                    gatewayService.SecureTicketAuthorityUrl = this.GetParameterValueOrDefault("SecureTicketAuthorityUrl", this.SecureTicketAuthorityUrl, gatewayService.SecureTicketAuthorityUrl);
                    gatewayService.SecureTicketLifetime = this.GetParameterValueOrDefault("SecureTicketLifetime", this.SecureTicketLifetime, gatewayService.SecureTicketLifetime);
                    gatewayService.SessionReliability = this.GetParameterValueOrDefault("SessionReliability", this.SessionReliability, gatewayService.SessionReliability);
                    // A bound zone array replaces the stored list as a whole; it is not merged
                    // with it.
                    gatewayService.IgnoreZones = this.GetParameterValueOrDefault("IgnoreZones", this.IgnoreZones, gatewayService.IgnoreZones);
                    gatewayService.HandleZones = this.GetParameterValueOrDefault("HandleZones", this.HandleZones, gatewayService.HandleZones);
                    gatewayService.GatewayDiscoveryProtocol = this.GetParameterValueOrDefault("GatewayDiscoveryProtocol", this.GatewayDiscoveryProtocol, gatewayService.GatewayDiscoveryProtocol);

                    // check the configuration on all object before saving it out
                    try
                    {
                        // Validation must happen before Save, so that a combination the cloud
                        // deployment rejects never reaches the stored configuration.
                        gatewayService.Validate(this.CloudDeployment);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(string.Format("Invalid Gateway Service configuration: {0}", ex.Message));
                        // The exception is rethrown so the outer handler reports it and skips Save
                        // and PassThru.
                        throw;
                    }

                    // Save runs unconditionally once validation passes, even when no parameter
                    // other than StoreService was given.
                    this.StoreService.Save();
                    if (this.PassThru)
                    {
                        // The whole store service is written to the pipeline, not just the gateway
                        // settings.
                        this.WriteObject(this.StoreService);
                    }
                }
                catch (Exception e)
                {
                    this.LogException(e, CmdletConstants.CloudGatewayService, CmdletConstants.StoreFrontCategory);
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, e));
                    // The original exception is wrapped in a store-specific message that names the
                    // StoreService, and it is kept as the inner exception.
                    this.WriteError(new ErrorRecord(new Exception(string.Format(Resources.SetStoreError, this.StoreService), e), e.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
