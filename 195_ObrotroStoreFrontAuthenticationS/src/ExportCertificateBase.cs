/*
 * Shared base for cmdlets that write a SAML certificate to a file. A subclass chooses the
 * certificate in GetCertificate and ProcessRecord exports it. X509ContentType.Cert writes only the
 * public certificate, never the private key.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    public abstract class ExportCertificateBase : SDKCmdletBase
    {
        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication service from which to export the certificate.")]
        [ValidateNotNull]
        public Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the file to export to.")]
        [ValidateNotNullOrEmpty]
        public string FilePath { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // GetCertificate runs before WriteAllBytes is called, so a missing setting or
                // certificate fails without creating the file.
                File.WriteAllBytes(FilePath, GetCertificate().Export(X509ContentType.Cert));
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as a non-terminating error, so the cmdlet
                // goes on with the next pipeline input instead of stopping.
                LogException(e, CmdletConstants.ExportCertificate, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Subclasses throw here when the setting they need is missing, and the exception reaches
        /// the catch in ProcessRecord.
        /// </summary>
        protected abstract X509Certificate2 GetCertificate();
    }
}
