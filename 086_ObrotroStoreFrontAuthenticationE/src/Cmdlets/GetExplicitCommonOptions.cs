/*
 * Reads the Explicit authentication settings of an AuthenticationService and writes them to the
 * pipeline. The service arrives through the mandatory first parameter or from the pipeline.
 * ProcessRecord scans the values of its AuthenticationSettings for the first ExplicitBL entry and
 * writes that object as it is. Any failure is logged under the ExplicitAuthentication code area
 * and reported as a non-terminating error rather than stopping the pipeline. This includes a
 * service that has no ExplicitBL entry.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Explicit.Cmdlets
{
    [CmdletDescription("Get the ExplicitCommon protocol options",
        "Get the ExplicitCommon Authentication service protocol options.")]
    [CmdletExample(ExampleName = "Get ExplicitCommon protocol options",
        ExampleCommand = @"$authentication = Get-STFAuthenticationService
Get-STFExplicitCommonOptions - AuthenticationService $authentication",
        ExampleRemarks = "Get the ExplicitCommon options from the specified Authentication service",
        ExampleOutput =
            @"Authenticator               : defaultDelegatedAuthenticator
HideDomainField             : True
AllowUserPasswordChange     : Never
AllowZeroLengthPassword     : False
ShowPasswordExpiryWarning   : Windows
PasswordExpiryWarningPeriod : 10
RequireAccountSIDs          : True
DomainSelection             : {}")]
    [CmdletRelatedCmdlets(typeof(SetExplicitCommonOptions))]
    [Cmdlet(VerbsCommon.Get, "STFExplicitCommonOptions", SupportsShouldProcess = false,
            ConfirmImpact = ConfirmImpact.Low)]
    [OutputType(typeof(ExplicitBL))]
    public class GetExplicitCommonOptions : SDKCmdletBase
    {
        private const string Noun = "ExplicitCommonOptions";

        /// <summary>
        ///   The authentication service containing the authentication methods.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true,
            HelpMessage = "The Authentication service from which to get the ExplicitCommon options")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // OfType filters by runtime type, so the dictionary key the settings sit under
                // plays no part here. If several ExplicitBL values exist, the first in the
                // dictionary's enumeration order wins.
                var options = AuthenticationService.AuthenticationSettings.Values.OfType<ExplicitBL>().FirstOrDefault();
                if (options == null)
                {
                    // A service without Explicit settings lands in the catch below, so the caller
                    // gets an error record instead of no output.
                    throw new Exception("Authentication method not supported");
                }
                WriteObject(options);
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.ExplicitAuthentication, CmdletConstants.StoreFrontCategory, false);
                // The exception's full type name becomes the error id, for example
                // System.Exception for the unsupported-method case above.
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
