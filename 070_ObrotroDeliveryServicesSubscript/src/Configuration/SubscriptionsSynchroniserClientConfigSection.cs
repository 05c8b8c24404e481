using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data;
using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration
{
    /// <summary>
    /// The SubscriptionsSynchroniserClientConfigSection-Class.
    /// </summary>
    public class SubscriptionsSynchroniserClientConfigSection : ConfigurationSection
    {
        /// <summary>
        /// These strings must match the attribute and element names used for the section in the
        /// configuration file.
        /// </summary>
        private const string EndpointPropertyName = "clientEndpoint";
        private const string EnabledPropertyName = "enabled";

        private ISubscriptionsSynchroniserClientSettings clientSettings;

        /// <summary>
        /// Gets or sets the enabled value.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName, IsRequired = true, DefaultValue = true)]
        public virtual Boolean Enabled
        {
            get { return (Boolean)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        /// <summary>
        /// Gets or sets the client endpoint.
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }

        /// <summary>
        /// Gets the subscription synchroniser client settings.
        /// </summary>
        public ISubscriptionsSynchroniserClientSettings SubscriptionsSynchroniserClientSettings
        {
            get 
            { 
                // Built on first read and then cached. Later changes made through the Enabled or
                // ClientEndpoint setters do not reach settings already returned.
                return clientSettings ?? (clientSettings = new SubscriptionsSynchroniserClientSettingsBase 
                { 
                    Enabled = this.Enabled,
                    Endpoint = this.ClientEndpoint.ClientEndpoint
                });
            }
        }
    }
}

namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Client.Configuration.Data
{
    /// <summary>
    /// Parser for configuration of the SS Client
    /// </summary>
    public class SubscriptionsSynchroniserClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/subscriptionsSynchroniserClient";
        private readonly string sectionPath;


        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserClientSettingsParser"/> class.
        /// </summary>
        /// <param name="sectionPath">The section path.</param>
        public SubscriptionsSynchroniserClientSettingsParser(string sectionPath)
        {
            // A null or empty path falls back to the default, so both constructors read the same
            // section unless a path is given.
            if (string.IsNullOrEmpty(sectionPath))
            {
                sectionPath = DefaultSectionPath;
            }

            this.sectionPath = sectionPath;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionsSynchroniserClientSettingsParser"/> class.
        /// </summary>
        public SubscriptionsSynchroniserClientSettingsParser()
            : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Creates and fills the SubscriptionsSynchroniserClientSettings.
        /// </summary>
        /// <returns></returns>
        public ISubscriptionsSynchroniserClientSettings CreateClientSettings()
        {
            var config = ConfigurationUtil.GetSection(sectionPath) as SubscriptionsSynchroniserClientConfigSection;

            // A missing section, or a section of another type, produces settings with Enabled
            // false and a null Endpoint instead of an exception. Code that uses Endpoint has to
            // handle that null.
            if (config == null)
            {
                ISubscriptionsSynchroniserClientSettings settings =
                    new SubscriptionsSynchroniserClientSettingsBase();

                return settings;
            }
            // Repeated calls against the same loaded section return the same cached settings
            // instance.
            return config.SubscriptionsSynchroniserClientSettings;
        }
    }
}
