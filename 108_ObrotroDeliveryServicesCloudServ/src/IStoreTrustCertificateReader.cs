namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    using System.Security.Cryptography.X509Certificates;

    // Interface for reading a certificate from the certificate store.
    public interface IStoreTrustCertificateReader
    {
        /// <summary>
        /// Reads a certificate from the given store name and location.
        /// </summary>
        X509Certificate2 GetStoreCertificate(string storeName, StoreLocation storeLocation);
    }
}
