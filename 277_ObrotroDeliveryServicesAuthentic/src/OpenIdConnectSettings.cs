namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration
{
    using System;

    /// <summary>
    /// This class defines Oidc configuration between StoreFront and NetScaler Gateway SP.
    /// </summary>
    public class OpenIdConnectSettings
    {
        /// <summary>
        /// Gets or sets the discovery url.
        /// </summary>
        public Uri DiscoveryEndpoint { get; set; }

        /// <summary>
        /// Gets or sets configuration for OAuth client.
        /// </summary>
        public OidcClientSettings ClientSettings { get; set; }

        #region Validation

        /// <summary>
        /// Gets a value indicating whether is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // The configuration validator admits http, but only an absolute https address
                // passes here, so http settings load yet are reported invalid. The client name and
                // secret must both be non-empty; a null ClientSettings also fails.
                return this.DiscoveryEndpoint != null && 
                       this.DiscoveryEndpoint.IsAbsoluteUri &&
                       this.DiscoveryEndpoint.Scheme.Equals(Uri.UriSchemeHttps) &&
                       this.ClientSettings != null &&
                       !string.IsNullOrEmpty(this.ClientSettings.Name) &&
                       !string.IsNullOrEmpty(this.ClientSettings.Secret);
            }
        }

        #endregion
    }
}
