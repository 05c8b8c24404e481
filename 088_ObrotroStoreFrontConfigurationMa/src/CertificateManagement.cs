namespace Obrotro.StoreFront.ConfigurationManager
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Certificates;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.StoreFront.ConfigurationManager.Interfaces;

    /// <summary>
    /// A certificate store which allows findingn, adding and removing certificates
    /// </summary>
    public class CertificateManagement : ICertificateManagement
    {
        /// <summary>
        /// The default certificate store to use for finding, adding and removing certificates
        /// </summary>
        public const string CertificateStoreName = "Obrotro Delivery Services";

        /// <summary>
        /// The default certificate life time
        /// </summary>
        private static readonly TimeSpan defaultCertificateLifeTime = new TimeSpan(3650, 0, 0, 0);

        /// <summary>
        /// The certificate store to use.
        /// </summary>
        private readonly CertificateStoreBase certificateStoreBase = new CertificateStoreBase();

        /// <summary>
        /// Creates a self signed server certificate with the given friendly name
        /// </summary>
        /// <param name="certificateFriendlyName">
        /// The certificate Friendly Name.
        /// </param>
        /// <param name="readAccessNTAccount">
        /// The read Access NT Account.
        /// </param>
        /// <returns>
        /// The new X509Certificate if successful or Exception if unsuccessful
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// certificateFriendlyName is null
        /// </exception>
        public X509Certificate2 CreateSelfSignedCertificate(string certificateFriendlyName, string readAccessNTAccount = null)
        {
            // An empty name is rejected as well as null, because it would give a subject of just
            // "CN=" and a certificate with no friendly name.
            if (string.IsNullOrEmpty(certificateFriendlyName))
            {
                throw new ArgumentNullException("certificateFriendlyName");
            }

            // The certificate expires 3650 days after the current UTC time, about ten years. The
            // remaining arguments are passed through to SelfSignedCertificate.Create as fixed
            // values.
            var certificate = SelfSignedCertificate.Create($"CN={certificateFriendlyName}", certificateFriendlyName, DateTime.UtcNow.Add(defaultCertificateLifeTime), true, 0, null, 0, true);

            // The read grant on the private key is optional. With a null or empty account the key
            // keeps whatever access Create gave it.
            if (!string.IsNullOrEmpty(readAccessNTAccount))
            {
                PrivateKey.AddReadAccessToPrivateKey(certificate, readAccessNTAccount);
            }

            return certificate;
        }

        /// <summary>
        /// Remove the certificate with the given thumbprint from this store
        /// </summary>
        /// <param name="thumbprint">
        /// The thumbprint of the certificate.
        /// </param>
        public void RemoveCertificate(string thumbprint)
        {
            // Thumbprints are matched without regard to case, so an upper- or lower-case hex
            // string finds the same certificate. Entries with a null thumbprint are skipped rather
            // than compared.
            var certificate = certificateStoreBase.Certificates.FirstOrDefault(cert => cert.Thumbprint != null && cert.Thumbprint.Equals(thumbprint, StringComparison.OrdinalIgnoreCase));
            // Removing a thumbprint that is not in the store does nothing and does not throw.
            if (certificate != null)
            {
                certificateStoreBase.RemoveCertificate(certificate);
            }
        }

        /// <summary>
        /// Retrieves the certificate with the specified thumbprint if it exists
        /// </summary>
        /// <param name="thumbprint">
        /// The thumbprint of the certificate.
        /// </param>
        /// <returns>
        /// An X509Certificate which matches the given thumbprint if one exists in the cert store
        /// </returns>
        public X509Certificate2 GetCertificate(string thumbprint)
        {
            // This returns null when no certificate matches. The match rule is the same as in
            // RemoveCertificate, so anything found here can also be removed by the same
            // thumbprint.
            return certificateStoreBase.Certificates.FirstOrDefault(cert => cert.Thumbprint != null && cert.Thumbprint.Equals(thumbprint, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the given certificate to the underlying cert store
        /// </summary>
        /// <param name="certificate">
        /// The certificate.
        /// </param>
        public void AddCertificate(X509Certificate2 certificate)
        {
            certificateStoreBase.AddCertificate(certificate);
        }
    }
}
