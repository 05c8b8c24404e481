namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration
{
    /// <summary>
    /// This class defines OAuth client configuration between StoreFront and NetScaler Gateway SP.
    /// </summary>
    public class OidcClientSettings
    {
        /// <summary>
        /// Gets or sets the client name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the client secret.
        /// </summary>
        public string Secret { get; set; }
    }
}
