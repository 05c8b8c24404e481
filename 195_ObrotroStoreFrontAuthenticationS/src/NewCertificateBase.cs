/*
 * Shared base for cmdlets that create a self-signed certificate with the subject name given in
 * SubjectName and install it as a SAML service-provider certificate. It follows the same order as
 * ImportCertificateBase: create, register through ImportCertificate, let the subclass store the
 * returned id, then save.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    public abstract class NewCertificateBase : SDKCmdletBase
    {
        protected abstract void SetCertificateById(string id);

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to create the certificate for.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The certificate subject name.")]
        [ValidateNotNullOrEmpty]
        public string SubjectName { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var certificateManager = new CertificateManagement();
                // Unlike the import path there is no file or password. CertificateManagement
                // produces the certificate from the given subject name.
                var certificate = certificateManager.CreateSelfSignedCertificate(SubjectName, null);
                // The value returned here is the GUID record id from ImportCertificate, and
                // SetCertificateById stores it.
                var thumbprint = AuthenticationService.ImportCertificate(certificate);
                SetCertificateById(thumbprint);
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.NewCertificate, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
