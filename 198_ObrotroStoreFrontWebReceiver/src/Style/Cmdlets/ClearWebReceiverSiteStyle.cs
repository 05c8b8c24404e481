/*
 * PowerShell cmdlet that clears the customized site style of one Web Receiver service. Its name
 * comes from the Cmdlet attribute, "Clear" plus "STF" plus the noun constant. ProcessRecord runs
 * once for each service passed as a parameter or through the pipeline. It asks for confirmation
 * through ShouldProcess, and then has a WebReceiverManagement built over the framework management
 * clear the style. Errors are logged and written as non-terminating error records, so the
 * remaining pipeline input is still processed.
 */
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using System;
using System.Management.Automation;

namespace Obrotro.StoreFront.WebReceiver.Style.Cmdlets
{
    using Obrotro.StoreFront.PowerShellHelp.Attributes;

    [CmdletDescription("Clears the custom site styles for the site for the non-clasic style", "This command clears all the custom site style defined using Set-DSSiteStyle.")]
    [CmdletExample(ExampleName = "Clear the customized site style", ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\nClear-STFWebReceiverSiteStyle -WebReceiverService $webReceiver", ExampleRemarks = "Clear the customized site style of the only configured Receiver.")]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverDefaultSiteStyle), typeof(SetWebReceiverSiteStyle))]
    [Cmdlet(VerbsCommon.Clear, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    public class ClearWebReceiverSiteStyle : SDKCmdletBase
    {
        /// <summary>
        /// Joined with "STF" in the Cmdlet attribute, this gives the noun STFWebReceiverSiteStyle,
        /// so the command is Clear-STFWebReceiverSiteStyle.
        /// </summary>
        private const string Noun = "WebReceiverSiteStyle";

        #region Parameters

        /// <summary>
        /// The service to clear the style from
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service to clear")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        #region Protected methods

        /// <summary>
        /// The records are processed.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {

                // ConfirmImpact is High, so PowerShell prompts by default. ShouldProcess returns
                // false under -WhatIf or when the user declines, and then nothing is changed.
                if (!ShouldProcess(WebReceiverService.ToString()))
                {
                    return;
                }

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                var management = new WebReceiverManagement(FrameworkManagement);
                management.ClearSiteStyle(WebReceiverService);
                
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));

            }
            catch (Exception ex)
            {
                LogException(ex, 6, 2855, false);
                // The error id is the exception's full type name. Using WriteError instead of
                // throwing keeps the pipeline running.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        #endregion
    }
}
