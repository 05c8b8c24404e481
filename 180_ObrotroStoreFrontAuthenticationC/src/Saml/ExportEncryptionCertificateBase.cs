/*
 * Export-STFCloudSamlEncryptionCertificate: supplies the certificate that ExportCertificateBase
 * writes to disk. It takes the cloud service provider settings, reads the id stored in
 * EncryptionCertificates.Id and resolves that id to a store certificate through
 * GetCertificateFromId.
 */
using System;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Export the encryption certificate to be used by a cloud hosted SAML Identity Providers",
        "Export, from the specified authentication service, the encryption certificate to be used by a cloud hosted SAML Identity Providers")]
    [CmdletExample(ExampleName = "Export the encryption certificate to be used by the cloud hosted SAML IdentityProvider.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Export-STFCloudSamlEncryptionCertificate -AuthenticationService $authentication -FilePath C:\windows\temp\EncryptionCertificate.cer",
                      ExampleRemarks = "Export the encryption certificate to be used by the cloud hosted SAML Identity Provider.")]
    [System.Management.Automation.Cmdlet(VerbsData.Export, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Low)]
    public class ExportEncryptionCertificateBase : ExportCertificateBase
    {
        /// <summary>
        /// With the "STF" prefix this becomes Export-STFCloudSamlEncryptionCertificate, the same
        /// noun as the matching import command.
        /// </summary>
        private const string Noun = "CloudSamlEncryptionCertificate";

        protected override X509Certificate2 GetCertificate()
        {
            var saml = AuthenticationService.GetCloudServiceProviderSettings();

            // EncryptionCertificates.Id is the id marked as current. The import command sets it
            // after adding a new entry.
            var encryptionCertificateId = saml.EncryptionCertificates.Id;

            // A null or empty id means no certificate has been marked, so the method throws
            // instead of looking up a blank id.
            if (string.IsNullOrEmpty(encryptionCertificateId))
            {
                throw new Exception("There is no encryption certificate marked for export.");
            }

            return AuthenticationService.GetCertificateFromId(encryptionCertificateId);
        }
    }
}
