/*
 * Reports whether two-factor authentication is switched on in an authentication service's cloud
 * settings. For each piped service it reads TwoFactor.Enabled from the settings returned by
 * GetCloudAuthenticationSettings and writes that boolean, shown as True or False in the example.
 * The command only reads and never saves. Failures are logged and surfaced as non-terminating
 * errors.
 */
using System;
using System.Diagnostics;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Determine whether two-factor authentication is enabled for Obrotro Cloud authentication.", "Determine whether two-factor authentication is enabled for Obrotro Cloud authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Determine whether two-factor authentication is enabled or not.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Get-STFCloudTwoFactor -AuthenticationService $authentication",
                      ExampleRemarks = "Determine whether two-factor authentication is enabled for Obrotro Cloud authentication, for the specified authentication service.",
                      ExampleOutput = @"True")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    [System.Management.Automation.OutputType(typeof(BooleanSwitch))]
    public class GetCloudTwoFactor : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// This noun is shared with the Enable, Disable and Set commands, so all four appear as
        /// verbs of the same STF noun.
        /// </summary>
        private const string Noun = "CloudTwoFactor";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to get the property from.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        //// End Properties
        protected override void ProcessRecord()
        {
            try
            {
                // The value written is the stored flag itself. If the service has no cloud
                // settings, or its TwoFactor member is null, the member access throws and the
                // catch writes an error instead of a value.
                this.WriteObject(AuthenticationService.GetCloudAuthenticationSettings().TwoFactor.Enabled);
            }
            catch (Exception e)
            {
                this.LogException(e, 1, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
