/*
 * Reads a required routeTable element from a .NET configuration section and exposes it through
 * IRouteTableElementProvider.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.AGDiscover.Configuration
{
    public class AGDiscoverSection : ConfigurationSection, IRouteTableElementProvider
    {
        /// <summary>
        /// The property attribute and both indexer accesses share this name, so they must stay in
        /// step.
        /// </summary>
        private const string RouteTableAttribute = "routeTable";

        [ConfigurationProperty(RouteTableAttribute, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            // The as cast yields null instead of throwing if the stored value is not a
            // RouteTableElement.
            get { return this[RouteTableAttribute] as RouteTableElement; }
            set { this[RouteTableAttribute] = value; }
        }
    }
}
