/*
 * PowerShell Set cmdlet that moves the URL on which the service monitor listens. ServiceUrl starts
 * at the installer's shared endpoint and is checked by ServiceMonitorUrlValidator when it is
 * bound. ProcessRecord confirms through ShouldProcess and loads the current MonitorService
 * feature. It then hands the feature and the URL to ServiceMonitorManagement.ConfigureServiceUrl,
 * which stops the service, moves the URL reservation, saves the settings and restarts the service.
 */
namespace Obrotro.StoreFront.WindowsServices.ServiceMonitor.Cmdlets
{
    using System;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Utilities;

    /// <summary>
    ///  Updates the Service Monitor configuration
    /// </summary>
    [CmdletDescription("Update the Service Monitor service", "Update the configuration of the Service Monitor service.")]
    [CmdletExample(ExampleName = "Change the Service Monitor endpoint", 
                   ExampleCommand = "Set-STFServiceMonitor -ServiceUrl https://localhost:443/StoreFrontMonitor", 
                   ExampleRemarks = "Configure the Service Monitor service to use https over port 443.")]
    [CmdletRelatedCmdlets(typeof(GetServiceMonitor))]
    [Cmdlet(VerbsCommon.Set, "STFServiceMonitor", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetServiceMonitor : SDKCmdletBase
    {
        private const string Noun = "ServiceMonitor";

        /// <summary>
        /// Initializes a new instance of the <see cref="SetServiceMonitor"/> class.
        /// </summary>
        public SetServiceMonitor()
        {
            // Defaults to ServiceMonitorInstaller.ServiceEndpoint, a mutable static that starts at
            // localhost port 8000 and that AddMonitorService replaces when given a serviceUrl.
            // Validation attributes run only on binding, so this default is not checked. Running
            // the cmdlet without -ServiceUrl reapplies that value.
            this.ServiceUrl = ServiceMonitorInstaller.ServiceEndpoint;
        }

        /// <summary>
        /// Gets or sets the service url.
        /// </summary>
        [Parameter(Position = 0, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The ServiceUrl to listen to for incoming requests")]
        [ValidateNotNull]
        [ServiceMonitorUrlValidator]
        public Uri ServiceUrl { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                if (!this.ShouldProcess(this.ServiceUrl.AbsoluteUri))
                {
                    return;
                }

                // The feature is looked up fresh on every record rather than taken from the
                // pipeline.
                var feature = (MonitorService)this.FrameworkManagement.GetConfigBasedFeature(new MonitorServiceFactory());

                // A new management object is created per record and shares this cmdlet's
                // FrameworkManagement.
                var serviceMonitorManagement = new ServiceMonitorManagement(this.FrameworkManagement);

                serviceMonitorManagement.ConfigureServiceUrl(feature, this.ServiceUrl);
            }
            catch (System.Exception ex)
            {
                this.LogException(ex, LogEvent.UpdatingConfigurationFailed, LogEventCategory.Read);
                
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
