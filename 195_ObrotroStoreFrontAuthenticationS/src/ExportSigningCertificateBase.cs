/*
 * Export cmdlet for the request signing certificate. It reads RequestSigning.SigningCertificateId
 * from the SAML service-provider settings and resolves it to a certificate, which
 * ExportCertificateBase writes to FilePath.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Export the request signing certificate to be used by SAML Identity Providers", "Export, from the specified authentication service, the request signing certificate to be used by SAML Identity Providers")]
    [CmdletExample(ExampleName = "Export the request signing certificate to be used by the SAML IdentityProvider.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nExport-STFSamlSigningCertificate -AuthenticationService $authentication -FilePath C:\\windows\\temp\\SigningCertificate.cer",
        ExampleRemarks = "Export the signing certificate to be used by the SAML IdentityProvider.")]
    [Cmdlet(VerbsData.Export, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class ExportSigningCertificateBase : ExportCertificateBase
    {
        /// <summary>
        /// Together with the STF prefix and the Export verb, this gives the command name
        /// Export-STFSamlSigningCertificate.
        /// </summary>
        private const string Noun = "SamlSigningCertificate";

        protected override X509Certificate2 GetCertificate()
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();

            // Both conditions give the same message. A certificate id that is set is still not
            // exported while Enabled is false, and Enabled with an empty id is refused as well.
            if (!serviceProvider.RequestSigning.Enabled || string.IsNullOrEmpty(serviceProvider.RequestSigning.SigningCertificateId))
            {
                throw new Exception("SAML request signing is not enabled.");
            }

            return AuthenticationService.GetCertificateFromId(serviceProvider.RequestSigning.SigningCertificateId);
        }
    }
}
