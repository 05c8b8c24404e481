using System.Configuration;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// The route table of a configuration section: the routes it maps and the URLs routing ignores.
    /// </summary>
    public class RouteTableElement : ConfigurationElement
    {
        private const string RoutesAttribute = "routes";
        private const string IgnoreRoutesAttribute = "ignoreRoutes";

        [ConfigurationProperty(RoutesAttribute)]
        public RouteCollection Routes
        {
            get { return (RouteCollection)this[RoutesAttribute]; }
        }

        [ConfigurationProperty(IgnoreRoutesAttribute)]
        public IgnoreCollection IgnoreRoutes
        {
            get { return (IgnoreCollection)this[IgnoreRoutesAttribute]; }
        }
    }
}
