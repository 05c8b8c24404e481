/*
 * Export-STFCloudSamlSigningCertificate: supplies the request signing certificate that
 * ExportCertificateBase writes to a file. It reads the cloud service provider settings, requires
 * request signing to be set up, and resolves RequestSigning.SigningCertificateId through
 * GetCertificateFromId.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Export the request signing certificate to be used by the cloud hosted SAML Identity Providers",
        "Export, from the specified authentication service, the request signing certificate to be used by the cloud hosted SAML Identity Providers")]
    [CmdletExample(ExampleName = "Export the request signing certificate to be used by the cloud hosted SAML IdentityProvider.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Export-STFCloudSamlSigningCertificate -AuthenticationService $authentication -FilePath C:\windows\temp\SigningCertificate.cer",
                      ExampleRemarks = "Export the signing certificate to be used by the SAML IdentityProvider.")]
    [System.Management.Automation.Cmdlet(VerbsData.Export, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    public class ExportSigningCertificateBase : ExportCertificateBase
    {
        /// <summary>
        /// Joined with "STF" in the Cmdlet attribute, this produces
        /// Export-STFCloudSamlSigningCertificate.
        /// </summary>
        private const string Noun = "CloudSamlSigningCertificate";

        protected override X509Certificate2 GetCertificate()
        {
            var saml = AuthenticationService.GetCloudServiceProviderSettings();

            // The same message is used whether signing is disabled or no certificate id is set.
            // For example, Enabled true with an empty id still throws here.
            if (!saml.RequestSigning.Enabled || string.IsNullOrEmpty(saml.RequestSigning.SigningCertificateId))
            {
                throw new Exception("SAML request signing is not enabled.");
            }

            // Unlike the encryption case, the id comes from the RequestSigning section and not
            // from a certificate collection.
            return AuthenticationService.GetCertificateFromId(saml.RequestSigning.SigningCertificateId);
        }
    }
}
