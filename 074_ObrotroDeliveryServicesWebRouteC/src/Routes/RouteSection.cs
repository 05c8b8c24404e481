using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// A feature's configuration section that carries a route table in its routeTable element.
    /// </summary>
    public class RouteSection : ConfigurationSection, IRouteTableElementProvider
    {
        private const string RouteTableAttribute = "routeTable";

        [ConfigurationProperty(RouteTableAttribute)]
        public RouteTableElement RouteTable
        {
            get { return (RouteTableElement)this[RouteTableAttribute]; }
            set { this[RouteTableAttribute] = value; }
        }
    }
}
