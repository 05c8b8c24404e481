/*
 * Base for the cmdlets that load a SAML certificate with its private key from a file and attach it
 * to an authentication service. ProcessRecord reads the certificate, imports it through
 * ImportCertificate, lets the subclass point its SAML settings at the new id with
 * SetCertificateById, and finally saves the service. Exceptions are logged and written as
 * non-terminating errors.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    public abstract class ImportCertificateBase : Obrotro.StoreFront.ConfigurationManager.SDKCmdletBase
    {
        [System.Management.Automation.Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to import the certificate into.")]
        [System.Management.Automation.ValidateNotNull]
        public Obrotro.StoreFront.Model.Authentication.AuthenticationService AuthenticationService { get; set; }

        [System.Management.Automation.Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the file to export to.")]
        [System.Management.Automation.ValidateNotNullOrEmpty]
        public string FilePath { get; set; }

        /// <summary>
        /// An empty or missing password loads the file without one; any other value is passed to
        /// the X509Certificate2 constructor.
        /// </summary>
        [System.Management.Automation.Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The password, optionally required to access the private key.")]
        public string Password { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                var certificate = this.ReadCertificate();

                // The certificate is added to the store and to the in-memory Certificates list
                // before the subclass runs. If a later step throws, the store keeps the
                // certificate but Save is not reached.
                var id = AuthenticationService.ImportCertificate(certificate);

                SetCertificateById(id);

                // Save comes last so the Certificates entry and the subclass's changes to the SAML
                // settings are persisted together.
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                this.LogException(e, 13, 2873);
                this.WriteError(new System.Management.Automation.ErrorRecord(e, e.GetType().FullName, System.Management.Automation.ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Throws unless the file exists and the loaded certificate carries a private key. A
        /// public-only .cer file is therefore rejected here.
        /// </summary>
        protected X509Certificate2 ReadCertificate()
        {
            if (!File.Exists(FilePath))
            {
                throw new Exception(string.Format("The file does not exist: {0}", FilePath));
            }

            // An empty string is treated the same as null, so the one-argument constructor is
            // used.
            var certificate = String.IsNullOrEmpty(Password) ?
                new X509Certificate2(FilePath) :
                new X509Certificate2(FilePath, Password);

            if (!certificate.HasPrivateKey)
            {
                throw new Exception("The specified certificate does not have a private key.");
            }

            return certificate;
        }

        /// <summary>
        /// Implementations receive the GUID id returned by ImportCertificate and must record it in
        /// the relevant SAML settings.
        /// </summary>
        protected abstract void SetCertificateById(string id);
    }
}
