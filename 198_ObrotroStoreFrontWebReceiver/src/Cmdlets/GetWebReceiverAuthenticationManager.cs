/*
 * Outputs the authentication manager options held in a Receiver for Web service's client settings,
 * once for each service passed or piped in. The object is written as read from the service, and
 * nothing is changed. Any failure while reading it is logged, traced and reported as an
 * ObjectNotFound error, so the rest of the pipeline continues.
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
    [CmdletDescription("Get the WebReceiver Authentication Manager options", "Get the WebReceiver Authentication Manager client options.")]
    [CmdletExample(ExampleName = "Get WebReceiver Authentication options", ExampleCommand = "$receiver = Get-STFWebReceiverService\r\nGet-STFWebReceiverAuthenticationManager -WebReceiverService $receiver",
                   ExampleRemarks = "Get the WebReceiver Authentication Manager options of the only configured WebReceiver.",
                   ExampleOutput = "GetUserNameUrl       : Authentication/GetUserName\r\n" +
                                   "LogoffUrl            : Authentication/Logoff\r\n" +
                                   "ChangeCredentialsUrl : ExplicitAuth/GetChangeCredentialForm\r\n" +
                                   "LoginFormTimeout     : 5")]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(AuthManager))]
    [CmdletRelatedCmdlets(typeof(SetWebReceiverAuthenticationManager))]
    public class GetWebReceiverAuthenticationManager : SDKInstallCmdletBase
    {
        /// <summary>
        /// Joined with "STF", this gives the command name Get-STFWebReceiverAuthenticationManager.
        /// </summary>
        private const string Noun = "WebReceiverAuthenticationManager";

        /// <summary>
        /// Pipeline input binds here, and the InputObject alias lets callers pass the same service
        /// under that name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The WebReceiver service.")]
        [ValidateNotNull]
        [Alias("InputObject")]
        public WebReceiverService WebReceiverService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // If the service's WebReceiver or ClientSettings is null, this line throws a
                // NullReferenceException, which the catch turns into the error record.
                WriteObject(WebReceiverService.WebReceiver.ClientSettings.AuthManager);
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
