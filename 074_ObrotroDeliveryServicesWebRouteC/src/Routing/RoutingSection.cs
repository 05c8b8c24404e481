using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// The routing section:
    /// &lt;routing hostBaseUrl="..." serviceName="..."&gt;&lt;externalEndpoints&gt;&lt;add id="..." url="..." capabilities="a,b" /&gt;&lt;/externalEndpoints&gt;&lt;/routing&gt;
    /// </summary>
    public class RoutingSection : ConfigurationSection
    {
        public const string DefaultSectionName = "obrotro.deliveryservices/routing";

        private const string HostBaseUrlAttribute = "hostBaseUrl";
        private const string ServiceNameAttribute = "serviceName";
        private const string ExternalEndpointsAttribute = "externalEndpoints";

        [ConfigurationProperty(HostBaseUrlAttribute)]
        public string HostBaseUrl
        {
            get { return (string)this[HostBaseUrlAttribute]; }
            set { this[HostBaseUrlAttribute] = value; }
        }

        [ConfigurationProperty(ServiceNameAttribute)]
        public string ServiceName
        {
            get { return (string)this[ServiceNameAttribute]; }
            set { this[ServiceNameAttribute] = value; }
        }

        [ConfigurationProperty(ExternalEndpointsAttribute)]
        public ExternalEndpointCollection ExternalEndpoints
        {
            get { return (ExternalEndpointCollection)this[ExternalEndpointsAttribute]; }
        }
    }

    [ConfigurationCollection(typeof(ExternalEndpointElement))]
    public class ExternalEndpointCollection : ConfigurationElementCollection<string, ExternalEndpointElement>
    {
    }

    public class ExternalEndpointElement : ConfigurationElement
    {
        private const string IdAttribute = "id";
        private const string UrlAttribute = "url";
        private const string CapabilitiesAttribute = "capabilities";

        [ConfigurationProperty(IdAttribute, IsKey = true, IsRequired = true)]
        public string Id
        {
            get { return (string)this[IdAttribute]; }
        }

        [ConfigurationProperty(UrlAttribute, IsRequired = true)]
        public string Url
        {
            get { return (string)this[UrlAttribute]; }
        }

        [ConfigurationProperty(CapabilitiesAttribute)]
        public string Capabilities
        {
            get { return (string)this[CapabilitiesAttribute]; }
        }
    }
}
