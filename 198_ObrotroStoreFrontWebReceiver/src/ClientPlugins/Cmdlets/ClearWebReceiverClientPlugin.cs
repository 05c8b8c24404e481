/*
 * Empties the plug-in list in the client settings of one Receiver for Web service and writes the
 * change back through the service's Save. ProcessRecord runs once for each service passed or piped
 * in. It calls ShouldProcess, traces the start and the end, and turns any exception into a logged,
 * non-terminating PowerShell error, so later pipeline items still run.
 */
using System;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.ClientPlugins.Cmdlets
{
    [CmdletDescription("Clears the plug-ins definitions configured within the WebReceiver", "The cmdlet clears the plug-ins definitions as configured within the WebReceiver.")]
    [CmdletExample(ExampleName = "Clear client plugins", ExampleCommand = "$webReceiver = Get-STFWebReceiverService\r\nClear-STFWebReceiverClientPlugins -WebReceiverService $webReceiver",
        ExampleRemarks = "Clear all plug-ins from the only configured WebReceiver service.")]
    [System.Management.Automation.Cmdlet(System.Management.Automation.VerbsCommon.Clear, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    [CmdletRelatedCmdlets(typeof(AddWebReceiverClientPlugin), typeof(RemoveWebReceiverClientPlugin), typeof(SetWebReceiverClientPlugin))]
    public class ClearWebReceiverClientPlugin : SDKCmdletBase
    {
        /// <summary>
        /// Joined with "STF" in the Cmdlet attribute, this gives the command name
        /// Clear-STFWebReceiverClientPlugin.
        /// </summary>
        private const string Noun = "WebReceiverClientPlugin";

        /// <summary>
        /// The parameter is mandatory and bound from the pipeline, so each piped service is cleared
        /// in its own ProcessRecord call; ValidateNotNull rejects a null before ProcessRecord runs.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "WebReceiver service to clear of client plug-ins")]
        [System.Management.Automation.ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Check user approval
                if (!ShouldProcess(WebReceiverService.ToString()))
                    return;

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord: {1}", CmdletName, WebReceiverService));

                // Only the in-memory list is cleared here, and only Save makes the change lasting;
                // if Save throws, the catch below reports it.
                WebReceiverService.WebReceiver.ClientSettings.Plugins.Clear();
                WebReceiverService.Save();

                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Completed", CmdletName));
            }
            catch (Exception ex)
            {
                // The exception is logged under the client plug-ins category and then written as a
                // PowerShell error, with the exception's type name as the error id.
                LogException(ex, CmdletConstants.ClientPlugins, CmdletConstants.StoreFrontCategory, true);
                WriteError(new System.Management.Automation.ErrorRecord(ex, ex.GetType().FullName,
                                                                         System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
