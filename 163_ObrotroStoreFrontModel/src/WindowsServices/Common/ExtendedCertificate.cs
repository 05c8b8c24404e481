/*
 * Locates a certificate by thumbprint, store name and store location instead of holding the
 * certificate itself. Clone passes all three values through the full constructor.
 */
using System.Security.Cryptography.X509Certificates;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    public class ExtendedCertificate : IConfigObject
    {
        public string Thumbprint { get; set; }

        public string StoreName { get; set; }

        public StoreLocation StoreLocation { get; set; }

        /// <summary>
        /// The parameterless form leaves Thumbprint and StoreName null and selects the local
        /// machine store.
        /// </summary>
        public ExtendedCertificate()
        {
            StoreLocation = StoreLocation.LocalMachine;
        }

        public ExtendedCertificate(string thumbprint, string storeName, StoreLocation storeLocation)
        {
            Thumbprint = thumbprint;
            StoreName = storeName;
            StoreLocation = storeLocation;
        }

        public ExtendedCertificate Clone()
        {
            return new ExtendedCertificate(Thumbprint, StoreName, StoreLocation);
        }
    }
}
