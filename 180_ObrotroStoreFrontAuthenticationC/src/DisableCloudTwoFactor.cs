/*
 * Turns off two-factor authentication in an authentication service's cloud settings and saves the
 * change. ProcessRecord runs once for each service that is passed in or piped. It finds the cloud
 * settings through GetCloudAuthenticationSettings, clears TwoFactor.Enabled and then calls Save.
 * Any exception is logged and written as a non-terminating error, so later pipeline items are
 * still processed.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Disable two-factor for Obrotro Cloud authentication.", "Disable two-factor for Obrotro Cloud authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Disable two-factor authentication.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Disable-STFCloudTwoFactor -AuthenticationService $authentication",
                      ExampleRemarks = "Disable two-factor for Obrotro Cloud authentication, for the specified authentication service.")]
    [System.Management.Automation.Cmdlet(VerbsLifecycle.Disable, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class DisableCloudTwoFactor : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// Joined with the "STF" prefix in the Cmdlet attribute, this produces the command name
        /// Disable-STFCloudTwoFactor.
        /// </summary>
        private const string Noun = "CloudTwoFactor";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to disable two-factor Obrotro Cloud authentication.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // GetCloudAuthenticationSettings returns null when the service holds no
                // CloudAuthenticationModel, so this line throws and Save is never reached. The
                // ExplicitForms protocol is left as it is, which differs from SetCloudTwoFactor.
                AuthenticationService.GetCloudAuthenticationSettings().TwoFactor.Enabled = false;
                // Save runs only after the flag has been cleared, so a failure before this point
                // leaves the stored configuration unchanged.
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 4, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
