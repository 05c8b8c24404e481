using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.Model.ReceiverForWeb;

namespace Obrotro.StoreFront.WebReceiver.Style.Cmdlets
{
    /// <summary>
    /// Sets the Style info in the custom style sheet
    /// </summary>
    /// <remarks>
    /// Sets the Style info in the custom style sheet for the unified experience Receiver.
    /// </remarks>
    [CmdletDescription("Sets the Style info in the custom style sheet",
                       "Sets the Style info in the custom style sheet for the unified experience Receiver.",
                       Notes = @"This cmdlet supports styling the following classes
   1. Standard resolution icon path
   2. High resolution icon path
   3. Background color of the header
   4. Foreground color of the header
   5. Link color of the page")]
    [CmdletExample(ExampleName = "Configure Receiver images",
                   ExampleCommand = @"$webReceiver = Get-STFWebReceiverService
Set-STFWebReceiverSiteStyle -WebReceiverService $webReceiver -HeaderLogoPath ""C:\images\header.jpg"" -LogonLogoPath ""C:\images\logon.jpg""",
                   ExampleRemarks = "Configure the Receiver header and logon images.")]
    [CmdletRelatedCmdlets(typeof(ClearWebReceiverSiteStyle),
                          typeof(GetWebReceiverSiteStyle),
                          typeof(GetWebReceiverDefaultSiteStyle))]
    [CmdletAttribute(VerbsCommon.Set, "STFWebReceiverSiteStyle", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class SetWebReceiverSiteStyle : SDKCmdletBase
    {
        /// <summary>
        /// The noun is not referenced in this class; the command name comes from the
        /// CmdletAttribute.
        /// </summary>
        private const string Noun = "WebReceiverSiteStyle";

        #region Service
        /// <summary>
        /// Receiver Service to set the style to
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service to style")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }
        #endregion

        #region Images
        /// <summary>
        /// header logo path
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Header logo path")]
        [ValidateNotNull]
        public string HeaderLogoPath { get; set; }
        
        /// <summary>
        /// Logon logo path
        /// </summary>
        [Parameter(Position = 3, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Logon logo path")]
        [ValidateNotNull]
        public string LogonLogoPath { get; set; }
        #endregion

        #region Colors
        /// <summary>
        /// Background color of the Header
        /// </summary>
        [Parameter(Position = 4, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Background color of the Header")]
        [ValidateNotNull]
        public string HeaderBackgroundColor { get; set; }
        /// <summary>
        /// Foreground color of the Header
        /// </summary>
        [Parameter(Position = 5, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Foreground color of the Header")]
        [ValidateNotNull]
        public string HeaderForegroundColor { get; set; }
        /// <summary>
        /// Link color of the page
        /// </summary>
        [Parameter(Position = 6, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Link color of the page")]
        [ValidateNotNull]
        public string LinkColor { get; set; }
        #endregion

		/// <summary>
        /// Whether to ignore non-existent logo files and continue to set colors
        /// </summary>
        [Parameter(Position = 7, Mandatory = false, ValueFromPipeline = false, HelpMessage = "Whether to ignore non-existent logo files and continue to set colors")]
        public bool IgnoreNonExistentLogos {get; set;}

        /// <summary>
        /// Writes the given style into the custom style sheet of the WebReceiver service.
        /// </summary>
        protected override void ProcessRecord()
        {
            // A failed write becomes a non-terminating error. Whatever SetSiteStyle had already
            // changed before throwing is not rolled back here.
            try
            {
                // The service is guaranteed non-null by ValidateNotNull; the optional style values
                // may still be null.
                TraceLine(String.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService.ToString()));

                // Each record gets its own management object, so a piped list of services is
                // styled one by one.
                var webReceiverManagement = new WebReceiverManagement(FrameworkManagement);

                // Optional parameters the caller omits arrive as null, because ValidateNotNull
                // only rejects an explicit null. SetSiteStyle receives them as they are.
                // CloudDeployment is taken from the base class, not from a cmdlet parameter.
                webReceiverManagement.SetSiteStyle(
                    WebReceiverService,
                    CloudDeployment,
                    HeaderLogoPath,
                    LogonLogoPath,
                    HeaderBackgroundColor,
                    HeaderForegroundColor,
                    LinkColor,
					IgnoreNonExistentLogos);

                // Only reached after SetSiteStyle returns without throwing.
                TraceLine(String.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // The codes are shared with the read cmdlets, so the log does not show whether a
                // read or a write failed.
                LogException(ex, 6, 2855, false);
                // The exception type name is used as the error id.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }      
    }
}
