/*
 * Declares a contract that hands out X509 certificates by role.
 */
namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    using System.Security.Cryptography.X509Certificates;

    public interface ICloudCertificateManager
    {
        X509Certificate2 GetStoreCertificate();

        X509Certificate2 GetAuthEncryptCertificate();

        /// <summary>
        /// Verification returns an array, so more than one certificate can be supplied.
        /// </summary>
        X509Certificate2[] GetAuthSignatureVerifyCertificates();

        void Rebuild();
    }
}
