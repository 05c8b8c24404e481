/*
 * Converts between a service record's list of gateway references in configuration and the
 * ServiceRecordGateways model collection, with one GatewayRefElement per entry. Set rebuilds the
 * whole collection from the model, handing each item to GatewayRefElement.Set. Get walks Entries
 * in order and gathers each element's Get result into a new ServiceRecordGateways.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using StoreFrontConfiguration.Interfaces;
    using StoreFront.Model.Roaming;

    [ConfigurationCollection(typeof(GatewayRefElement), AddItemName = GatewayElementName)]
    public class GatewayRefElementCollection : ConfigurationElementCollection<string, GatewayRefElement>, IConfigManagement 
    {
        private const string GatewayElementName = "gateway";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var srGateways = configurationObject as ServiceRecordGateways;

            if (srGateways == null)
            {
                throw new NullReferenceException("ServiceRecordGateways");
            }

            // Clearing first makes Set a full replacement rather than a merge; if one element's
            // Set throws partway through, the collection keeps only the entries added before it.
            this.Clear();

            foreach (var raw in srGateways)
            {
                var gateway = new GatewayRefElement();
                gateway.Set(raw);

                this.Add(gateway);
            }
        }

        public IConfigObject Get()
        {
            var srGways = new ServiceRecordGateways();
            this.Entries().ToList().ForEach(ent => srGways.Add((ServiceRecordGateway) ent.Get()));

            return srGways;
        }
    }
}
