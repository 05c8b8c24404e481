namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Framework.Deployment.Utilities.Exceptions;
    using Obrotro.DeliveryServices.Security.Certificates;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;

    /// <summary>Contains methods for certificate utilites.</summary>
    public static class CertificateUtils
    {
        private const string SigningAlg = "1.2.840.113549.1.1.5";

        /// <summary>
        /// Creation and import share this fixed folder under the Windows temp directory, so both
        /// steps must resolve the same path whatever account runs them.
        /// </summary>
        private static readonly string tempDirectory = Path.Combine(Environment.ExpandEnvironmentVariables(@"%SystemRoot%\Temp"), "SFCertCache");

        /// <summary>Defers the creation of a certificate to a privileged account.
        /// Large design flaw here, we write a file out to a centralized directory, however the name isn't unique, meaning multiple installs/upgrades run at the same time can have collisions.
        /// </summary>
        /// <param name="friendlyName">The friendly name.</param>
        public static void CertificateCreationAction(string friendlyName)
        {
            // Creation has to run impersonated as the installing user; the SYSTEM check is a
            // substring test on the user name.
            if (Environment.UserName.Contains(@"SYSTEM"))
            {
                throw new InvalidUserException("Certificates can only be created in a custom action that runs with impersonation.");
            }

            var certName = String.Format(@"CN={0}", friendlyName);

            // Self-signed, valid for one year from local time now, with a 1024-bit key and the
            // signature algorithm OID held in SigningAlg.
            var cert = SelfSignedCertificate.Create(certName, DateTime.Now.AddYears(1), 1024, SigningAlg, 24, true);
            cert.FriendlyName = friendlyName;
            var pfxCert = cert.Export(X509ContentType.Pfx);
            if (!Directory.Exists(tempDirectory)) 
            {
                Directory.CreateDirectory(tempDirectory);
            }

            // The file is named only after the friendly name, so the import step finds it by that
            // same name, and two installs using the same name overwrite each other.
            File.WriteAllBytes(Path.Combine(tempDirectory, String.Format("{0}.pfx", friendlyName)), pfxCert);
        }

        /// <summary>Imports a certificate created without impersonation. This is done by the NT Service.</summary>
        /// <param name="friendlyName">The friendly name.</param>
        /// <param name="privateKeyAccountPermission"></param>
        /// <returns>The imported certificate.</returns>
        public static X509Certificate2 CertificateImportAction(string friendlyName, string privateKeyAccountPermission = null)
        {
            // Import is the counterpart of creation and must run as SYSTEM, outside impersonation,
            // so the key lands in the machine-level store.
            if (!Environment.UserName.Contains(@"SYSTEM"))
            {
                throw new InvalidUserException("Certificates can only be imported in a custom action that runs without impersonation.");
            }
            // This needs to run multiple times, so just add it in when it isn't there, making it idempotent
            var store = new CertificateStoreBase();
            // The match is by friendly name and is case-sensitive; if a certificate already has
            // that name, no file is read and no key permission is granted.
            if (store.Certificates.FirstOrDefault(cert => cert.FriendlyName.Equals(friendlyName)) == null)
            {
                // The PFX was exported without a password, so an empty password is used;
                // PersistKeySet keeps the private key after this object is gone.
                var cert = new X509Certificate2(File.ReadAllBytes(Path.Combine(tempDirectory, String.Format("{0}.pfx", friendlyName))), string.Empty, X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet);

                if (!string.IsNullOrEmpty(privateKeyAccountPermission))
                {
                    PrivateKey.AddReadAccessToPrivateKey(cert, privateKeyAccountPermission);
                }

                store.AddCertificate(cert);
            }

            // This returns the stored certificate rather than the loaded one, so the caller gets
            // the same result whether or not it was imported just now.
            return store.Certificates.FirstOrDefault(cert => cert.FriendlyName.Equals(friendlyName));
        }

        /// <summary>Applies the certificate permissions action.</summary>
        /// <param name="thumbprint">The certificate thumbprint.</param>
        /// <param name="privateKeyAccountPermission">The private key account permission.</param>
        /// <returns>The certifcate with updated permissions.</returns>
        public static X509Certificate2 SetCertificatePermissionsAction(string thumbprint, string privateKeyAccountPermission = null)
        {
            if (!Environment.UserName.Contains(@"SYSTEM"))
            {
                throw new InvalidUserException("Certificates can only be imported in a custom action that runs without impersonation.");
            }

            var store = new CertificateStoreBase();
            // When no certificate has the thumbprint, nothing changes and null is returned.
            var cert = store.GetCertificate(thumbprint).FirstOrDefault();
            if (cert != null)
            {
                PrivateKey.AddReadAccessToPrivateKey(cert, privateKeyAccountPermission);
            }

            return cert;
        }

        /// <summary>Clears the certificate cache.</summary>
        public static void ClearCertificateCache () 
        {
            if (Directory.Exists(tempDirectory)) 
            {
                // Removes every cached PFX, including ones other runs are still waiting to import.
                Directory.Delete(tempDirectory, true);
            }
        }
    }
}
