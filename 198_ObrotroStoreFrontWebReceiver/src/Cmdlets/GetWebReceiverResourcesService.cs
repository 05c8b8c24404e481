/*
 * Writes the Resources service settings stored in a WebReceiver service's server settings.
 * ProcessRecord takes the mandatory, non-null service from position one or the pipeline and writes
 * WebReceiver.ServerSettings.ResourcesService once per bound service, reading only. On failure it
 * logs the exception and writes a trace line with the cmdlet name and the full exception text. It
 * then reports a non-terminating error under ObjectNotFound.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the Resources Service.
    /// </summary>
    [CmdletDescription(
        "Get the WebReceiver Resources Service settings",
        "Get the WebReceiver Resources Service settings.")]
    [CmdletExample(
        ExampleName = "Get WebReceiver Resources settings",
        ExampleCommand = @"$receiver = Get-STFWebReceiverService
Get-STFWebReceiverResourcesService -WebReceiverService $receiver",
        ExampleRemarks = "Get the WebReceiver Resources service settings of the only configured WebReceiver.",
        ExampleOutput = @"PersistentIconCacheEnabled : True
IcaFileCacheExpiry         : 90
IconSize                   : 128
ShowDesktopViewer          : True")]
    [CmdletAttribute(
        VerbsCommon.Get, "STFWebReceiverResourcesService", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverResourcesService))]
    [OutputType(typeof(ResourcesService))]
    public class GetWebReceiverResourcesService : SDKInstallCmdletBase
    {
        private const string Noun = "WebReceiverResourcesService";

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
                // A service whose WebReceiver or ServerSettings is null throws here, and the catch
                // turns that into an error record.
                WriteObject(WebReceiverService.WebReceiver.ServerSettings.ResourcesService);
            }
            catch (Exception ex)
            {
                LogException(ex, 1, 2855, false);
                // The trace line carries the exception's full string form, including its stack
                // trace. This gives more detail for diagnosis than the short error record.
                TraceLine(String.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }   
    }
}
