/*
 * Replaces the identity service configuration in an authentication service's cloud settings and
 * saves it. For each piped service, ProcessRecord assigns the supplied IdentityServiceModel to the
 * IdentityService member of the settings found by GetCloudAuthenticationSettings, then calls Save.
 * The usual input is the object from Get-STFCloudIdentityServiceConfiguration, possibly edited.
 * Failures are logged and reported as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Set the identity service configuration.", "Set the identity service configuration, for the specified authentication service")]
    [CmdletExample(ExampleName = "Set the identity service configuration.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
$idServiceConfiguration = Get-STFCloudIdentityServiceConfiguration -AuthenticationService $authentication
Set-STFCloudIdentityServiceConfiguration -AuthenticationService $authentication -IdentityServiceConfiguration $idServiceConfiguration",
                      ExampleRemarks = "Set the identity service configuration for Obrotro Cloud authentication, for the specified authentication service.")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class SetCloudIdentityServiceConfiguration : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// With the "STF" prefix this gives Set-STFCloudIdentityServiceConfiguration, which pairs
        /// with the Get command of the same noun.
        /// </summary>
        private const string Noun = "CloudIdentityServiceConfiguration";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to set the identity service configuration.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Mandatory and bound by position 1, so it can follow the service without a parameter
        /// name.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The identity service configuration.")]
        public Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model.IdentityServiceModel IdentityServiceConfiguration { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // The whole IdentityService member is replaced, not merged, so every field must be
                // set on the object passed in. If no cloud settings exist, this throws before
                // Save.
                AuthenticationService.GetCloudAuthenticationSettings().IdentityService = IdentityServiceConfiguration;
                // Save runs only after a successful assignment, so a failed lookup leaves the
                // stored configuration untouched.
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 8, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
