using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Style.Cmdlets
{
    /// <summary>
    /// Gets the site style for the WebReceiver site
    /// </summary>
    /// <remarks>
    /// The style information is retrieved from css file of the site. This style is limited to the non-classic experience.
    /// Following is the precedence of retrieving the style details
    ///     1. Look up in the custom style sheet
    ///     2. If 1 fails then look up in the default style sheet
    ///     3. If 1 and 2 failed then use the harcoded values
    /// </remarks>
    [CmdletDescription("Gets the site styles for the Receiver for web site",
                       @"The style information is retrieved from css file of the site. This style is limited to the non-classic experience.",
                       Notes = @"
   Following is the precedence of retrieving the style details
   1. Look up in the custom style sheet
   2. If 1 fails then look up in the default style sheet
   3. If 1 and 2 failed then use the harcoded values")]
    [CmdletExample(ExampleName = "Get current site style",
                   ExampleCommand = @"$webReceiver = Get-STFWebReceiverService
Get-STFWebReceiverSiteStyle -WebReceiverService $webReceiver",
                   ExampleRemarks = "Get the style of the only configured WebReceiver service.",
                   ExampleOutput = @"
HeaderLogoPath        : C:\inetpub\wwwroot\Obrotro\StoreWeb\receiver\images\2x\ObrotroReceiverLogo_Home@2x_3FEDFD700D66DF42.png
LogonLogoPath         : C:\inetpub\wwwroot\Obrotro\StoreWeb\receiver\images\2x\ObrotroStoreFront_auth@2x_1B99A8ADCDDFD9AB.png
HeaderBackgroundColor : #574f5b
HeaderForegroundColor : #fff
LinkColor             : #02a1c1")]
    [CmdletRelatedCmdlets(typeof(ClearWebReceiverSiteStyle),
                          typeof(GetWebReceiverDefaultSiteStyle))]
    [CmdletAttribute(VerbsCommon.Get, "STFWebReceiverSiteStyle", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(SiteStyle))]
    public class GetWebReceiverSiteStyle : SDKCmdletBase
    {
        // The noun is not referenced in this class; the command name comes from the
        // CmdletAttribute.
        private const string Noun = "WebReceiverSiteStyle";

        #region Service
        /// <summary>
        /// WebReceiver service from which to get the style from
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, 
            HelpMessage = "WebReceiver from which to get the style from")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }
        #endregion

        /// <summary>
        /// Writes the current site style of the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            // Errors are reported per record and never stop the pipeline, so one unreadable site
            // does not block the rest.
            try
            {
                // The service is validated as non-null by the parameter binder before this runs.
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService.ToString()));

                // Each record gets its own management object built over the shared
                // FrameworkManagement.
                var webReceiverManagement = new WebReceiverManagement(FrameworkManagement);
                // The precedence is resolved by GetSiteStyle: custom sheet first, then the default
                // sheet, then fixed values. So this can return a value even when no custom style
                // has been set.
                WriteObject(webReceiverManagement.GetSiteStyle(this.WebReceiverService));

                // Only reached when the style was written out; the catch path skips this trace.
                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // The codes match the other style cmdlets, so the error record's id is what tells
                // the failures apart.
                LogException(ex, 6, 2855, false);
                // ErrorCategory.NotSpecified is used because any exception from the lookup ends up
                // here.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
