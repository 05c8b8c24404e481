/*
 * Cmdlet that creates a self-signed certificate for a SAML identity provider, writes it with its
 * private key to a PFX file and returns it to the pipeline. Unlike the service-provider cmdlets it
 * takes no authentication service. Nothing is registered in a certificate store or saved to
 * configuration, so the file and the pipeline object are its only results.
 */
using System;
using System.IO;
using System.Management.Automation;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    [CmdletDescription("Create a new signing certificate to be used by a SAML Identity Provider", "Create a new signing certificate that is suitable to be used by a SAML Identity Provider.")]
    [CmdletExample(ExampleName = "Create a new signing certificate to be used by a SAML Identity Provider.", ExampleCommand = @"$exported = New-STFSamlIdPCertificate -SubjectName 'Identity Provider Signing' -Path 'c:\temp\exported.pfx' -Password 'obrotro'",
        ExampleRemarks = @"Create a new signing certificate, with subject name 'Identity Provider Signing', to be used by a SAML Identity Provider in the specified authentication service, exported to the specified path with the specified password protecting the private key.")]
    [Cmdlet(VerbsCommon.New, "STF" + Noun, SupportsShouldProcess = false, ConfirmImpact = ConfirmImpact.None)]
    [OutputType(typeof(System.Security.Cryptography.X509Certificates.X509Certificate2))]
    public class NewIdPCertificate : SDKCmdletBase
    {
        /// <summary>
        /// Gives the command name New-STFSamlIdPCertificate.
        /// </summary>
        private const string Noun = "SamlIdPCertificate";

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The certificate subject name.")]
        [ValidateNotNullOrEmpty()]
        public string SubjectName { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The file path of the exported certificate.")]
        [ValidateNotNullOrEmpty()]
        public string FilePath { get; set; }

        /// <summary>
        /// Optional. When it is null or empty the PFX is written without a password.
        /// </summary>
        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The optional password to use to protect the private key.")]
        public string Password { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var certificateManagement = new CertificateManagement();
                var certificate = certificateManagement.CreateSelfSignedCertificate(SubjectName,null);
                // X509ContentType.Pfx includes the private key. A non-empty Password protects the
                // file, and otherwise the export has no password. WriteAllBytes overwrites any
                // existing file at FilePath.
                File.WriteAllBytes(FilePath, string.IsNullOrEmpty(Password) ? certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx) : certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, Password));
                // The certificate reaches the pipeline only after the file is written. A failed
                // write therefore produces an error record and no output object.
                WriteObject(certificate);
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.NewIdPCertificate, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }
    }
}
