/*
 * Creates a new encryption certificate for the cloud hosted SAML Service Provider. It reuses the
 * creation, import and save steps of NewCertificateBase and decides only how the new certificate's
 * identifier is recorded.
 */
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFront.ConfigurationManager;
using System.Management.Automation;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Create a new encryption certificate to be used by the cloud hosted SAML Service Provider",
         "Create a new encryption certificate to be used by the cloud hosted SAML Service Provider, for the specified authentication service")]
    [CmdletExample(ExampleName="Create a new encryption certificate to be used by the cloud hosted SAML Service Provider.",
        ExampleCommand="$authentication = Get-STFAuthenticationService\r\nNew-STFCloudSamlEncryptionCertificate -AuthenticationService $authentication -SubjectName Encryption",
        ExampleRemarks="Create a new encryption certificate, with subject name 'Encryption', to be used by the cloud hosted SAML Service Provider in the specified authentication service.")]
    [Cmdlet(VerbsCommon.New, "STFCloudSamlEncryptionCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class NewEncryptionCertificateBase : NewCertificateBase
    {
        private const string Noun = "CloudSamlEncryptionCertificate";


        /// <summary>
        /// Appends a Certificate entry for the identifier, then sets the collection's Id to the
        /// same value. Earlier entries stay in the collection, so repeated runs accumulate
        /// certificates while Id points at the newest one.
        /// </summary>
        protected override void SetCertificateById(string id)
        {
            ServiceProvider serviceProvider = AuthenticationService.GetCloudServiceProviderSettings();
            serviceProvider.EncryptionCertificates.Add(new Certificate(id));
            serviceProvider.EncryptionCertificates.Id = id;
        }
    }
}
