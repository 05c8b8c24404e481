using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.IdentityProvider;
using Obrotro.DeliveryServices.Authentication.Saml20.Configuration.ServiceProvider;

namespace Obrotro.DeliveryServices.Authentication.Saml20.Configuration
{
    /// <summary>
    /// Represents the SAML settings for use in the module.
    /// </summary>
    public class SamlSettings
    {
        /// <summary>
        /// Gets or sets the identity provider settings.
        /// </summary>
        public IdentityProviderSettings IdentityProvider { get; set; }

        /// <summary>
        /// Gets or sets the service provider settings.
        /// </summary>
        public ServiceProviderSettings ServiceProvider { get; set; }
    }
}
