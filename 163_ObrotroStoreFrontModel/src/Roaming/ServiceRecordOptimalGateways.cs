/*
 * List of optimal-gateway references. Its Clone copies each entry through that entry's Clone, so
 * the copies hold references only and no resolved Gateway.
 */
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class ServiceRecordOptimalGateways : List<ServiceRecordOptimalGateway>, IConfigObject
    {
        public ServiceRecordOptimalGateways Clone()
        {
            var srsCloned = new ServiceRecordOptimalGateways();
            ForEach((sr) => { srsCloned.Add(sr.Clone()); });
            
            return srsCloned;
        }
    }
}
