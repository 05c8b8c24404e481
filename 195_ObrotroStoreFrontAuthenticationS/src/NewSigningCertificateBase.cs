/*
 * New-certificate cmdlet that installs a freshly created self-signed certificate as the SAML
 * request signing certificate. NewCertificateBase does the creation, the registration and the
 * save.
 */
using System.Management.Automation;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Create a new request signing certificate to be used by the SAML Service Provider", "Create a new request signing certificate to be used by SAML Service Provider, fpr the specified authentication service")]
    [CmdletExample(ExampleName = "Create a new request signing certificate to be used by the SAML Service Provider.", ExampleCommand = "$authentication = Get-STFAuthenticationService\r\nNew-STFSamlSigningCertificate -AuthenticationService $authentication -SubjectName Signing",
        ExampleRemarks = "Create a new request signing certificate, with subject name 'Signing', to be used by the SAML Service Provider in the specified authentication service.")]
    [Cmdlet(VerbsCommon.New, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class NewSigningCertificateBase : NewCertificateBase
    {
        /// <summary>
        /// Gives the command name New-STFSamlSigningCertificate.
        /// </summary>
        private const string Noun = "SamlSigningCertificate";

        protected override void SetCertificateById(string id)
        {
            var serviceProvider = AuthenticationService.GetServiceProviderSettings();
            // Replaces only SigningCertificateId and leaves RequestSigning.Enabled unchanged. A
            // new certificate does not by itself turn request signing on.
            serviceProvider.RequestSigning.SigningCertificateId = id;
        }
    }
}
