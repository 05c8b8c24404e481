namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Authentication.Athena;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// This class defines OAuth client configuration between StoreFront and NetScaler Gateway SP.
    /// </summary>
    public class OidcClientElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// the client name attribue name.
        /// </summary>
        private const string ClientNameAttributeName = "name";

        /// <summary>
        /// the secret attribute name.
        /// </summary>
        private const string SecretAttributeName = "secret";

        /// <summary>
        /// Gets or sets the client name attribute.
        /// </summary>
        [ConfigurationProperty(ClientNameAttributeName, IsRequired = true)]
        public string Client
        {
            // The cast assumes the stored value is a string; the attribute is declared as a
            // required string property.
            get { return (string)this[ClientNameAttributeName]; }

            set { this[ClientNameAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets the secret attribute.
        /// </summary>
        [ConfigurationProperty(SecretAttributeName, IsRequired = true)]
        public string Secret
        {
            get { return (string)this[SecretAttributeName]; }

            set { this[SecretAttributeName] = value; }
        }

        /// <summary>
        /// Builds OAuth client configuration.
        /// </summary>
        /// <returns>The OAuth client configuration.</returns>
        public OidcClientSettings BuildOidcClientSettings()
        {
            // Values are read at call time, so later changes to this element do not affect
            // settings already built.
            return new OidcClientSettings { Name = this.Client, Secret = this.Secret };
        }
#region IConfigManagement Members

        /// <summary>
        /// Sets configuration object with configuration options.
        /// </summary>
        /// <param name="configurationObject">
        /// The configuration object.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            // Null is reported separately from a wrong type so callers can tell the two failures
            // apart.
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            // Only an AthenaClient can supply these values; any other IConfigObject is rejected
            // below.
            var athenaClient = configurationObject as AthenaClient;
            if (athenaClient == null)
            {
                throw new NullReferenceException("athenaClient");
            }

            // The configuration "name" attribute maps to Id on the model, not to a Name property.
            this.Client = athenaClient.Id;
            this.Secret = athenaClient.Secret;
        }

        /// <summary>
        /// Creates configuration object with configuration options.
        /// </summary>
        /// <returns>
        /// The new configuration object.
        /// </returns>
        public IConfigObject Get()
        {
            // Each call returns a new object, so editing it does not change this element until Set
            // is called.
            return new AthenaClient { Id = this.Client, Secret = this.Secret };
        }

#endregion
    }
}
