namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Configuration
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.StoreFront.Model;
    using Obrotro.StoreFront.Model.Authentication.Athena;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    /// <summary>
    /// This class defines Oidc configuration between StoreFront and NetScaler Gateway SP.
    /// </summary>
    public class OpenIdConnectElement : ConfigurationElement, IConfigManagement
    {
        /// <summary>
        /// the discovery attribute name.
        /// </summary>
        private const string DiscoveryAttributeName = "discovery";

        /// <summary>
        /// the client element name.
        /// </summary>
        private const string ClientElementName = "client";

        /// <summary>
        /// the http uri scheme.
        /// </summary>
        private const string UriSchemeHttp = "http";

        /// <summary>
        /// the https uri scheme.
        /// </summary>
        private const string UriSchemeHttps = "https";

        /// <summary>
        /// Gets or sets the discovery url attribute.
        /// </summary>
        [ConfigurationProperty(DiscoveryAttributeName, IsRequired = true)]
        [UriValidator(new string[] { UriSchemeHttp, UriSchemeHttps }, AllowQuery = false, AllowFragment = false, AllowMissing = true)]
        public string DiscoveryUrl
        {
            get { return (string)this[DiscoveryAttributeName]; }

            set { this[DiscoveryAttributeName] = value; }
        }

        /// <summary>
        /// Gets or sets configuration element for client known to OAuth AS.
        /// </summary>
        [ConfigurationProperty(ClientElementName, IsRequired = true)]
        public OidcClientElement Client
        {
            get { return (OidcClientElement)this[ClientElementName]; }

            set { this[ClientElementName] = value; }
        }

        /// <summary>
        /// Builds OpenId Connect settings.
        /// </summary>
        /// <returns>The OAuth configuration.</returns>
        public OpenIdConnectSettings BuildOidcSettings()
        {
            // An empty discovery value gives a null endpoint rather than throwing; the validator
            // permits a missing value, and IsValid then reports false.
            return new OpenIdConnectSettings
                       {
                           DiscoveryEndpoint =
                               string.IsNullOrEmpty(this.DiscoveryUrl) ? null : new Uri(this.DiscoveryUrl),
                           ClientSettings = this.Client.BuildOidcClientSettings()
                       };
        }
#region IConfigObject

        /// <summary>
        /// Sets configuration object with configuration options.
        /// </summary>
        /// <param name="configurationObject">
        /// The configuration Object.
        /// </param>
        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var oidcAuthentication = configurationObject as AthenaAuthentication;
            if (oidcAuthentication == null)
            {
                // A model of the wrong type is rejected before any attribute is changed, so a
                // failed call leaves the element untouched.
                throw new NullReferenceException("Oidc");
            }
            
            // An absent Discovery is stored as an empty string through FromUri, which the
            // validator accepts as missing.
            this.DiscoveryUrl = oidcAuthentication.Discovery.FromUri();
            // The nested client element is updated in place from the model's Client, so its values
            // go through the same type check as a direct call.
            this.Client.Set(oidcAuthentication.Client);
        }

        /// <summary>
        /// Creates configuration object with configuration options.
        /// </summary>
        /// <returns>
        /// The new configuration object.
        /// </returns>
        public IConfigObject Get()
        {
            // Get and Set are inverses: the model's Discovery and Client are rebuilt from the same
            // attributes that Set writes.
            return new AthenaAuthentication { Discovery = this.DiscoveryUrl.ToUri(), Client = (AthenaClient)this.Client.Get() };
        }
#endregion
    }
}
