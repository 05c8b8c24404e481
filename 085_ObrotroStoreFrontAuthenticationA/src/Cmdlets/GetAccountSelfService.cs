/*
 * Implements a PowerShell get cmdlet that reads the account self-service configuration of each
 * authentication service it receives, either from the parameter or from the pipeline.
 * ProcessRecord runs once for each service and looks up two explicit authentication settings. It
 * then writes one summary object that combines values from both settings. Failures become
 * non-terminating errors, so the rest of the pipeline input is still processed.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.DeliveryServices.Logging;
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.StoreFront.Authentication.AccountSelfService.Properties;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
namespace Obrotro.StoreFront.Authentication.AccountSelfService.Cmdlets
{
    /// <summary>
    /// <para type="synopsis">
    /// Gets the Account self-service configuration from the Authentication service.
    /// </para>
    /// <para type="description">
    /// Gets the Account self-service configuration from the Authentication service.
    /// </para>
    /// </summary>
    [CmdletDescription("Gets the Account self-service configuration", "Gets the Account self-service configuration from the Authentication service.")]
    [CmdletExample(ExampleName = "Get Account self-service settings",
        ExampleCommand = "\r\n$auth = Get-STFAuthenticationService\r\nGet-STFAccountSelfService -AuthenticationService $auth",
        ExampleRemarks = "Get the Account self-service details for the only configured Authentication service.")]
    [Cmdlet(VerbsCommon.Get, "STFAccountSelfService"
     , SupportsShouldProcess = false
     , ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(AccountSelfServiceSummary))]
    [CmdletRelatedCmdlets(typeof(SetAccountSelfService), ExternalCmdlets = new[] { "Get-STFPasswordManagerAccountSelfService", "Set-STFPasswordManagerAccountSelfService" })]
    public class GetAccountSelfService : SDKInstallCmdletBase
    {        
        private const string Noun = "AccountSelfService";

        /// <summary>
        /// <para type="description">
        /// The Authentication service for which account self-service settings will be supplied.
        /// </para>
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication service for which account self-service settings will be supplied")]
        [Alias("InputObject")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The factory name is held in ExplicitAuthentication and the policy flags are held
                // in ExplicitBL, so both settings must exist. If either one is missing, this
                // record ends with the same not-found message.
                ExplicitAuthentication explicitAuthentication = AuthenticationService.AuthenticationSettings.GetAuthenticationSetting<ExplicitAuthentication>();
                if (explicitAuthentication == null)
                {
                    throw new Exception(@Resources.ExplictConfigurationNotFound);
                }
                ExplicitBL explictBL = AuthenticationService.AuthenticationSettings.GetAuthenticationSetting<ExplicitBL>();
                if (explictBL == null)
                {
                    throw new Exception(@Resources.ExplictConfigurationNotFound);
                }
                // The summary takes the factory name, which is an empty string after
                // Set-STFAccountSelfService -DefaultManagerFactory. It also takes the reset and
                // unlock flags from the account management policy, and the user password change
                // flag directly from ExplicitBL.
                WriteObject(new AccountSelfServiceSummary(explicitAuthentication.AccountManagerFactoryName, explictBL.AccountManagementPolicy.AllowResetPassword, explictBL.AccountManagementPolicy.AllowUnlockAccount, explictBL.AllowUserPasswordChange));
            }
            catch (Exception ex)
            {
                // The exception is logged under the module's category and event constants, then
                // reported with its full type name as the error id. WriteError does not stop the
                // pipeline, so the next service is still read.
                LogException(ex, CmdletConstants.AccountSelfService, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
