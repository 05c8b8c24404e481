/*
 * Writes the whole two-factor configuration object from an authentication service's cloud settings
 * to the pipeline. For each piped service it looks up the first CloudAuthenticationModel and emits
 * its TwoFactor member as a TwoFactorModel. Its fields match the example output: Enabled, Account,
 * AuthorizationToken, SmsPhoneNumber, WaitForReissue and TestMode. The object is intended to be
 * edited and passed back through Set-STFCloudTwoFactorConfiguration. Errors are logged and
 * reported as non-terminating.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Get the configuration for two-factor authentication.", "Get the configuration for two-factor authentication, for the specified authentication service")]
    [CmdletExample(ExampleName = "Get the configuration for two-factor authentication.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Get-STFCloudTwoFactorConfiguration -AuthenticationService $authentication",
                      ExampleRemarks = "Get the configuration for two-factor authentication, for the specified authentication service.",
                      ExampleOutput = @"
Enabled            : True
Account            : SmsAccountInfo
AuthorizationToken : SmsAccountAuthToken
SmsPhoneNumber     : +44123456789
WaitForReissue     : 00:00:10
TestMode           : False")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    [System.Management.Automation.OutputType(typeof(TwoFactorModel))]
    public class GetCloudTwoFactorConfiguration : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// With the "STF" prefix this becomes Get-STFCloudTwoFactorConfiguration, the name used by
        /// the Set command's example.
        /// </summary>
        private const string Noun = "CloudTwoFactorConfiguration";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to get the two-factor authentication configuration from.")]
        [ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        //// End Properties
        protected override void ProcessRecord()
        {
            try
            {
                // Only reads the configuration, so no Save is needed. A missing cloud settings
                // entry makes the property access throw into the catch.
                this.WriteObject(AuthenticationService.GetCloudAuthenticationSettings().TwoFactor);
            }
            catch (Exception e)
            {
                this.LogException(e, 5, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
