/*
 * Reads the one certificate held in a named X509 store, opening the store read-only and failing if
 * it holds anything other than exactly one certificate.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.CloudServices.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices
{
    public class StoreTrustReader : IStoreTrustCertificateReader
    {
        public X509Certificate2 GetStoreCertificate(string storeName, StoreLocation storeLocation)
        {
            X509Store caStore = new X509Store(storeName, storeLocation);
            caStore.Open(OpenFlags.ReadOnly);
            // Zero or several certificates both throw, so the caller never receives an arbitrary
            // choice.
            if (caStore.Certificates.Count != 1)
            {
                throw new Exception(string.Format("The Cloud Certificate store contains an unexpected number of certificates {0}.", caStore.Certificates.Count));
            }
            X509Certificate2 caCert = caStore.Certificates[0];
            caStore.Close();
            return caCert;
        }
    }
}
