/*
 * Lists the background tiles that a Featured App group's TileId can refer to, along with their
 * image paths, for one Receiver for Web service. The lookup is done by a WebReceiverManagement
 * object built on the base cmdlet's FrameworkManagement. This cmdlet only traces the call,
 * forwards the service and writes each tile it gets back. Nothing is saved or changed, so there is
 * no confirmation.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Bundles.Cmdlets
{
    [CmdletDescription("Gets the background styles and the associated background image path for Featured App groups",
        "The style information is retrieved from the css file of Receiver for Web.")]

    [CmdletExample(ExampleName = "Get FeaturedAppGroup tiles",
        ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\n" +
                         "Get-STFWebReceiverFeaturedAppGroupTiles",
        ExampleRemarks = "Get the FeaturedAppGroup tiles.",
        ExampleOutput = "\r\nTileId                                                         BackgroundImage                                              \r\n------                                                         ---------------                                              \r\nappBundle1                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle2                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle3                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle4                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle5                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle6                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle7                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle8                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...\r\nappBundle9                                                     C:\\inetpub\\wwwroot\\Obrotro\\StoreWeb\\receiver\\images\\1x\\bund...")]

    [Cmdlet(VerbsCommon.Get, "STFWebReceiverFeaturedAppGroupTiles", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(FeaturedAppGroupTile))]
    public class GetWebReceiverFeaturedAppGroupTiles : SDKCmdletBase
    {
        private const string Noun = "WebReceiverFeaturedAppGroupTiles";

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "WebReceiver to get the featured application group tiles for")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // A new WebReceiverManagement is created on every ProcessRecord call, so each
                // piped service is handled by its own instance. Both share the inherited
                // FrameworkManagement.
                WebReceiverManagement management = new WebReceiverManagement(FrameworkManagement);
                // Each returned tile is written on its own. If the service yields no tiles, the
                // pipeline output is empty.
                management.GetFeaturedAppGroupTiles(WebReceiverService).ForEach(WriteObject);

                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // An error thrown while reading the tiles ends this record only. It is logged and
                // written as a non-terminating error, and the next piped service is still
                // processed.
                LogException(ex);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
