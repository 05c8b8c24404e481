/*
 * Creates a new request signing certificate for the cloud hosted SAML Service Provider.
 * NewCertificateBase handles creation, import and save, and this class records the identifier in
 * the request signing settings.
 */
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using System.Management.Automation;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Create a new request signing certificate to be used by the cloud hosted SAML Service Provider",
         "Create a new request signing certificate to be used by the cloud hosted SAML Service Provider, fpr the specified authentication service")]
    [CmdletExample(ExampleName="Create a new request signing certificate to be used by the cloud hosted SAML Service Provider.",
        ExampleCommand="$authentication = Get-STFAuthenticationService\r\nNew-STFCloudSamlSigningCertificate -AuthenticationService $authentication -SubjectName Signing",
        ExampleRemarks="Create a new request signing certificate, with subject name 'Signing', to be used by the cloud hosted SAML Service Provider in the specified authentication service.")]
    [Cmdlet(VerbsCommon.New, "STFCloudSamlSigningCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.Medium)]
    public class NewSigningCertificateBase : NewCertificateBase
    {
        private const string Noun = "CloudSamlSigningCertificate";


        /// <summary>
        /// Makes the same assignment as the import signing cmdlet: the new identifier replaces any
        /// earlier one. RequestSigning.Enabled is left as it is, so signing may still need to be
        /// enabled separately.
        /// </summary>
        protected override void SetCertificateById(string id)
        {
            ServiceProvider serviceProvider = AuthenticationService.GetCloudServiceProviderSettings();
            serviceProvider.RequestSigning.SigningCertificateId = id;
        }
    }
}
