using System.Configuration;

using Obrotro.DeliveryServices.Wcf.Configuration;

namespace Obrotro.DeliveryServices.DataStore.Client.Configuration
{
    /// <summary>
    /// Configuration section for a DataStore client. It provides configuration for the WCF client.
    /// </summary>
    public class DataStoreClientConfigSection : ConfigurationSection
    {
        /// <summary>
        /// These strings are the attribute and element names in the config file and must match the
        /// ConfigurationProperty attributes below; configuration matching is case-sensitive, so
        /// "Enabled" is capitalised while "clientEndpoint" is not.
        /// </summary>
        private const string EnabledPropertyName = "Enabled";
        private const string EndpointPropertyName = "clientEndpoint";

        /// <summary>
        /// Reports whether the DataStore is enabled.
        /// </summary>
        [ConfigurationProperty(EnabledPropertyName, IsKey = false, IsRequired = false, DefaultValue = "True")]
        public virtual bool Enabled
        {
            // The cast holds because DefaultValue "True" is converted to bool, so an omitted
            // attribute reads as true.
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        /// <summary>
        /// private client access client endpoint for the DataStore service
        /// </summary>
        [ConfigurationProperty(EndpointPropertyName, IsRequired = true)]
        public virtual ClientEndpointElement ClientEndpoint
        {
            // Because the endpoint is required, loading the section throws if the clientEndpoint
            // element is missing.
            get { return (ClientEndpointElement)this[EndpointPropertyName]; }
            set { this[EndpointPropertyName] = value; }
        }
    }
}
