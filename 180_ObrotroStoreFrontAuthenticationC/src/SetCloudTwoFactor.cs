/*
 * Sets the two-factor flag in an authentication service's cloud settings and switches the
 * ExplicitForms protocol choice to the opposite state, then saves both changes. When the service
 * has no protocol named ExplicitForms, only the two-factor flag changes. Save is called once after
 * both updates. Exceptions are logged and written as non-terminating errors.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Set whether two-factor authentication is enabled for Obrotro Cloud authentication.", "Set whether two-factor authentication is enabled for Obrotro Cloud authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Set whether two-factor authentication is enabled or not.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Set-STFCloudTwoFactor -AuthenticationService $authentication -Enabled $true",
                      ExampleRemarks = "Set two-factor authentication to be enabled for Obrotro Cloud authentication, for the specified authentication service.")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class SetCloudTwoFactor : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        private const string Noun = "CloudTwoFactor";
        /// <summary>
        /// Protocol names are matched against this with an ordinal, case-sensitive comparison, so
        /// "explicitforms" would not match.
        /// </summary>
        private const string ExplicitFormsProtocolName = "ExplicitForms";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to set the enabled property.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// A plain bool, so the value must be passed explicitly, as in -Enabled $true.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Enable or disable two-factor authentication.")]
        public bool Enabled { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // A missing cloud settings entry throws here, before the protocol choices are
                // touched.
                AuthenticationService.GetCloudAuthenticationSettings().TwoFactor.Enabled = this.Enabled;

                // The first protocol choice named ExplicitForms is used; any later choice with the
                // same name is left unchanged.
                var forms = AuthenticationService.Authentication.ProtocolChoices.FirstOrDefault(protocol => protocol.Name.Equals(ExplicitFormsProtocolName));
                if (forms != null)
                {
                    // The two settings are kept opposite. For example, -Enabled $true turns
                    // two-factor on and the forms protocol off, and -Enabled $false reverses both.
                    forms.Enabled = !this.Enabled;
                }

                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 2, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
