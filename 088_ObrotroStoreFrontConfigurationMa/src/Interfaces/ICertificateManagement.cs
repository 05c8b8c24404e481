using System.Security.Cryptography.X509Certificates;

namespace Obrotro.StoreFront.ConfigurationManager.Interfaces
{
    /// <summary>
    /// Certificate Management.
    /// </summary>
    public interface ICertificateManagement
    {
        /// <summary>
        /// Creates the self signed certificate.
        /// </summary>
        /// <param name="certificateFriendlyName">Name of the certificate.</param>
        /// <param name="readAccessNTAccount">The read access NT account.</param>
        /// <returns>
        /// The new self signed certificate.
        /// </returns>
        X509Certificate2 CreateSelfSignedCertificate(string certificateFriendlyName, string readAccessNTAccount = null);

        /// <summary>
        /// Removes the certificate with the specified key from store.
        /// </summary>
        /// <param name="thumbprint">The thumbprint of the certificate.</param>
        void RemoveCertificate(string thumbprint);

        /// <summary>
        /// Gets the certificate by thumbprint.
        /// </summary>
        /// <param name="thumbprint">The thumbprint.</param>
        /// <returns>
        /// The certificate.
        /// </returns>
        X509Certificate2 GetCertificate(string thumbprint);

        /// <summary>
        /// Adds the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        void AddCertificate(X509Certificate2 certificate);
    }
}
