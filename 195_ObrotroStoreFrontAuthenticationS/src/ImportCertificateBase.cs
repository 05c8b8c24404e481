/*
 * Shared base for cmdlets that load a certificate with its private key from a file and make it a
 * SAML service-provider certificate. ProcessRecord reads the file and registers the certificate
 * through ImportCertificate, which returns a new id. The subclass then stores that id in
 * SetCertificateById. Only after that is the authentication service saved, so the certificate
 * record and the setting that points at it are written together.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFront.Configuration;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.PowerShellHelp.Attributes;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    public abstract class ImportCertificateBase : SDKCmdletBase
    {
        /// <summary>
        /// Receives the id that ImportCertificate returned. It is called before Save, so changes
        /// made here are saved along with the new certificate record.
        /// </summary>
        protected abstract void SetCertificateById(string id);

        [Parameter(Position = 0, Mandatory = true, ValueFromPipeline = true, HelpMessage = "The Authentication Service to import the certificate into.")]
        [ValidateNotNull]
        public AuthenticationService AuthenticationService { get; set; }

        [Parameter(Position = 1, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The path of the file to export to.")]
        [ValidateNotNullOrEmpty]
        public string FilePath { get; set; }

        [Parameter(Position = 2, Mandatory = false, ValueFromPipeline = true, HelpMessage = "The password, optionally required to access the private key.")]
        public string Password { get; set; }

        protected override void ProcessRecord()
        {
            try
            {
                // Reading and checking the file comes first, so a bad file or a missing private
                // key stops before anything is added to the certificate store or the
                // configuration.
                var certificate = ReadCertificate();
                var certificateId = AuthenticationService.ImportCertificate(certificate);
                SetCertificateById(certificateId);
                AuthenticationService.Save();
            }
            catch (Exception e)
            {
                LogException(e, CmdletConstants.ImportCertificate, CmdletConstants.StoreFrontCategory, false);
                WriteError(new ErrorRecord(e, e.GetType().FullName, ErrorCategory.NotSpecified, null));
            }
        }

        /// <summary>
        /// Throws when FilePath does not exist. File.Exists also returns false for a null path, so
        /// an omitted FilePath fails here too.
        /// </summary>
        protected X509Certificate2 ReadCertificate()
        {
            if (!File.Exists(FilePath))
            {
                throw new Exception("The file does not exist: " + FilePath);
            }

            // A null or empty Password is passed as an empty string. MachineKeySet puts the key in
            // the machine key store rather than the user's, PersistKeySet persists the imported
            // key, and Exportable lets the key be exported again.
            var certificate = string.IsNullOrEmpty(Password) ?
                new X509Certificate2(FilePath, string.Empty, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet) :
                new X509Certificate2(FilePath, Password, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

            // A file holding only the public certificate, such as a .cer export, is refused here.
            // ImportCertificate later grants read access to this private key.
            if (!certificate.HasPrivateKey)
            {
                throw new Exception("The specified certificate does not have a private key.");
            }

            return certificate;
        }
    }
}
