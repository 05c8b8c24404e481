/*
 * Cmdlet that turns the service provider's RequireArtifactResolution flag on or off and saves the
 * authentication service. Turning it on is allowed only when request signing is enabled and a
 * signing certificate id is set, which is the state the signing-certificate cmdlets help produce.
 * Turning it off needs no such checks.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Configure whether the SAML Artifact Resolution protocol is required for Single Signle Sign-on", "Configure whether the SAML Artifact Resolution protocol is required for Single Signle Sign-on, for the specified authentication service")]
    [CmdletExample(ExampleName = "Require Artifact Resolution", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nSet-STFSamlRequire -AuthenticationService $authentication -Required $true",
        ExampleRemarks = "Configure the SAML Service Provider in the specified authentication service, to require the use of the Artifact Resolution protocol.")]
    [Cmdlet(VerbsCommon.Set, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetRequireArtifactResolution : SDKCmdletBase
    {
        /// <summary>
        /// Gives the command name Set-STFSamlRequireArtifactResolution.
        /// </summary>
        private const string Noun = "SamlRequireArtifactResolution";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to set the property for.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Whether or not Artifact Resolution is required.")]
        public bool Required { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Only a true value is checked, so clearing the flag needs no signing
                // prerequisites.
                if (Required)
                {
                    // Runs before the flag is set, so a refused request leaves the settings
                    // unchanged and nothing is saved.
                    VerifyArtifactResolutionCanBeRequired();
                }

                var serviceProvider = AuthenticationService.GetServiceProviderSettings();
                // The flag changes only in memory until Save below writes the authentication
                // service.
                serviceProvider.RequireArtifactResolution = Required;
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.RequireArtifactResolution, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Refuses with a separate message for each missing prerequisite, checking Enabled first
        /// and then the certificate id. GetServiceProviderSettings also makes it throw when the
        /// SAML service-provider settings are absent.
        /// </summary>
        private void VerifyArtifactResolutionCanBeRequired()
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();
            if (!serviceProvider.RequestSigning.Enabled)
            {
                throw new Exception("SAML Request Signing must be enabled, before Artifact Resolution can be required.");
            }

            if (string.IsNullOrEmpty(serviceProvider.RequestSigning.SigningCertificateId))
            {
                throw new Exception("A SAML Request Signing certificate must be configured, before Artifact Resolution can be required.");
            }
        }
    }
}
