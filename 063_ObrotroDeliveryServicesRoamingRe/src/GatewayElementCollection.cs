/*
 * Holds the gateway child elements and converts them to and from the Gateways model, passing each
 * entry to GatewayElement's Set or Get.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    [ConfigurationCollection(typeof (GatewayElement), AddItemName = GatewayElementName)]
    public class GatewayElementCollection : ConfigurationElementCollection<string, GatewayElement>, IConfigManagement
    {
        private const string GatewayElementName = "gateway";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
                throw new ArgumentNullException("configurationObject");
            var gateways = configurationObject as Gateways;
            if (gateways == null)
                throw new NullReferenceException("Gateways");

            //remove all before adding
            Clear();

            // The explicit RoamingGateway type in the foreach casts each item, so an entry of
            // another type throws InvalidCastException here rather than inside GatewayElement.Set.
            foreach (RoamingGateway gateway in gateways)
            {
                var gatewayElem = new GatewayElement();
                gatewayElem.Set(gateway);
                Add(gatewayElem);
            }
        }

        public IConfigObject Get()
        {
            var gways = new Gateways();
            // Each element's Get result is cast back to RoamingGateway before it is added.
            Entries().ToList().ForEach(ent => gways.Add((RoamingGateway) ent.Get()));
            return gways;
        }


    }

}
