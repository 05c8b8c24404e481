/*
 * Changes chosen properties of one existing Featured App group on a Receiver for Web service and
 * saves the service. The group to change is found by the Title of the supplied FeaturedAppGroup,
 * and the stored group is the one that gets edited. Each property is passed through the base
 * class's parameter helpers, with the stored value as the fallback. Contents is replaced only when
 * that parameter is named. If no stored group has the title, the error is reported with category
 * ObjectNotFound. There is no ShouldProcess call.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.WebReceiver.Properties;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Sets the Featured App group within the specified WebReceiver.",
        "Sets the properties of an existing Featured App group within the specified WebReceiver.\r\n" +
        "The existing Featured App group is identified by its Title property.")]

    [CmdletExample(ExampleName = "Set the Feature Application group",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n" +
                         "$group = New-STFWebReceiverFeaturedAppGroup -Title \"Worx Suite\" `\r\n" +
                         "-Description \"Improve productivity with a suite of secure mobile apps made for business.\" `\r\n" +
                         "-TileId appBundle1 `\r\n" +
                         "-ContentType Keyword `\r\n" +
                         "-Contents Worx\r\n" +

                         "Set-STFWebReceiverFeaturedAppGroups -WebReceiverService $webReceiver -FeaturedAppGroup $group\r\n" +

                         "Set-STFWebReceiverFeaturedAppGroup -WebReceiverService $webReceiver -FeaturedAppGroup $group `\r\n" +
                         "-ContentType AppName `\r\n" +
                         "-Contents @(\"Worx Home\", \"Worx Mail\")",
        ExampleRemarks = "Sets the Featured Application group for the Worx Suite to now specify the contents by app name instead of keyword.")]

    [CmdletRelatedCmdlets(typeof(NewWebReceiverFeaturedAppGroup),
        typeof(AddWebReceiverFeaturedAppGroup),
        typeof(RemoveWebReceiverFeaturedAppGroup),
        typeof(ClearWebReceiverFeaturedAppGroup),
        typeof(SetWebReceiverFeaturedAppGroups))]

    [Cmdlet(VerbsCommon.Set, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroup";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "WebReceiver service to set the Featured Application group on")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        // This object serves only as a lookup key by its Title. Its Description, TileId,
        // ContentType and Contents are not copied. Those come from this cmdlet's own parameters.
        [Parameter(Position = 2, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The Featured Application groups to set")]
        [ValidateNotNullOrEmpty]
        public FeaturedAppGroup FeaturedAppGroup { get; set; }

        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "This is an optional parameter and the text is displayed as the Featured App group description text.")]
        [ValidateNotNull]
        public String Description { get; set; }

        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "This is the unique identifier for the background style of the Featured App group. The permissible values are: 'appBundle1', 'appBundle2', 'appBundle3', 'appBundle4', 'appBundle5', 'appBundle6', 'appBundle7' or 'appBundle8'.")]
        [ValidateNotNull]
        public String TileId { get; set; }

        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "This parameter defines the type of Contents provided in the Contents parameter. The permissible values are: 'Keyword', 'Category' or 'AppName'.")]
        [ValidateNotNull]
        public FeaturedAppContentType ContentType { get; set; }

        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "The parameter defines the content for the Featured App group.\r\nThe permissible values for this is based on the ContentType parameter:\r\n1. Keyword: The list must have only 1 value. All the Apps which have keywords matching with the value in the list will appear as a Featured App group.\r\n2. Category: The list must have only 1 value. All the Apps which have category defined as the value in the list will appear as a Featured App group.\r\n3. AppName: The list must have 1 or more unique values. All the Apps which have names (for users) which partially or fully matches any of the values in this list will appear as a Featured App group.")]
        [ValidateNotNullOrEmpty]
        public String[] Contents { get; set; }

        protected override void ProcessRecord()
        {
            // The category is declared outside the try so that the catch can report it. It stays
            // NotSpecified unless the lookup below fails.
            ErrorCategory errorCategory = ErrorCategory.NotSpecified;
            try
            {
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // GetByTitle returns the stored instance. All later assignments edit the service's
                // settings directly, and Save then persists them.
                FeaturedAppGroup group = WebReceiverService.WebReceiver.ServerSettings.FeaturedAppGroups.GetByTitle(FeaturedAppGroup.Title);
                if (group == null)
                {
                    errorCategory = ErrorCategory.ObjectNotFound;
                    // The message comes from the FeaturedAppGroupNotFound resource, filled with
                    // the title and the service's VirtualPath. The category is set just before the
                    // throw, so the catch reports ObjectNotFound instead of NotSpecified.
                    throw new Exception(String.Format(Resources.FeaturedAppGroupNotFound, FeaturedAppGroup.Title, WebReceiverService.VirtualPath));
                }

                // Each call gets the parameter name, the cmdlet's value and the group's current
                // value as the fallback. For example, calling with only -ContentType AppName
                // passes the stored Description and TileId as fallbacks.
                group.Description = GetParameterValueOrDefault("Description", Description, group.Description);
                group.TileId = GetParameterValueOrDefault("TileId", TileId, group.TileId);
                group.ContentType = GetParameterValueOrDefault("ContentType", ContentType, group.ContentType);

                // Contents is cleared and refilled only when the parameter is present, and then it
                // is replaced rather than merged. For example, a group with Keyword content Worx,
                // given -Contents "Worx Home","Worx Mail", ends up with exactly those two entries.
                if (ParameterIsPresent("Contents"))
                {
                    group.Contents.Clear();
                    group.Contents.AddRange(Contents);
                }

                // The edited settings are saved once, after all property updates, so an exception
                // before this line skips the save.
                WebReceiverService.Save();

                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                LogException(ex);
                // The error is written with the category chosen above, using the exception's full
                // type name as its id.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, errorCategory, null));
            }
        }
    }
}
