using System;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider
{
    /// <summary>
    /// Represents a class containing properties for the service provider.
    /// </summary>
    public class ServiceProviderSettings
    {
        /// <summary>
        /// Gets or sets a the URI of this service provider.
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// Gets or sets the requested name claim type.
        /// </summary>
        public string NameClaimType { get; set; }

        /// <summary>
        /// Gets or sets the name of the security token handler factory that should be used for instantiating a security token handler.
        /// </summary>
        public string SecurityTokenHandlerFactoryName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether an artifact is required to resolve the SAML request.
        /// </summary>
        public bool RequireArtifactResolution { get; set; }

		/// <summary>
		/// Gets the encryption certificate.
		/// </summary>
		public EncryptionCertificates EncryptionCertificates { get; set; }

        /// <summary>
        /// Gets the settings for SAML request signing.
        /// </summary>
        public RequestSigningSettings RequestSigning { get; set; }
    }
}
