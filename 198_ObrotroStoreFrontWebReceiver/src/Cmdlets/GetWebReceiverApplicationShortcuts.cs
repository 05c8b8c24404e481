/*
 * Writes the application-shortcut settings held in the server settings of a given WebReceiver
 * service. The service object arrives as a mandatory parameter, by position or from the pipeline,
 * and validation rejects null before ProcessRecord runs. ProcessRecord reads
 * WebReceiver.ServerSettings.ApplicationShortcuts from that object and writes it; nothing is
 * changed or saved. ProcessRecord runs once per piped service, so several services produce several
 * outputs.
 */
using System;
using System.Management.Automation;

using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the WebReceiver application shortcuts.
    /// </summary>
    [CmdletDescription(
        "Get the WebReceiver application shortcuts",
        "Get the WebReceiver application shortcuts.")]
    [CmdletExample(
        ExampleName = "Get WebReceiver Application Shortcuts",
        ExampleCommand = @"$receiver = Get-STFWebReceiverService
Get-STFWebReceiverApplicationShortcuts -WebReceiverService $receiver",
        ExampleRemarks = "Get the WebReceiver application shortcuts of the only configured WebReceiver.",
        ExampleOutput = @"PromptForUntrustedShortcuts : True
TrustedUrls                 : {http://mycompany.com/}
GatewayUrls                 : {https://mycompanygateway.com/}")]
    [CmdletAttribute(
        VerbsCommon.Get, "STFWebReceiverApplicationShortcuts", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverApplicationShortcuts))]
    [OutputType(typeof(AppShortcutsServer))]
    public class GetWebReceiverApplicationShortcuts : SDKInstallCmdletBase
    {
        private const string Noun = "WebReceiverApplicationShortcuts";

        #region Service

        /// <summary>
        /// Service
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        #endregion

        /// <summary>
        /// Gets the configuration.
        /// </summary>
        protected override void ProcessRecord()
        {
            try
            {
                // If WebReceiver or ServerSettings is null, the chained access throws a
                // NullReferenceException, which the catch below turns into a non-terminating
                // error.
                WriteObject(WebReceiverService.WebReceiver.ServerSettings.ApplicationShortcuts);
            }
            catch (Exception ex)
            {
                // Errors are logged, traced and written with category ObjectNotFound, so a failure
                // for one piped service does not stop the rest.
                LogException(ex, 1, 2855, false);
                TraceLine(String.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
