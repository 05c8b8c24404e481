/*
 * Empties the list of Featured App group definitions on one Receiver for Web service and saves the
 * change. PowerShell asks the user to confirm first, because ConfirmImpact is High. The Add, New,
 * Remove and Set cmdlets work on the same list. Each service that comes in on the pipeline is
 * cleared and saved in its own ProcessRecord call. Any failure is logged and reported as a
 * non-terminating error, so the next service in the pipeline is still processed.
 */
using System;
using System.Management.Automation;

using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Clears the Featured App groups definitions configured within the Receiver for Web",
        "The cmdlet clears the Featured App groups definitions as configured within the Receiver for Web.")]

    [CmdletExample(ExampleName = "Clear FeaturedAppGroups",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n" +
                         "Clear-STFWebReceiverFeaturedAppGroup -WebReceiverService $webReceiver",
        ExampleRemarks = "Clear FeaturedAppGroups from the only configured WebReceiver.")]

    [CmdletRelatedCmdlets(typeof(AddWebReceiverFeaturedAppGroup),
        typeof(RemoveWebReceiverFeaturedAppGroup),
        typeof(NewWebReceiverFeaturedAppGroup),
        typeof(SetWebReceiverFeaturedAppGroup))]

    [Cmdlet(VerbsCommon.Clear, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroup";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "WebReceiverService to clear of FeaturedAppGroups")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // ShouldProcess returns false under -WhatIf or when the user declines the
                // High-impact prompt. In that case the cmdlet returns before the trace, the clear
                // and the save, and nothing changes.
                if (!ShouldProcess(WebReceiverService.ToString()))
                    return;

                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // The groups are removed from the in-memory settings first, and Save then persists
                // them. Without Save, the clear would be lost when the object is discarded.
                WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.Clear();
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
