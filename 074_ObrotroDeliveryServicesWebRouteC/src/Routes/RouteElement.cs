using System.Configuration;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    [ConfigurationCollection(typeof(RouteElement))]
    public class RouteCollection : ConfigurationElementCollection<string, RouteElement>
    {
    }

    /// <summary>
    /// One route: its URL pattern, the order it is mapped in, an optional IRouteHandler type, and
    /// its defaults, constraints and data.
    /// </summary>
    public class RouteElement : ConfigurationElement
    {
        private const string NameAttribute = "name";
        private const string UrlAttribute = "url";
        private const string OrderAttribute = "order";
        private const string HandlerAttribute = "handler";
        private const string DefaultsAttribute = "defaults";
        private const string ConstraintsAttribute = "constraints";
        private const string DataAttribute = "data";

        [ConfigurationProperty(NameAttribute, IsKey = true, IsRequired = true)]
        public string Name
        {
            get { return (string)this[NameAttribute]; }
            set { this[NameAttribute] = value; }
        }

        [ConfigurationProperty(UrlAttribute)]
        public string Url
        {
            get { return (string)this[UrlAttribute]; }
            set { this[UrlAttribute] = value; }
        }

        [ConfigurationProperty(OrderAttribute, DefaultValue = 0)]
        public int Order
        {
            get { return (int)this[OrderAttribute]; }
            set { this[OrderAttribute] = value; }
        }

        [ConfigurationProperty(HandlerAttribute)]
        public string Handler
        {
            get { return (string)this[HandlerAttribute]; }
            set { this[HandlerAttribute] = value; }
        }

        [ConfigurationProperty(DefaultsAttribute)]
        public DefaultCollection Defaults
        {
            get { return (DefaultCollection)this[DefaultsAttribute]; }
        }

        [ConfigurationProperty(ConstraintsAttribute)]
        public DefaultCollection Constraints
        {
            get { return (DefaultCollection)this[ConstraintsAttribute]; }
        }

        [ConfigurationProperty(DataAttribute)]
        public ObjectCollection Data
        {
            get { return (ObjectCollection)this[DataAttribute]; }
        }
    }
}
