/*
 * Import cmdlet whose SetCertificateById makes the imported certificate the service provider's
 * current encryption certificate. ImportCertificateBase does the file reading, the registration
 * and the save.
 */
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Import the encryption certificate to be used by the SAML Service Provider", "Import, for the specified authentication service, the encryption certificate to be used by SAML Service Provider")]
    [CmdletExample(ExampleName = "Import the encryption certificate to be used by the SAML Service Provider, when a password is not required.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nImport-STFSamlEncryptionCertificate -AuthenticationService $authentication -FilePath C:\\windows\\temp\\EncryptionCertificate.pfx",
        ExampleRemarks = "Import the encryption certificate to be used by the SAML Service Provider, when no password is required for the private key.")]
    [Cmdlet(VerbsData.Import, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class ImportEncryptionCertificateBase : ImportCertificateBase
    {
        /// <summary>
        /// Gives the command name Import-STFSamlEncryptionCertificate.
        /// </summary>
        private const string Noun = "SamlEncryptionCertificate";

        protected override void SetCertificateById(string id)
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();
            // The new entry is added to EncryptionCertificates, and Id then points at it. Earlier
            // entries stay in the collection, and Id decides which one
            // Export-STFSamlEncryptionCertificate uses.
            serviceProvider.EncryptionCertificates.Add(new Certificate(id));
            serviceProvider.EncryptionCertificates.Id = id;
        }
    }
}
