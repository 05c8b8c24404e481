/*
 * Creates a self-signed certificate for a cloud hosted SAML Identity Provider, writes it to disk
 * as a PFX file and emits it to the pipeline. Unlike the NewCertificateBase cmdlets, it takes no
 * authentication service and changes no configuration. The certificate is created, exported and
 * returned within a single ProcessRecord call.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    [CmdletDescription("Create a new signing certificate to be used by a cloud hosted SAML Identity Provider", "Create a new signing certificate that is suitable to be used by a cloud hosted SAML Identity Provider.")]
    [CmdletExample(ExampleName = "Create a new signing certificate to be used by a cloud hosted SAML Identity Provider.",
        ExampleCommand = "$exported = New-STFCloudSamlIdPCertificate -SubjectName 'Identity Provider Signing' -Path 'c:\\temp\\exported.pfx' -Password 'obrotro'",
        ExampleRemarks = "Create a new signing certificate, with subject name 'Identity Provider Signing', to be used by a cloud hosted SAML Identity Provider in the specified authentication service, exported to the specified path with the specified password protecting the private key.")]
    [Cmdlet(VerbsCommon.New, "STFCloudSamlIdPCertificate", SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof (System.Security.Cryptography.X509Certificates.X509Certificate2))]
    public class NewIdPCertificate : SDKCmdletBase
    {
        private const string Noun = "CloudSamlIdPCertificate";


        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The certificate subject name.")]
        [ValidateNotNullOrEmpty]
        public string SubjectName { get; set; }


        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The file path of the exported certificate.")]
        [ValidateNotNullOrEmpty]
        public string FilePath { get; set; }


        /// <summary>
        /// Optional; a null or empty value exports the PFX without a password argument.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The optional password to use to protect the private key.")]
        public string Password { get; set; }


        protected override void ProcessRecord()
        {
            try
            {
                var certificate = new CertificateManagement().CreateSelfSignedCertificate(SubjectName);
                // An empty password is treated like no password and selects the one-argument
                // Export overload. File.WriteAllBytes creates the file at FilePath or overwrites
                // an existing one.
                File.WriteAllBytes(FilePath, String.IsNullOrEmpty(Password) ? certificate.Export(X509ContentType.Pfx) : certificate.Export(X509ContentType.Pfx, Password));
                // Runs only after the file has been written, so a failed write yields an error
                // record and no output object.
                WriteObject(certificate);
            }
            catch (Exception ex)
            {
                // Logged under its own SamlNewIdPCertificate code rather than the shared
                // SamlNewCertificate one; the error is non-terminating.
                LogException(ex, CmdletConstants.SamlNewIdPCertificate, CmdletConstants.StoreFrontCategory);
                WriteError(new ErrorRecord(ex, ex.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
