/*
 * Removes an existing Receiver for Web service by passing it to
 * WebReceiverServiceInstaller.RemoveReceiverForWebService once ShouldProcess approves. Each piped
 * service is handled in its own ProcessRecord call inside a cmdlet tracer. Failures become
 * non-terminating errors built from the RemoveWebReceiverError resource.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WebReceiver.Properties;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// ConfirmImpact High means that, with PowerShell's default ConfirmPreference of High,
    /// ShouldProcess prompts before each removal unless -Confirm:$false is given.
    /// </summary>
    [CmdletDescription("Remove a Receiver for Web service", "Removes an existing Receiver for Web service.")]
    [CmdletExample(ExampleName = "Remove Receiver for Web service", ExampleCommand = "$rfw = Get-STFWebReceiverService\r\nRemove-STFWebReceiverService -WebReceiverService $rfw",
        ExampleRemarks = "Remove the only Receiver for Web service")]
    [Cmdlet(VerbsCommon.Remove, "STF" + Noun, SupportsShouldProcess = true, ConfirmImpact = ConfirmImpact.High)]
    [CmdletRelatedCmdlets(typeof(GetWebReceiverService), typeof(AddWebReceiverService))]
    public class RemoveWebReceiverService : SDKInstallCmdletBase
    {
        /// <summary>
        /// Joined with "STF", this gives Remove-STFWebReceiverService.
        /// </summary>
        private const string Noun = "WebReceiverService";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Receiver for Web to remove")]
        [ValidateNotNull]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            // The tracer is disposed whenever ProcessRecord leaves this block, including after an
            // early return on refusal or after a caught error.
            using (CreateCmdletTracer(CmdletName))
            {
                try
                {
                    // Check user approval
                    if (!ShouldProcess(WebReceiverService.ToString()))
                        return;

                    // The installer is built from the same base-class helpers that the add cmdlet
                    // uses to create the service.
                    WebReceiverServiceInstaller installer =
                        new WebReceiverServiceInstaller(FrameworkManagement, CertificateManagement, SecurityGroupManagement, IisUtilities);
                    installer.RemoveReceiverForWebService(WebReceiverService);
                }
                catch (Exception ex)
                {
                    LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory);
                    DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                    WriteError(new ErrorRecord(
                        new Exception(string.Format(Resources.RemoveWebReceiverError, ex.Message), ex),
                        ex.GetType().FullName, ErrorCategory.NotSpecified, null));
                }
            }
        }
    }
}
