/*
 * Removes chosen Featured App group definitions from one Receiver for Web service and saves the
 * result once. The groups to remove are matched by their Title against the service's stored list,
 * not by object identity. Objects from the Get or New cmdlets therefore both work. The change is
 * gated by ShouldProcess, with Medium confirm impact.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Removes the specified Featured App group definition from the WebReceiver",
        "The cmdlet removes the Featured App group definitions from the WebReceiver service.")]

    [CmdletExample(ExampleName = "Remove the Worx Suite FeatureAppGroup",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n" +
                         "$worxAppGroup = Get-STFWebReceiverFeaturedAppGroup -WebReceiverService $webReceiver | Where-Object { $_.Title -eq \"Worx Suite\" }\r\n" +
                         "Remove - STFWebReceiverFeaturedAppGroup - WebReceiverService $webReceiver - FeaturedAppGroup $worxAppGroup",
        ExampleRemarks = "Get the Worx Suite FEaturedAppGroup from WebReceiver and remove it.")]

    [CmdletRelatedCmdlets(typeof(AddWebReceiverFeaturedAppGroup),
        typeof(NewWebReceiverFeaturedAppGroup),
        typeof(ClearWebReceiverFeaturedAppGroup),
        typeof(SetWebReceiverFeaturedAppGroup))]

    [Cmdlet(VerbsCommon.Remove, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.Medium)]
    public class RemoveWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroup";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service to remove the FeaturedAppGroup from")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Only the Title of each supplied group is read. The group's other properties play no part
        /// in finding what to remove.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The FeaturedAppGroup to remove")]
        [ValidateNotNullOrEmpty]
        public FeaturedAppGroup[] FeaturedAppGroup { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                if (!ShouldProcess(WebReceiverService.ToString()))
                    return;

                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Each title is removed in turn through RemoveByTitle. For example, passing the
                // group titled "Worx Suite" removes the stored entry with that title.
                FeaturedAppGroup.ForEach(appGroup =>
                {
                    WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.RemoveByTitle(appGroup.Title);
                });

                // Save is called once, after every title has been processed. An exception during
                // the loop skips the save and goes to the catch.
                WebReceiverService.Save();

                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                LogException(ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
