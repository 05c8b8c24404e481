/*
 * Turns on two-factor authentication in an authentication service's cloud settings and saves the
 * change. It mirrors the disable command. It sets TwoFactor.Enabled to true on the settings found
 * by GetCloudAuthenticationSettings, then calls Save. Exceptions are logged and reported as
 * non-terminating errors for the current pipeline item.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Enable two-factor for Obrotro Cloud authentication.", "Enable two-factor for Obrotro Cloud authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Enable two-factor authentication.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Enable-STFCloudTwoFactor -AuthenticationService $authentication",
                      ExampleRemarks = "Enable two-factor for Obrotro Cloud authentication, for the specified authentication service.")]
    [System.Management.Automation.Cmdlet(VerbsLifecycle.Enable, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class EnableCloudTwoFactor : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        private const string Noun = "CloudTwoFactor";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to enable two-factor Obrotro Cloud authentication.")]
        [ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // If no cloud settings exist, the lookup returns null and this assignment throws
                // into the catch. The ExplicitForms protocol choice is not changed here, unlike
                // SetCloudTwoFactor with -Enabled $true.
                AuthenticationService.GetCloudAuthenticationSettings().TwoFactor.Enabled = true;
                // Save persists the changed flag, so it must follow the assignment.
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 3, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
