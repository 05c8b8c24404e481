/*
 * Shared body of the cmdlets that create a new SAML certificate for an authentication service.
 * ProcessRecord creates a self-signed certificate, imports it into the service, hands the returned
 * identifier to the subclass's SetCertificateById, and then saves, so a subclass only decides
 * which setting holds the identifier.
 */
using System;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    public abstract class NewCertificateBase : SDKCmdletBase
    {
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
                var certificate = new CertificateManagement().CreateSelfSignedCertificate(SubjectName);
                string id = AuthenticationService.ImportCertificate(certificate);
                // Must run before Save so that the reference set by the subclass is persisted with
                // the imported certificate.
                SetCertificateById(id);
                AuthenticationService.Save();
            }
            catch (Exception ex)
            {
                // Both subclasses log under the SamlNewCertificate code; the error is
                // non-terminating, so later pipeline input is still processed.
                LogException(ex, CmdletConstants.SamlNewCertificate, CmdletConstants.StoreFrontCategory);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }


        protected abstract void SetCertificateById(string id);
    }
}
