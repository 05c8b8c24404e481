/*
 * Writes the default site style of a WebReceiver service, as computed by
 * WebReceiverManagement.GetDefaultSiteStyle. Each ProcessRecord call builds a new
 * WebReceiverManagement over the inherited FrameworkManagement, passes it the bound service and
 * writes whatever it returns. The cmdlet itself only relays that result. Trace lines mark the
 * start, with the service's string form, and the successful end. A trace that holds the first line
 * without the second therefore points to a failure in between.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Style.Cmdlets
{
    /// <summary>
    /// Gets the default site style for the site
    /// </summary>
    /// <remarks>
    /// The default style information is retrieved from css file of Receiver for Web site. This style is limited to the non-classic experience.
    /// </remarks>
    [CmdletDescription("Gets the default site styles for the site defined in the default style sheet",
                       @"The default style information is retrieved from css file of Receiver for Web site. This style is limited to the non-classic experience.")]
    [CmdletExample(ExampleName = "Get the default site style",
                   ExampleCommand = @"$webReceiver = Get-STFWebReceiverService
Get-STFWebReceiverDefaultSiteStyle",
                   ExampleRemarks = "Get the default site style for the specified WebReceiver service.",
                   ExampleOutput = @"
HeaderLogoPath        : C:\inetpub\wwwroot\Obrotro\StoreWeb\receiver\images\2x\ObrotroReceiverLogo_Home@2x_3FEDFD700D66DF42.png
LogonLogoPath         : C:\inetpub\wwwroot\Obrotro\StoreWeb\receiver\images\2x\ObrotroStoreFront_auth@2x_1B99A8ADCDDFD9AB.png
HeaderBackgroundColor : #574f5b
HeaderForegroundColor : #fff
LinkColor             : #02a1c1")]
    [CmdletRelatedCmdlets(typeof(ClearWebReceiverSiteStyle),
                          typeof(GetWebReceiverSiteStyle))]
    [CmdletAttribute(VerbsCommon.Get, "STFWebReceiverDefaultSiteStyle", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(SiteStyle))]
    public class GetWebReceiverDefaultSiteStyle : SDKCmdletBase
    {
        private const string Noun = "WebReceiverDefaultSiteStyle";

        #region Service
        /// <summary>
        /// WebReceiver service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, 
            HelpMessage = "WebReceiver service to get the default style for")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }
        #endregion

        /// <summary>
        /// Writes the default site style of the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Validation has already refused null, so this ToString call only records which
                // service is being read.
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService.ToString()));

                // A new management object is created for each record, so nothing held by it
                // carries over between piped services.
                var webReceiverManagement = new WebReceiverManagement(FrameworkManagement);
                WriteObject(webReceiverManagement.GetDefaultSiteStyle(this.WebReceiverService));

                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as non-terminating with category NotSpecified, so
                // other piped services are still processed. The completion trace line is skipped
                // for the failed record.
                LogException(ex, 6, 2855, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
