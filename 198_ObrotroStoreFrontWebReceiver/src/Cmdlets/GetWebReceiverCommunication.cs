/*
 * Writes the communication settings stored in a WebReceiver service's server settings. The service
 * comes in as a mandatory, non-null parameter, by position or from the pipeline. Each bound
 * service yields one output object, taken from WebReceiver.ServerSettings.Communication, and the
 * read changes nothing. Unlike the shortcuts and resources getters, failures are logged without a
 * trace line and reported under the NotSpecified category.
 */
using System;
using System.Management.Automation;
using System.Threading;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    /// <summary>
    /// Gets the WebReceiver communication setting.
    /// </summary>
    [CmdletDescription(
        "Get the WebReceiver communication settings",
        "Get the WebReceiver communication settings.")]
    [CmdletExample(
        ExampleName = "Get communication settings",
        ExampleCommand = @"
$webReceiver = Get-STFWebReceiverService ""/Obrotro/StoreWeb""
Get-STFWebReceiverCommunication $webReceiver",
        ExampleRemarks = "Get the WebReceiver communication settings for /Obrotro/StoreWeb.",
        ExampleOutput = @"Attempts              : 1
Timeout               : 00:03:00
Proxy                 : Enabled     : True
                        ProcessName : Fiddler
                        Port        : 8888
Loopback              : Off
LoopbackPortUsingHttp : 80")]
    [CmdletAttribute(VerbsCommon.Get, "STFWebReceiverCommunication", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverCommunication))]
    [OutputType(typeof(Communication))]
    public class GetWebReceiverCommunication : SDKCmdletBase
    {
        private const string Noun = "WebReceiverCommunication";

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
                // A null WebReceiver or ServerSettings makes this chain throw. The catch then
                // reports it rather than letting the cmdlet terminate.
                WriteObject(WebReceiverService.WebReceiver.ServerSettings.Communication);
            }
            catch (Exception ex)
            {
                // WriteError keeps the error non-terminating. The exception's full type name
                // becomes the error id, and no target object is attached.
                LogException(ex, 5, 2855, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
