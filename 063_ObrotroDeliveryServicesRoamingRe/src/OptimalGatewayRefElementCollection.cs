/*
 * Holds the optimal gateway references of a service record as optimalGateway items and converts
 * them to and from a ServiceRecordOptimalGateways model. Set clears the collection and adds one
 * OptimalGatewayRefElement per gateway, each filled by its own Set. Get converts each entry back
 * and collects the results in a new ServiceRecordOptimalGateways.
 */
namespace Obrotro.DeliveryServices.RoamingRecords.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using Obrotro.DeliveryServices.Configuration.Abstractions;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    [System.Configuration.ConfigurationCollection(typeof(OptimalGatewayRefElement), AddItemName = "optimalGateway")]
    public class OptimalGatewayRefElementCollection : ConfigurationElementCollection<string, OptimalGatewayRefElement>, IConfigManagement
    {
        private const string OptimalGatewayElementName = "optimalGateway";

        public void Set(IConfigObject configurationObject)
        {
            if (configurationObject == null)
            {
                throw new ArgumentNullException("configurationObject");
            }

            var recordOptimalGateways = configurationObject as ServiceRecordOptimalGateways;
            if (recordOptimalGateways == null)
            {
                throw new NullReferenceException("ServiceRecordOptimalGateways");
            }

            Clear();
            // A null item in the list makes the element's Set throw ArgumentNullException after
            // the items before it were added.
            foreach (var recordOptimalGateway  in recordOptimalGateways)
            {
                var element = new OptimalGatewayRefElement();
                element.Set(recordOptimalGateway );
                Add(element);
            }
        }

        public IConfigObject Get()
        {
            var srGways = new ServiceRecordOptimalGateways();
            Entries().ToList().ForEach(ent => srGways.Add((ServiceRecordOptimalGateway)ent.Get()));
            return srGways;
        }
    }
}
