using System.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.AnonymousStore.Configuration
{
    /// <summary>
    /// This is the container to wrap all the necessary items for the Anonymous Store module. Mainly, just the routing
    /// information to call the underlying web method.
    /// 
    /// This also implements IRouteTableElementProvider so it can be discovered at runtime.
    /// </summary>
    public class AnonymousStoreSectionHandler : ConfigurationSection, IRouteTableElementProvider
    {
        /// <summary>
        /// The same name keys the attribute, the indexer read and the indexer write, so renaming it
        /// here changes the element name expected in the config file.
        /// </summary>
        private const string RouteTableAttribute = "routeTable";
        
        /// <summary>
        /// The RouteTable used to hook us into the routing scheme of ASP.NET
        /// </summary>
        [ConfigurationProperty(RouteTableAttribute, IsRequired = true, IsKey = false)]
        public RouteTableElement RouteTable
        {
            set
            {
                this[RouteTableAttribute] = value;
            }
            get
            {
                // The "as" cast yields null rather than throwing if the stored value is not a
                // RouteTableElement.
                return this[RouteTableAttribute] as RouteTableElement;
            }
        }
    }
}
