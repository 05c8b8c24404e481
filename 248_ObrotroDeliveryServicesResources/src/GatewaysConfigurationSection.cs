namespace Obrotro.DeliveryServices.ResourcesCommon.Configuration
{
    using System.Configuration;

    /// <summary>
    /// The gateways a store trusts for remote access (obrotro.deliveryservices/resourcesGateways),
    /// read by the resources web layer's gateways parser.
    /// </summary>
    public class GatewaysConfigurationSection : ConfigurationSection
    {
        private const string RequireTokenConsistencyAttribute = "requireTokenConsistency";
        private const string GatewaysElementName = "gateways";

        [ConfigurationProperty(RequireTokenConsistencyAttribute, IsRequired = false, DefaultValue = true)]
        public bool RequireTokenConsistency
        {
            get { return (bool)this[RequireTokenConsistencyAttribute]; }
            set { this[RequireTokenConsistencyAttribute] = value; }
        }

        [ConfigurationProperty(GatewaysElementName, IsRequired = false)]
        public GatewayElementCollection Gateways
        {
            get { return (GatewayElementCollection)this[GatewaysElementName]; }
        }
    }

    /// <summary>
    /// The section's gateways, stored as "gateway" children.
    /// </summary>
    [ConfigurationCollection(typeof(GatewayElement), AddItemName = "gateway")]
    public class GatewayElementCollection : Obrotro.DeliveryServices.Configuration.Abstractions.ConfigurationElementCollection<string, GatewayElement>
    {
    }
}
