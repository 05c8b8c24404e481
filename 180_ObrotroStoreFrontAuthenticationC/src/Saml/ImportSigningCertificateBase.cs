/*
 * Imports a request signing certificate for the cloud hosted SAML Service Provider as a PowerShell
 * cmdlet, built on ImportCertificateBase. This class supplies only the SetCertificateById
 * override, which decides where the identifier of an imported certificate is recorded: as the
 * signing certificate in the service provider settings of the given authentication service.
 */
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Import the request signing certificate to be used by the cloud hosted SAML Service Provider",
         "Import, for the specified authentication service, the request signing certificate to be used by the cloud hosted SAML Service Provider")]
    [CmdletExample(ExampleName = "Import the request signing certificate to be used by the cloud hosted SAML Service Provider, when a password is not required.",
        ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nImport-STFCloudSamlSigningCertificate -AuthenticationService $authentication -FilePath C:\\windows\\temp\\EncryptionCertificate.pfx",
        ExampleRemarks = "Import the request signing certificate to be used by the cloud hosted SAML Service Provider, when no password is required for the private key.")]
    [Cmdlet(VerbsData.Import, "STFCloudSamlSigningCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class ImportSigningCertificateBase : ImportCertificateBase
    {
        private const string Noun = "CloudSamlSigningCertificate";

        /// <summary>
        /// Overwrites any earlier SigningCertificateId, so only the latest certificate is
        /// referenced for signing. It leaves RequestSigning.Enabled unchanged and does not save the
        /// authentication service itself.
        /// </summary>
        protected override void SetCertificateById(string id)
        {
            ServiceProvider serviceProvider = AuthenticationService.GetCloudServiceProviderSettings();
            serviceProvider.RequestSigning.SigningCertificateId = id;
        }
    }
}
