/*
 * Writes a Store service's gateway service settings object to the pipeline, once for each Store
 * service received. The cmdlet only reads, so it makes no ShouldProcess call. A failure while
 * reading is logged, traced and reported as a non-terminating error instead of stopping the
 * pipeline.
 */
namespace Obrotro.StoreFront.Stores.NGCS
{
    using System;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Commands;
    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    /// <summary>
    /// This cmdlet outputs the gateway service settings in a <see cref="CloudGatewayService"/> object.
    /// </summary>
    [CmdletDescription("Get the gateway service settings for a Store", "Get the gateway service settings for a Store.")]
    [CmdletExample(
       ExampleName = "Get gateway service settings for a Store",
       ExampleCommand = @"$storeService = Get-STFStoreService
Get-STFStoreGatewayService -StoreService $storeService",
       ExampleRemarks = "Get gateway service settings for a Store.",
       ExampleOutput = @"
Enabled                   : True
GetGatewayServiceUrl      : https://gatewaycontrolpane/GetGateway
ServiceKey                : base64string
ServiceName               : 9ecdb90c-3bf8-4d77-9401-4a39584ae882
SecureTicketAuthorityUrl  : https://cwcstaservice
SecureTicketLifetime      : 00:01:00
SessionReliability        : True
RequestTwoTickets         : False")]
    [CmdletRelatedCmdlets(typeof(SetStoreGatewayServiceSettings))]
    [Cmdlet(VerbsCommon.Get, "STFStoreGatewayService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(StoreGateway))]
    public class GetStoreGatewayServiceSettings : SDKCmdletBase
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
        /// Implements ProcessRecord method of the Cmdlet base.
        /// </summary>
        protected override void ProcessRecord()
        {
            // ValidateNotNull on StoreService means a null Store never gets this far, so only a
            // failure inside the Store itself can reach the catch.
            try
            {
                // The GatewayService property value is written as it is returned, with no
                // filtering or conversion.
                this.WriteObject(this.StoreService.GatewayService);
            }
            catch (Exception e)
            {
                // This is logged under the CloudGatewayService category, which separates these
                // failures from the farm and PNA cmdlets' entries.
                this.LogException(e, CmdletConstants.CloudGatewayService, CmdletConstants.StoreFrontCategory);
                // The trace line carries the cmdlet name and the full exception text, including
                // any inner exceptions and stack trace.
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", this.CmdletName, e));
                // The error id is the exception's full type name, for example
                // System.InvalidOperationException, and the error is non-terminating, so later
                // pipeline input is still processed.
                this.WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
