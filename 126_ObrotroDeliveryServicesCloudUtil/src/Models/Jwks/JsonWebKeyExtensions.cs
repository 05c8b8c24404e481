using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks
{
    /// <summary>
    /// Extends JsonWebKey with additional processing capabilities.
    /// </summary>
    public static class JsonWebKeyExtensions
    {
        /// <summary>
        /// Gets the certificate chain, linking the JsonWebKey's to their respective X509 certificates.
        /// </summary>
        /// <param name="jwk">The JWK from which to retrieve the certficate chain.</param>
        /// <returns>A collection of X509 certificates.</returns>
        public static List<X509Certificate2> GetCertificateChain(this JsonWebKey jwk)
        {
            // Returns null, not an empty list, when there is no chain.
            if (jwk.CertificateChain == null || jwk.CertificateChain.Count == 0)
            {
                return null;
            }

            // Each entry must be base64 DER; invalid base64 makes FromBase64String throw a
            // FormatException.
            return jwk.CertificateChain.Select(cert => new X509Certificate2(System.Convert.FromBase64String(cert))).ToList();
        }
    }
}
