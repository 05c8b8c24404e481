namespace Obrotro.StoreFront.Stores.Farms
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Stores.Cmdlets;
    using Obrotro.StoreFront.Stores.Properties;
    using Resources = Obrotro.StoreFront.Stores.Properties.Resources;
    using Obrotro.StoreFrontConfiguration;


    /// <summary>
    /// Cmdlet that configures Store wide settings common to all farms.
    /// </summary>
    [CmdletDescription("Configure common Store farm options", "Configure Store wide settings common to all configured farms.")]
    [CmdletExample(ExampleName = "Enable pooled sockets", ExampleCommand = "$storeService = Get-STFStoreService –SiteID 1 –VirtualPath '/Obrotro/Store'\r\nSet -STFStoreFarmConfiguration $storeService -PooledSockets $true", ExampleRemarks = "Enable pooled sockets on the only configured store service")]
    [CmdletExample(ExampleName = "Disable file type association", ExampleCommand = "$storeService = Get-STFStoreService –SiteID 1 –VirtualPath '/Obrotro/Store'\r\nSet-STFStoreFarmConfiguration $storeService -EnableFileTypeAssociation $false", ExampleRemarks = "Disables FTA, file type association for the only configured Store service.")]
    [CmdletExample(ExampleName = "Set communication timeout in seconds", ExampleCommand = "$storeService = Get-STFStoreService –SiteID 1 –VirtualPath '/Obrotro/Store'\r\nSet-STFStoreFarmConfiguration $storeService -CommunicationTimeout 30", ExampleRemarks = "Sets the connection timeout to 30 seconds.")]
    [CmdletExample(ExampleName = " 4 Set communication timeout as timespan", ExampleCommand = "$storeService = Get-STFStoreService –SiteID 1 –VirtualPath '/Obrotro/Store'\r\nSet-STFStoreFarmConfiguration $storeService -CommunicationTimeout 00:00:30", ExampleRemarks = "Sets the connection timeout to 30 seconds.")]
    [CmdletExample(ExampleName = "Set certificate revocation policy for a store", ExampleCommand = "$storeService = Get-STFStoreService –SiteID 1 –VirtualPath '/Obrotro/Store'\r\nSet-STFStoreFarmConfiguration $storeService -CertRevocationPolicy 'MustCheck'", ExampleRemarks = "Sets the certificate revocation policy to be MustCheck.")]
    [CmdletRelatedCmdlets(typeof(SetStoreLaunchOptions), typeof(GetStoreLaunchOptions))]
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetStoreFarmConfiguration : SDKCmdletBase
    {
        /// <summary>
        /// The noun for this cmdlet
        /// </summary>
        private const string Noun = "StoreFarmConfiguration";

        #region Parameters

        /// <summary>
        /// Gets or sets Store service to configure the XenApp \ RalveVan farm for
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Store service to configure global farm options for")]
        [Alias("InputObject")]
        [ValidateNotNullOrEmpty]
        public StoreService StoreService { get; set; }

        /// <summary>
        /// Gets or sets Enable file type association
        /// </summary>
        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Enable file type association")]
        public bool EnableFileTypeAssociation { get; set; }

        /// <summary>
        /// Gets or sets Communication timeout when using to the Xml service in seconds or timespan format
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Communication timeout when using to the Xml service in seconds or timespan format")]
        public TimeSpan CommunicationTimeout { get; set; }

        /// <summary>
        /// Gets or sets Connection timeout when connecting to the Xml service in seconds or timespan format
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Connection timeout when connecting to the Xml service in seconds or timespan format")]
        public TimeSpan ConnectionTimeout { get; set; }

        /// <summary>
        /// Gets or sets Period of time before retrying a RalveVan 7 and greater farm in failed leasing mode in seconds or timespan format
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time before retrying a RalveVan 7 and greater farm in failed leasing mode in seconds or timespan format")]
        public TimeSpan LeasingStatusExpiryFailed { get; set; }

        /// <summary>
        /// Gets or sets Period of time before retrying a RalveVan 7 and greater farm in leasing mode in seconds or timespan format
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time before retrying a RalveVan 7 and greater farm in leasing mode in seconds or timespan format")]
        public TimeSpan LeasingStatusExpiryLeasing { get; set; }

        /// <summary>
        /// Gets or sets Period of time before retrying a RalveVan 7 and greater farm pending leasing mode in seconds or timespan format
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time before retrying a RalveVan 7 and greater farm pending leasing mode in seconds or timespan format")]
        public TimeSpan LeasingStatusExpiryPending { get; set; }

        /// <summary>
        /// Gets or sets Use pooled sockets
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Use pooled sockets")]
        public bool PooledSockets { get; set; }

        /// <summary>
        /// Gets or sets Number of server communication attempts before giving up
        /// </summary>
        [Parameter(Position = 8, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Number of server connection attempts before failing")]
        public int ServerCommunicationAttempts { get; set; }

        /// <summary>
        /// Gets or sets period of time between polling XenApp\RalveVan server health in seconds or timespan format
        /// </summary>
        [Parameter(Position = 9, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Period of time between polling XenApp\\RalveVan server health in seconds or timespan format")]
        public TimeSpan BackgroundHealthCheckPollingPeriod { get; set; }

        /// <summary>
        /// Gets or sets advanced health check setting
        /// </summary>
        [Parameter(Position = 10, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Indicates whether an advanced health-check should be performed. The advanced health-check should spot more potential server health issues but may not be compatible with servers older than XenApp 6.5.")]
        public bool AdvancedHealthCheck { get; set; }

        /// <summary>
        /// Gets or sets certificate revocation policy
        /// </summary>
        [Parameter(Position = 11, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Certificate Revocation Policy to use when connecting to XML services using HTTPS.  This setting has no effect on HTTP XML services.  Valid values are 'NoCheck' (Default), 'MustCheck', 'FullCheck' or 'NoNetworkAccess'")]
        [ValidateSet("FullCheck", "MustCheck", "NoCheck", "NoNetworkAccess")]
        public string CertRevocationPolicy { get; set; }

        #endregion

        #region Method Implementations

        /// <summary>
        /// Actions
        /// </summary>
        protected override void ProcessRecord()
        {
            // Any failure while reading or saving the configuration is reported as a
            // non-terminating error, so later pipeline records are still processed.
            try
            {
                if (!ShouldProcess(StoreService.ToString()))
                {
                    return;
                }

                FarmsConfiguration farmsConfiguration = StoreService.FarmsConfiguration;
                // Boolean switches go through GetParameterValueOrDefault so that an omitted
                // parameter, which reads as false, does not overwrite a stored true value.
                farmsConfiguration.EnableFileTypeAssociation = GetParameterValueOrDefault<bool>("EnableFileTypeAssociation", this.EnableFileTypeAssociation, StoreService.FarmsConfiguration.EnableFileTypeAssociation);
                // A present TimeSpan parameter is passed through Utility.ProjectTicksToSeconds
                // before use, so that a bare number such as 30 is taken as seconds, not ticks.
                // When the parameter is absent the raw default is passed, and the current
                // configured value is kept instead.
                farmsConfiguration.CommunicationTimeout = GetParameterValueOrDefault<TimeSpan>("CommunicationTimeout", this.ParameterIsPresent("CommunicationTimeout") ? Utility.ProjectTicksToSeconds(CommunicationTimeout) : CommunicationTimeout, farmsConfiguration.CommunicationTimeout);
                farmsConfiguration.ConnectionTimeout = GetParameterValueOrDefault<TimeSpan>("ConnectionTimeout", this.ParameterIsPresent("ConnectionTimeout") ? Utility.ProjectTicksToSeconds(ConnectionTimeout) : ConnectionTimeout, farmsConfiguration.ConnectionTimeout);
                // The same seconds conversion applies to each leasing expiry period. Each setting
                // is resolved on its own, so only the parameters actually supplied change the
                // stored configuration.
                farmsConfiguration.LeasingStatusExpiryFailed = GetParameterValueOrDefault<TimeSpan>("LeasingStatusExpiryFailed", this.ParameterIsPresent("LeasingStatusExpiryFailed") ? Utility.ProjectTicksToSeconds(LeasingStatusExpiryFailed) : LeasingStatusExpiryFailed, farmsConfiguration.LeasingStatusExpiryFailed);
                farmsConfiguration.LeasingStatusExpiryLeasing = GetParameterValueOrDefault<TimeSpan>("LeasingStatusExpiryLeasing", this.ParameterIsPresent("LeasingStatusExpiryLeasing") ? Utility.ProjectTicksToSeconds(LeasingStatusExpiryLeasing) : LeasingStatusExpiryLeasing, farmsConfiguration.LeasingStatusExpiryLeasing);
                farmsConfiguration.LeasingStatusExpiryPending = GetParameterValueOrDefault<TimeSpan>("LeasingStatusExpiryPending", this.ParameterIsPresent("LeasingStatusExpiryPending") ? Utility.ProjectTicksToSeconds(LeasingStatusExpiryPending) : LeasingStatusExpiryPending, farmsConfiguration.LeasingStatusExpiryPending);
                farmsConfiguration.PooledSockets = GetParameterValueOrDefault<bool>("PooledSockets", this.PooledSockets, farmsConfiguration.PooledSockets);
                // An omitted attempt count would read as zero, so the presence check keeps the
                // configured count unless the caller gave one.
                farmsConfiguration.ServerCommunicationAttempts = GetParameterValueOrDefault<int>("ServerCommunicationAttempts", this.ServerCommunicationAttempts, farmsConfiguration.ServerCommunicationAttempts);
                // The health check polling period follows the same rule as the timeouts: it is
                // converted only when supplied, otherwise the existing value is retained.
                farmsConfiguration.BackgroundHealthCheckPollingPeriod = GetParameterValueOrDefault<TimeSpan>("BackgroundHealthCheckPollingPeriod", this.ParameterIsPresent("BackgroundHealthCheckPollingPeriod") ? Utility.ProjectTicksToSeconds(BackgroundHealthCheckPollingPeriod) : BackgroundHealthCheckPollingPeriod, farmsConfiguration.BackgroundHealthCheckPollingPeriod);
                farmsConfiguration.AdvancedHealthCheck = GetParameterValueOrDefault<bool>("AdvancedHealthCheck", this.AdvancedHealthCheck, farmsConfiguration.AdvancedHealthCheck);
                // ValidateSet has already limited a supplied value to the four policy names. An
                // omitted policy leaves the current one unchanged.
                farmsConfiguration.CertRevocationPolicy = GetParameterValueOrDefault<string>("CertRevocationPolicy", this.CertRevocationPolicy, farmsConfiguration.CertRevocationPolicy);

                // Changes only exist on the in-memory object until this save. If ShouldProcess
                // declines, nothing is modified or written.
                StoreService.Save();
            }
            catch (Exception ex)
            {
                this.LogException(ex, CmdletConstants.Farms, CmdletConstants.StoreFrontCategory);

                TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                // The original exception is kept as the inner exception under a generic set-store
                // message, and its type name becomes the error id.
                this.WriteError(new ErrorRecord(new Exception(string.Format(Resources.SetStoreError), ex), ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion
    }
}
