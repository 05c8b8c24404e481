/*
 * Writes the discovery service settings held in a WebReceiver service's server settings. A
 * non-null service is bound from the first position or the pipeline. For each one, ProcessRecord
 * writes WebReceiver.ServerSettings.DiscoveryService as it stands, without changing or saving
 * anything. Errors are logged and reported as non-terminating with category NotSpecified.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the WebReceiver DiscoveryService configuration
    /// </summary>
    [CmdletDescription(
        "Get the WebReceiver Discovery Service settings", 
        "Get the WebReceiver Discovery Service settings.")]
    [CmdletExample(
        ExampleName = "Get Discovery Service settings", 
        ExampleCommand = "\r\n$webReceiver = Get-STFWebReceiverService \"/Obrotro/StoreWeb\"\r\nGet-STFWebReceiverDiscoveryService $webReceiver",
        ExampleRemarks = "Get the WebReceiver Discovery Service settings for /Obrotro/StoreWeb.",
        ExampleOutput = "Url                 : http://mycompany.com/Obrotro/Store/discovery\r\nRunDiscoveryAtStart : True")]
    [CmdletAttribute(
        VerbsCommon.Get, 
        "STFWebReceiverDiscoveryService", 
        SupportsShouldProcess = false, 
        ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof (SetWebReceiverDiscoveryService))]
    [OutputType(typeof (DiscoveryService))]
    public class GetWebReceiverDiscoveryService : SDKCmdletBase
    {
        #region Service

        /// <summary>
        /// Service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        private const string Noun = "WebReceiverDiscoveryService";

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // A null link in WebReceiver.ServerSettings throws here and lands in the catch, so
                // one bad piped service does not end processing of the others.
                WriteObject(WebReceiverService.WebReceiver.ServerSettings.DiscoveryService);
            }
            catch (Exception ex)
            {
                // The exception's full type name serves as the error id, so callers can filter the
                // reported errors by exception type.
                LogException(ex, 5, 2855, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
