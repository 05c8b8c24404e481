/*
 * Builds a FeaturedAppGroup object from parameters and writes it to the pipeline. It does not
 * touch any Receiver for Web service and does not save anything. The object only takes effect once
 * it is passed to the related Add cmdlet or used as the identifying group in Set. Title identifies
 * the group in Set and Remove, which look groups up by Title. Each ProcessRecord call writes one
 * group, and a failure becomes a non-terminating error.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Creates a new Featured App group", 
        "The cmdlet gets a new Featured App group containing the data specified in the parameters.")]

    [CmdletExample(ExampleName = "Create a new FeaturedAppGroup",
        ExampleCommand = "$group = New-STFWebReceiverFeaturedAppGroup -Title \"Worx Suite\" `\r\n" +
                         "-Description \"Improve productivity with a suite of secure mobile apps made for business.\" `\r\n" +
                         "-TileId appBundle1 `\r\n" +
                         "-ContentType Keyword `\r\n" +
                         "-Contents Worx",
        ExampleRemarks = "")]

    [CmdletRelatedCmdlets(typeof(ClearWebReceiverFeaturedAppGroup),
        typeof(GetWebReceiverFeaturedAppGroup),
        typeof(RemoveWebReceiverFeaturedAppGroup),
        typeof(SetWebReceiverFeaturedAppGroup))]

    [Cmdlet(VerbsCommon.New, "STFWebReceiverFeaturedAppGroup", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(FeaturedAppGroup))]
    public class NewWebReceiverFeaturedAppGroup : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroup";

        /// <summary>
        /// Title is the only parameter that takes pipeline input. Piping several strings makes one
        /// group per title, and every group shares the same Description, TileId, ContentType and
        /// Contents values.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "This text is displayed as the App group header text. This text should be unique across the Featured App groups")]
        [ValidateNotNull]
        public String Title { get; set; }

        /// <summary>
        /// Description is optional. When it is left out, the unset string property is null, and
        /// that null is copied into the new group.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "This is an optional parameter and the text is displayed as the Featured App group description text.")]
        [ValidateNotNull]
        public String Description { get; set; }

        [Parameter(Position = 3, Mandatory = true, ValueFromPipeline = false, HelpMessage = "This is the unique identifier for the background style of the Featured App group. The permissible values are: 'appBundle1', 'appBundle2', 'appBundle3', 'appBundle4', 'appBundle5', 'appBundle6', 'appBundle7' or 'appBundle8'.")]
        [ValidateNotNull]
        public String TileId { get; set; }

        [Parameter(Position = 4, Mandatory = true, ValueFromPipeline = false, HelpMessage = "This parameter defines the type of Contents provided in the Contents parameter. The permissible values are: 'Keyword', 'Category' or 'AppName'.")]
        [ValidateNotNull]
        public FeaturedAppContentType ContentType { get; set; }

        [Parameter(Position = 5, Mandatory = true, ValueFromPipeline = false, HelpMessage = "The parameter defines the content for the Featured App group.\r\nThe permissible values for this is based on the ContentType parameter:\r\n1. Keyword: The list must have only 1 value. All the Apps which have keywords matching with the value in the list will appear as a Featured App group.\r\n2. Category: The list must have only 1 value. All the Apps which have category defined as the value in the list will appear as a Featured App group.\r\n3. AppName: The list must have 1 or more unique values. All the Apps which have names (for users) which partially or fully matches any of the values in this list will appear as a Featured App group.")]
        [ValidateNotNullOrEmpty]
        public String[] Contents { get; set; } 

        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, Title));

                // The title is passed to the constructor, and the other scalar values are set by
                // the object initializer. The parameters' help text gives the allowed TileId and
                // ContentType values, but this method does not check them.
                FeaturedAppGroup group = new FeaturedAppGroup(Title) { ContentType = ContentType, Description = Description, TileId = TileId };
                // Contents cannot be null or empty because of ValidateNotNullOrEmpty. Its entries
                // are appended to the group's own list. For example, -Contents Worx gives a
                // one-entry list.
                group.Contents.AddRange(Contents);
                // The group is only emitted here and not stored, so dropping the output leaves no
                // trace of it.
                WriteObject(group);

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
