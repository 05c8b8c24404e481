/*
 * Reads the identity service configuration from an authentication service's cloud settings and
 * writes it to the pipeline. Each piped service is processed on its own.
 * GetCloudAuthenticationSettings picks the first CloudAuthenticationModel, and its IdentityService
 * member is emitted as an IdentityServiceModel. The returned object can be passed to
 * Set-STFCloudIdentityServiceConfiguration, as that command's example shows. Errors are logged and
 * written as non-terminating errors.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets
{
    [CmdletDescription("Get the identity service configuration.", "Get the identity service configuration, for the specified authentication service")]
    [CmdletExample(ExampleName = "Get the identity service configuration for the specified authentication service.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Get-STFCloudIdentityServiceConfiguration -AuthenticationService $authentication",
                      ExampleRemarks = "Get the configuration for the identity service, for the specified authentication service.",
                      ExampleOutput = @"
Location                                       TicketingServiceLocation
--------                                       ------------------------
https://identity.workspace.example/customer001 https://ticketing.workspace.example/customer001")]
    [System.Management.Automation.Cmdlet(VerbsCommon.Get, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    [System.Management.Automation.OutputType(typeof(IdentityServiceModel))]
    public class GetCloudIdentityServiceConfiguration : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        /// <summary>
        /// With the "STF" prefix this gives Get-STFCloudIdentityServiceConfiguration, the name the
        /// Set command's example relies on.
        /// </summary>
        private const string Noun = "CloudIdentityServiceConfiguration";

        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to get the property from.")]
        [ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        //// End Properties
        protected override void ProcessRecord()
        {
            try
            {
                // Nothing is saved here. When no cloud settings exist, reading IdentityService
                // from null throws, so the catch reports the error and no object is written.
                this.WriteObject(AuthenticationService.GetCloudAuthenticationSettings().IdentityService);
            }
            catch (Exception e)
            {
                this.LogException(e, 7, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }
    }
}
