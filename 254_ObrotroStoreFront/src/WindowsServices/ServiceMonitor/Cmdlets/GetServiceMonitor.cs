/*
 * PowerShell Get cmdlet that reads the service monitor feature and writes it to the pipeline as a
 * MonitorService. ProcessRecord makes one lookup through a parameterless factory and casts the
 * result before writing it. Unlike the other Get cmdlets here, it traces nothing. A failure is
 * written as a non-terminating NotSpecified error that carries the original exception directly
 * instead of wrapping it.
 */
namespace Obrotro.StoreFront.WindowsServices.ServiceMonitor.Cmdlets
{
    using System;
    using System.Management.Automation;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.WindowsServices.ServiceMonitor;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;
    using Obrotro.StoreFront.Utilities;

    /// <summary>
    ///  Get's the Service Monitor configuration
    /// </summary>
    [CmdletDescription("Get the Service Monitor service", 
                       "Get the Server Monitor service used by NetScaler Gateway to perform health checks.")]
    [CmdletExample(ExampleName = "Get the Service Monitor service",
                   ExampleCommand = "Get-STFServiceMonitor",
                   ExampleRemarks = @"Gets the Service Monitor service configuration.",
                   ExampleOutput = @"HostedServices                ServiceUrl                    ConfigurationFile             TenantId
--------------                ----------                    -----------------             --------
{serviceMonitorService: En... http://localhost:8000/Stor... C:\Program Files\Obrotro\Re... 860e9401-39c8-4f2c-928d-34...")]
    [CmdletExample(ExampleName = "Get the Service Monitor service url",
                   ExampleCommand = "(Get-STFServiceMonitor).ServiceUrl.AbsoluteUri",
                   ExampleRemarks = @"Gets the Service Monitor listening endpoint used by NetScaler.",
                   ExampleOutput = @"http://localhost:8000/StorefrontMonitor")]
    [CmdletRelatedCmdlets(typeof(SetServiceMonitor))]
    [Cmdlet(VerbsCommon.Get, "STFServiceMonitor", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.High)]
    [OutputType(typeof(MonitorService))]
    public class GetServiceMonitor : SDKCmdletBase
    {
        private const string Noun = "ServiceMonitor";

        #region Methods

        /// <summary>
        /// The cmdlet takes no parameters, so this runs once per invocation.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // The hard cast throws InvalidCastException if the factory yields some other
                // feature type; the catch below handles that like any other lookup failure. A null
                // result passes the cast and is written as null.
                WriteObject((MonitorService)this.FrameworkManagement.GetConfigBasedFeature(new MonitorServiceFactory()));
            }
            catch (System.Exception ex)
            {
                this.LogException(ex, LogEvent.UpdatingConfigurationFailed, LogEventCategory.Read);

                // The error id is the exception's full type name, and the exception is reported
                // unwrapped, so its original message reaches the user.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion Methods
    }
}
