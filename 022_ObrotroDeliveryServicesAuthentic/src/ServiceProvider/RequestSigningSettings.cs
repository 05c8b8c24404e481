using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
    /// <summary>
    /// Settings for signing SAML requests.
    /// </summary>
    public class RequestSigningSettings
    {
        /// <summary>
        /// Gets or sets a value indicating whether request signing is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the certificate to be used for request signing.
        /// </summary>
        public X509Certificate2 SigningCertificate { get; set; }

        /// <summary>
        /// Gets or sets the algorithm that will be used for request signing.
        /// </summary>
        public string Algorithm { get; set; }
    }
}
