/*
 * Base for the cmdlets that write a SAML certificate to a file. ProcessRecord asks the subclass
 * for the certificate through GetCertificate, exports it and writes the bytes to FilePath. Any
 * failure, including a subclass throwing because nothing is configured, is logged and reported as
 * a non-terminating error.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    public abstract class ExportCertificateBase : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication service from which to export the certificate.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        [System.Management.Automation.Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the file to export to.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        public string FilePath { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var certificate = this.GetCertificate();
                // X509ContentType.Cert produces the public certificate alone in DER form, without
                // the private key. This output can be handed to an identity provider.
                var data = certificate.Export(X509ContentType.Cert);
                // WriteAllBytes replaces an existing file at this path rather than adding to it.
                File.WriteAllBytes(FilePath, data);
            }
            catch (Exception e)
            {
                this.LogException(e, 12, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Implementations must return the certificate to export or throw with a message. Any throw
        /// ends up in the catch in ProcessRecord.
        /// </summary>
        protected abstract X509Certificate2 GetCertificate();
    }
}
