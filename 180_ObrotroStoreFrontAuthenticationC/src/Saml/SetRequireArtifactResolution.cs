/*
 * Turns the cloud service provider's requirement for SAML Artifact Resolution on or off, then
 * saves the authentication service. Turning it on first checks that request signing is enabled and
 * has a certificate configured; turning it off skips those checks. A failed check throws before
 * any setting changes, so nothing is saved in that case.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Configure whether the SAML Artifact Resolution protocol is required for Single Sign-on to the cloud hosted service provider", "Configure whether the SAML Artifact Resolution protocol is required for Single Sign-on, for the specified cloud hosted authentication service")]
    [CmdletExample(ExampleName = "Require Artifact Resolution",
        ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nSet-STFCloudSamlRequireArtifactResolution -AuthenticationService $authentication -Required $true",
        ExampleRemarks = "Configure the SAML Service Provider in the specified cloud hosted authentication service, to require the use of the Artifact Resolution protocol.")]
    [Cmdlet(VerbsCommon.Set, "STFCloudSamlRequireArtifactResolution", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class SetRequireArtifactResolution : SDKCmdletBase
    {
        private const string Noun = "CloudSamlRequireArtifactResolution";


        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to set the property for.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }


        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "Whether or not Artifact Resolution is required.")]
        public bool Required { get; set; }


        protected override void ProcessRecord()
        {
            try
            {
                // Only enabling is guarded; a Required value of false is always written, whatever
                // the signing state.
                if (Required)
                {
                    VerifyArtifactResolutionCanBeRequired();
                }

                AuthenticationService.GetCloudServiceProviderSettings().RequireArtifactResolution = Required;
                AuthenticationService.Save();
            }
            catch (Exception ex)
            {
                LogException(ex, CmdletConstants.SamlRequireArtifactResolution, CmdletConstants.StoreFrontCategory);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }


        /// <summary>
        /// Checks two rules in order: signing must be enabled, then a signing certificate id must
        /// be non-empty. The first rule that fails throws, and its message becomes the error record
        /// written by ProcessRecord.
        /// </summary>
        private void VerifyArtifactResolutionCanBeRequired()
        {
            var serviceProvider = AuthenticationService.GetCloudServiceProviderSettings();
            if (!serviceProvider.RequestSigning.Enabled)
            {
                throw new Exception("SAML Request Signing must be enabled, before Artifact Resolution can be required.");
            }

            // A null or empty id both count as missing, for example when signing was enabled but
            // no certificate has been created or imported yet.
            if (String.IsNullOrEmpty(serviceProvider.RequestSigning.SigningCertificateId))
            {
                throw new Exception("A SAML Request Signing certificate must be configured, before Artifact Resolution can be required.");
            }
        }
    }
}
