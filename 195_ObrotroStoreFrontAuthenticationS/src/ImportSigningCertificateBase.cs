/*
 * Import cmdlet whose SetCertificateById makes the imported certificate the SAML request signing
 * certificate. ImportCertificateBase does the file handling, the registration and the save.
 */
using System.Management.Automation;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Import the request signing certificate to be used by the SAML Service Provider", "Import, for the specified authentication service, the request signing certificate to be used by SAML Service Provider")]
    [CmdletExample(ExampleName = "Import the request signing certificate to be used by the SAML Service Provider, when a password is not required.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nImport-STFSamlSigningCertificate -AuthenticationService $authentication -FilePath C:\\windows\\temp\\EncryptionCertificate.pfx",
        ExampleRemarks = "Import the request signing certificate to be used by the SAML Service Provider, when no password is required for the private key.")]
    [Cmdlet(VerbsData.Import, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class ImportSigningCertificateBase : ImportCertificateBase
    {
        /// <summary>
        /// Gives the command name Import-STFSamlSigningCertificate.
        /// </summary>
        private const string Noun = "SamlSigningCertificate";

        protected override void SetCertificateById(string id)
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();
            // Only the id is replaced and RequestSigning.Enabled is left as it is. Exporting the
            // signing certificate and requiring artifact resolution still refuse while Enabled is
            // false.
            serviceProvider.RequestSigning.SigningCertificateId = id;
        }
    }
}
