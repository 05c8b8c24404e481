/*
 * Outputs the StoreProxy object from a Receiver for Web service's client settings, once for each
 * service passed or piped in. The service is not changed. Failures are logged, traced and written
 * as ObjectNotFound errors, so a bad item does not stop the rest of the pipeline.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.WebReceiver.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.DeliveryServices.Framework.Commands.Abstractions;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    [CmdletDescription("Get the WebReceiver Store Proxy options", "Get the WebReceiver Store Service Proxy client options.")]
    [CmdletExample(ExampleName = "Get WebReceiver Store Proxy client options", ExampleCommand = "$receiver = Get-STFWebReceiverService\r\nGet-STFWebReceiverStoreProxy -WebReceiverService $receiver",
                   ExampleRemarks = "Get the WebReceiver Store Service Proxy client options of the only configured WebReceiver.",
                   ExampleOutput = "SessionsProxy  : ListAvailableUrl : Sessions/ListAvailable\r\n" +
                                   "                 DisconnectUrl    : Sessions/Disconnect\r\n" +
                                   "                 LogoffUrl        : Sessions/Logoff\r\n" +
                                   "ResourcesProxy : ListUrl         : Resources/List\r\n" +
                                   "                 ResourceDetails : default\r\n" +
                                   "KeepAliveUrl   : Home/KeepAlive")]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(StoreProxy))]
    public class GetWebReceiverStoreProxy : SDKInstallCmdletBase
    {
        /// <summary>
        /// Joined with "STF", this gives the command name Get-STFWebReceiverStoreProxy.
        /// </summary>
        private const string Noun = "WebReceiverStoreProxy";

        /// <summary>
        /// Pipeline input binds here, and the InputObject alias accepts the same service under that
        /// name; ValidateNotNull rejects a null service before ProcessRecord.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [ValidateNotNull]
        [Alias("InputObject")]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // If WebReceiver or ClientSettings is null on the given service, this throws a
                // NullReferenceException, which the catch reports as an error record.
                WriteObject(WebReceiverService.WebReceiver.ClientSettings.StoreProxy);
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory);
                DSCmdletBase.TraceLine(string.Format("{0}::ProcessRecord Exception {1}", CmdletName, ex));
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.ObjectNotFound, null));
            }
        }
    }
}
