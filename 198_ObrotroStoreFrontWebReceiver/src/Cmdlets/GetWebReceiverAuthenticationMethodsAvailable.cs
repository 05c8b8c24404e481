/*
 * Writes each name from WebReceiverManagement.ValidAuthenticationMethods to the pipeline as a
 * separate string. The cmdlet takes no parameters. Any exception is logged and written as a
 * non-terminating error.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.WebReceiver.Cmdlets
{
    [CmdletDescription("Get valid WebReceiver authentication methods", "Get a list of the valid methods that can be used for authentication.")]
    [CmdletExample(ExampleName = "Get authentication methods", ExampleCommand = "Get-STFWebReceiverAuthenticationMethodsAvailable",
        ExampleRemarks = "Get all of the valid WebReceiver authentication methods.",
        ExampleOutput="\r\n" + 
                      "ExplicitForms\r\n" +
                      "IntegratedWindows\r\n" +
                      "Certificate\r\n" +
                      "GallaVik")]
    [Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(string))]
    public class GetWebReceiverAuthenticationMethodsAvailable : SDKCmdletBase
    {
        /// <summary>
        /// Joined with "STF", this gives Get-STFWebReceiverAuthenticationMethodsAvailable.
        /// </summary>
        private const string Noun = "WebReceiverAuthenticationMethodsAvailable";

        protected override void ProcessRecord()
        {
            try
            {
                // ToList lets List.ForEach hand each name to WriteObject on its own, instead of
                // writing the whole collection as one object.
                WebReceiverManagement.ValidAuthenticationMethods.ToList().ForEach(WriteObject);
            }
            catch (Exception exc)
            {
                LogException(exc, CmdletConstants.WebReceiverService, CmdletConstants.StoreFrontCategory, true);
                WriteError(new ErrorRecord(exc, exc.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
