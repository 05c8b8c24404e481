/*
 * Defines a configuration section holding a required routeTable element, an optional commonData
 * collection and an optional casTicketFeatureCanary element. Each property reads and writes the
 * base indexer under a private name constant. That constant must match the name in the property's
 * ConfigurationProperty attribute.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration;
using Obrotro.DeliveryServices.Web.Route.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Features.CloudStore.Configuration
{
    public class CloudStoreConfigSection : ConfigurationSection, IRouteTableElementProvider
    {
        private const string RouteTableConfigurationName = "routeTable";
        private const string CommonDataName = "commonData";
        private const string CasTicketFeatureCanaryName = "casTicketFeatureCanary";

        /// <summary>
        /// IsRequired means loading the section fails with a configuration error when no routeTable
        /// element is present.
        /// </summary>
        [ConfigurationProperty(RouteTableConfigurationName, IsKey = false, IsRequired = true)]
        public RouteTableElement RouteTable
        {
            get
            {
                // The as cast yields null instead of throwing when the stored value is not a
                // RouteTableElement.
                return this[RouteTableConfigurationName] as RouteTableElement;
            }
            set
            {
                this[RouteTableConfigurationName] = value;
            }
        }

        [ConfigurationProperty(CommonDataName, IsKey = false)]
        public ObjectCollection CommonData
        {
            get
            {
                return this[CommonDataName] as ObjectCollection;
            }
            set
            {
                this[CommonDataName] = value;
            }
        }

        /// <summary>
        /// Without IsRequired, a section that omits this element still loads.
        /// </summary>
        [ConfigurationProperty(CasTicketFeatureCanaryName, IsKey = false)]
        public CasTicketFeatureCanary CasTicketFeatureCanary
        {
            get
            {
                return this[CasTicketFeatureCanaryName] as CasTicketFeatureCanary;
            }
            set
            {
                this[CasTicketFeatureCanaryName] = value;
            }
        }
    }
}
