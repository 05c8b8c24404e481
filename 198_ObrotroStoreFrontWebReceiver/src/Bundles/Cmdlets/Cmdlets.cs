/*
 * Two PowerShell cmdlets that change the featured app groups in a WebReceiver service's server
 * settings and then save the service. Both take the service from the pipeline, so ProcessRecord
 * runs once for each piped service. Both work on the same FeaturedAppGroups collection: the Set
 * cmdlet empties it before appending the given groups, while the Add cmdlet only appends. Each run
 * traces its start and end and calls Save only after the collection has been changed. Any
 * exception becomes a logged, non-terminating error, so later pipeline input is still processed.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System;
using System.Management.Automation;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    /// <summary>
    /// Set the featured Featured App groups on a WebReceiver
    /// </summary>
    [CmdletDescription("Sets the Featured App groups within the specified WebReceiver.", "Sets the Featured App groups within the specified WebReceiver.\r\nAny existing Featured App groups are replaced with the Featured App groups specified.")]
    [CmdletExampleAttribute(
        ExampleName = "Set the Feature Application group",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n$group = New-STFWebReceiverFeaturedAppGroup -Title \"Worx Suite\" `\r\n-Description \"Improve productivity with a suite of secure mobile apps made for business.\" `\r\n-TileId appBundle1 `\r\n-ContentType Keyword `\r\n-Contents Worx\r\nSet-STFWebReceiverFeaturedAppGroups -WebReceiverService $webReceiver -FeaturedAppGroup $group",
        ExampleRemarks = "Set the Featured Application group for the Worx Suite.")]
    [CmdletRelatedCmdletsAttribute(typeof(NewWebReceiverFeaturedAppGroup), typeof(AddWebReceiverFeaturedAppGroup), typeof(RemoveWebReceiverFeaturedAppGroup), typeof(ClearWebReceiverFeaturedAppGroup), typeof(SetWebReceiverFeaturedAppGroup))]
    [Cmdlet(VerbsCommon.Set, "STFWebReceiverFeaturedAppGroups", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetWebReceiverFeaturedAppGroups : SDKCmdletBase
    {
        /// <summary>
        /// Matches the noun in this class's Cmdlet attribute.
        /// </summary>
        private const string Noun = "WebReceiverFeaturedAppGroups";

        /// <summary>
        /// Gets or sets the WebReceiver to set the featured apps groups on
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver service to set the Featured Application groups on")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Gets or sets the feature group which is to be set
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = true, ValueFromPipeline = false,
                   HelpMessage = "The Featured Application groups to set")]
        [ValidateNotNullOrEmpty]
        public FeaturedAppGroup[] FeaturedAppGroup { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // Traces the cmdlet name and the service's string form before any change is made.
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Clearing first makes this a replace: with groups A and B configured and input C,
                // the collection ends as just C. If AddRange throws after this, Save is skipped,
                // but the cleared in-memory collection is not restored.
                WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.Clear(); 
                WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.AddRange(FeaturedAppGroup);
                
                // Runs only after both collection changes succeed; an exception above skips it.
                WebReceiverService.Save();

                // Reached only when the change and the save both succeeded.
                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                // The failure is logged under the featured app groups and StoreFront categories
                // and then reported below as a non-terminating error, so the cmdlet does not stop
                // the pipeline.
                LogException(exception, CmdletConstants.FeaturedAppGroups, CmdletConstants.StoreFrontCategory, true);
                // The error id is the exception's full type name, and no target object is
                // attached.
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }

    /// <summary>
    /// Adds a new featured apps group to the specified WebReceiver
    /// </summary>
    [CmdletDescription("Add a featured application group", "Add a featured application group that will appear on the unified Receiver home page")]
    [CmdletExampleAttribute(
        ExampleName = "Add a new FeaturedAppGroup",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n$group = New-STFWebReceiverFeaturedAppGroup -Title \"Worx Suite\" `\r\n-Description \"Improve productivity with a suite of secure mobile apps made for business.\" `\r\n-TileId appBundle1 `\r\n-ContentType Keyword `\r\n-Contents Worx\r\nAdd - STFWebReceiverFeaturedAppGroup - WebReceiverService $webReceiver - FeaturedAppGroup $group",
        ExampleRemarks = "Create and add a FeaturedAppGroup to the unified WebReceiver.")]
    [CmdletRelatedCmdletsAttribute(typeof(NewWebReceiverFeaturedAppGroup), typeof(ClearWebReceiverFeaturedAppGroup), typeof(GetWebReceiverFeaturedAppGroup), typeof(SetWebReceiverFeaturedAppGroup), typeof(RemoveWebReceiverFeaturedAppGroup))]
    [Cmdlet(VerbsCommon.Add, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class AddWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        /// <summary>
        /// Matches the noun in this class's Cmdlet attribute.
        /// </summary>
        private const string Noun = "WebReceiverFeaturedAppGroup";

        /// <summary>
        /// Gets or sets the WebReceiver to add the featured apps group to
        /// </summary>
        [Parameter(Position = 1,
                   Mandatory = true, ValueFromPipeline = true,
                   HelpMessage = "WebReceiver to which the FeatureAppGroup is to be added")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        /// <summary>
        /// Gets or sets the feature group which is to be added to the WebReceiver
        /// </summary>
        [Parameter(Position = 2,
                   Mandatory = true, ValueFromPipeline = false,
                   HelpMessage = "FeaturedAppGroup to add")]
        [ValidateNotNullOrEmpty]
        public FeaturedAppGroup[] FeaturedAppGroup { get; set; }

        /// <summary>
        /// Processes the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));
                
                // Appends after the existing groups in input order without checking for groups
                // already present, so adding the same group twice leaves two entries.
                WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.AddRange(FeaturedAppGroup);
                
                // Saves the service after the append; an exception from AddRange skips this.
                WebReceiverService.Save();

                TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception exception)
            {
                // Same handling as the Set cmdlet: log, then write a non-terminating error.
                LogException(exception, CmdletConstants.FeaturedAppGroups, CmdletConstants.StoreFrontCategory, true);
                WriteError(new ErrorRecord(exception, exception.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
