/*
 * A configuration section exposing its required routeTable element, stored in the base
 * ConfigurationSection property bag, to callers through the route-table provider interface.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationApi.Configuration
{
    public class SectionHandler : ConfigurationSection, IRouteTableElementProvider
    {
        private const string RouteTableAttribute = "routeTable";

        [ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            get
            {
                // The as cast yields null rather than throwing if the stored value is not a
                // RouteTableElement.
                return this[RouteTableAttribute] as RouteTableElement;
            }

            set
            {
                this[RouteTableAttribute] = value;
            }
        }
    }
}
