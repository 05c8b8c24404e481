/*
 * Export cmdlet for the service provider's current encryption certificate. It reads
 * EncryptionCertificates.Id from the SAML service-provider settings and resolves it to a
 * certificate, which ExportCertificateBase writes to FilePath.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Export the encryption certificate to be used by SAML Identity Providers", "Export, from the specified authentication service, the encryption certificate to be used by SAML Identity Providers")]
    [CmdletExample(ExampleName = "Export the encryption certificate to be used by the SAML IdentityProvider.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nExport-STFSamlEncryptionCertificate -AuthenticationService $authentication -FilePath C:\\windows\\temp\\EncryptionCertificate.cer",
        ExampleRemarks = "Export the encryption certificate to be used by the SAML Identity Provider.")]
    [Cmdlet(VerbsData.Export, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Low)]
    public class ExportEncryptionCertificateBase : ExportCertificateBase
    {
        /// <summary>
        /// Together with the STF prefix and the Export verb in the Cmdlet attribute, this gives the
        /// command name Export-STFSamlEncryptionCertificate.
        /// </summary>
        private const string Noun = "SamlEncryptionCertificate";

        protected override X509Certificate2 GetCertificate()
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();

            // Id marks which entry of EncryptionCertificates is current. The import and
            // new-certificate cmdlets set it, and while it is null or empty there is nothing to
            // export.
            if (string.IsNullOrEmpty(serviceProvider.EncryptionCertificates.Id))
            {
                throw new Exception("There is no encryption certificate marked for export.");
            }

            return AuthenticationService.GetCertificateFromId(serviceProvider.EncryptionCertificates.Id);
        }
    }
}
