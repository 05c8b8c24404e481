/*
 * Refers to a gateway by a reference string, with the resolved Gateway settable only from within
 * this assembly. Clone copies just the reference, so Gateway is null in the copy. ToString shows
 * the gateway name once it is resolved and the reference before that.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class ServiceRecordOptimalGateway : IConfigObject
    {
        public string Reference { get; private set; }

        public RoamingGateway Gateway { get; internal set; }

        public ServiceRecordOptimalGateway(string reference)
        {
            Reference = reference;
        }

        public ServiceRecordOptimalGateway Clone()
        {
            return new ServiceRecordOptimalGateway(Reference);
        }

        public override string ToString()
        {
            if (Gateway == null)
            {
                return Reference;
            }
            return Gateway.Name;
        }
    }
}
