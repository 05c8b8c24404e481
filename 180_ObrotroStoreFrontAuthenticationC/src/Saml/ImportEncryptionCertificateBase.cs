/*
 * Import-STFCloudSamlEncryptionCertificate: ImportCertificateBase loads and stores the
 * certificate, and this class adds the resulting id to the cloud service provider's encryption
 * certificates and marks it as the current one. The export command then finds this certificate
 * through EncryptionCertificates.Id.
 */
using System.Management.Automation;
using Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Import the encryption certificate to be used by the cloud hosted SAML Service Provider",
        "Import, for the specified authentication service, the encryption certificate to be used by the cloud hosted SAML Service Provider")]
    [CmdletExample(ExampleName = "Import the encryption certificate to be used by the cloud hosted SAML Service Provider, when a password is not required.",
                   ExampleCommand = @"$authentication = Get-STFAuthenticationService
Import-STFCloudSamlEncryptionCertificate -AuthenticationService $authentication -FilePath C:\windows\temp\EncryptionCertificate.pfx",
                      ExampleRemarks = "Import the encryption certificate to be used by the cloud hosted SAML Service Provider, when no password is required for the private key.")]
    [System.Management.Automation.Cmdlet(VerbsData.Import, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = System.Management.Automation.ConfirmImpact.Medium)]
    public class ImportEncryptionCertificateBase : ImportCertificateBase
    {
        private const string Noun = "CloudSamlEncryptionCertificate";

        protected override void SetCertificateById(string id)
        {
            var saml = AuthenticationService.GetCloudServiceProviderSettings();
            // GetCloudServiceProviderSettings throws when the SAML service provider settings are
            // missing, so nothing is added in that case.
            saml.EncryptionCertificates.Add(new Certificate(id));
            // Each import adds another entry, and only the id set here is the one the export
            // command uses.
            saml.EncryptionCertificates.Id = id;
        }
    }
}
