/*
 * Replaces the whole two-factor configuration in an authentication service's cloud settings and
 * saves it. For each piped service, ProcessRecord assigns the supplied TwoFactorModel to the
 * TwoFactor member of the settings found by GetCloudAuthenticationSettings, then calls Save. The
 * example takes the object from Get-STFCloudTwoFactorConfiguration and passes it back. Errors are
 * logged and reported as non-terminating.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Set the configuration for two-factor authentication.", "Set the configuration for two-factor authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Set the configuration for two-factor authentication.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
$twoFactorConfiguration = Get-STFCloudTwoFactorConfiguration -AuthenticationService $authentication
Set-STFCloudTwoFactorConfiguration -AuthenticationService $authentication -TwoFactorConfiguration $twoFactorConfiguration",
                      ExampleRemarks = "Set the configuration for two-factor authentication, for the specified authentication service.")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class SetCloudTwoFactorConfiguration : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// With the "STF" prefix this becomes Set-STFCloudTwoFactorConfiguration, which pairs with
        /// the Get command of the same noun.
        /// </summary>
        private const string Noun = "CloudTwoFactorConfiguration";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to set the enabled propertytwo factor configuration.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Mandatory and bound by position 1, after the service. Its Enabled field replaces the
        /// current two-factor flag as well.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The two-factor authentication configuration to set.")]
        public Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model.TwoFactorModel TwoFactorConfiguration { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Every field is replaced at once, including Enabled, so Enable-STFCloudTwoFactor
                // is effectively overridden by whatever the object holds. Unlike
                // SetCloudTwoFactor, the ExplicitForms protocol is not changed.
                AuthenticationService.GetCloudAuthenticationSettings().TwoFactor = TwoFactorConfiguration;
                // Save is called only after the assignment succeeds, so missing cloud settings
                // leave the stored configuration as it was.
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 6, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
