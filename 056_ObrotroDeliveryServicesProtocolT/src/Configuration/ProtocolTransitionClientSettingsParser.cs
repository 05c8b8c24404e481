namespace Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.ProtocolTransition.Client.Configuration.Data;
    using Obrotro.DeliveryServices.Wcf.Configuration;

    /// <summary>
    ///     Configuration section of the protocol transition client: the service's client endpoint
    /// </summary>
    public class ProtocolTransitionClientConfigSection : ConfigurationSection
    {
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        ///     Gets or sets the client endpoint of the protocol transition service
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public ClientEndpointElement ClientEndpoint
        {
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }
    }

    /// <summary>
    ///     Parses the protocol transition client settings out of the configuration
    /// </summary>
    public class ProtocolTransitionClientSettingsParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/protocolTransitionClient";

        private readonly string sectionPath;

        public ProtocolTransitionClientSettingsParser(string sectionPath)
        {
            this.sectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public ProtocolTransitionClientSettingsParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        ///     Creates the client settings from the configuration section
        /// </summary>
        /// <exception cref="ConfigurationErrorsException">The section is missing or of another type</exception>
        public ProtocolTransitionClientSettingsBase CreateProtocolTransitionClientSettings()
        {
            var section = ConfigurationUtil.GetSection(sectionPath) as ProtocolTransitionClientConfigSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException("Missing or invalid protocol transition client section: " + sectionPath);
            }

            return new ProtocolTransitionClientSettingsBase { Endpoint = section.ClientEndpoint.ClientEndpoint };
        }
    }
}
