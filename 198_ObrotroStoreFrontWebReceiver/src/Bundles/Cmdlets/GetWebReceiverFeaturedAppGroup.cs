using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Gets the Featured App groups definitions configured within the Receiver for Web",
        "The cmdlet gets the Featured App groups definitions as configured within the Receiver for Web")]

    [CmdletExample(ExampleName = "Get the FeaturedAppGroups",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n" +
                         "$group = New-STFWebReceiverFeaturedAppGroup -Title \"Worx Suite\" `\r\n" +
                         "-Description \"Improve productivity with a suite of secure mobile apps made for business.\" `\r\n" +
                         "-TileId appBundle1 `\r\n" +
                         "-ContentType Keyword `\r\n" +
                         "-Contents Worx\r\n" +

                         "Add - STFWebReceiverFeaturedAppGroup - WebReceiverService $webReceiver - FeaturedAppGroup $group\r\n" +

                         "Get-STFWebReceiverFeaturedAppGroup -WebReceiverService $webReceiver",
        ExampleRemarks = "Get the featured application groups",
        ExampleOutput = "\r\nTitle       : Worx Suite\r\nDescription : Improve productivity with a suite of secure mobile apps made for business.\r\nTileId      : appBundle1\r\nContentType : Keyword\r\nContents    : {Worx}")]

    [CmdletRelatedCmdlets(typeof(AddWebReceiverFeaturedAppGroup),
        typeof(ClearWebReceiverFeaturedAppGroup),
        typeof(RemoveWebReceiverFeaturedAppGroup),
        typeof(SetWebReceiverFeaturedAppGroup))]

    [Cmdlet(VerbsCommon.Get, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(FeaturedAppGroups))]
    public class GetWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroup";

        // Because this parameter takes pipeline input, ProcessRecord runs once for each piped
        // service, and each run writes that service's own groups.
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "WebReceiver to get the FeaturedAppGroups from")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Each group is passed to WriteObject separately, so callers get individual
                // FeaturedAppGroup objects rather than one collection. This lets them filter with
                // Where-Object on Title, as the Remove cmdlet's example does.
                WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.ForEach(WriteObject);

                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // The error id is the exception's full type name and there is no target object.
                // Under the default error action, processing continues.
                LogException(ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
