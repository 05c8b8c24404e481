/*
 * List of service record gateways whose Clone fills a new list with each entry's own Clone,
 * keeping the order.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class ServiceRecordGateways : List<ServiceRecordGateway>, IConfigObject
    {
        public ServiceRecordGateways Clone()
        {
            var srsCloned = new ServiceRecordGateways();
            ForEach((sr) => { srsCloned.Add(sr.Clone()); });
            
            return srsCloned;
        }
    }
}
