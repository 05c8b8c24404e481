/*
 * New-certificate cmdlet that installs a freshly created self-signed certificate as the service
 * provider's current encryption certificate. NewCertificateBase does the creation, the
 * registration and the save.
 */
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Create a new encryption certificate to be used by the SAML Service Provider", "Create a new encryption certificate to be used by SAML Service Provider, for the specified authentication service")]
    [CmdletExample(ExampleName = "Create a new encryption certificate to be used by the SAML Service Provider.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nNew-STFSamlEncryptionCertificate -AuthenticationService $authentication -SubjectName Encryption",
        ExampleRemarks = "Create a new encryption certificate, with subject name 'Encryption', to be used by the SAML Service Provider in the specified authentication service.")]
    [Cmdlet(VerbsCommon.New, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class NewEncryptionCertificateBase : NewCertificateBase
    {
        /// <summary>
        /// Gives the command name New-STFSamlEncryptionCertificate.
        /// </summary>
        private const string Noun = "SamlEncryptionCertificate";

        protected override void SetCertificateById(string id)
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();
            // Adds the record to EncryptionCertificates and makes it current through Id, the same
            // two steps that Import-STFSamlEncryptionCertificate takes. Earlier entries remain in
            // the collection.
            serviceProvider.EncryptionCertificates.Add(new Certificate(id));
            serviceProvider.EncryptionCertificates.Id = id;
        }
    }
}
