using System.Collections.Generic;
using Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Abstractions
{
    /// <summary>
    /// Settable implementation of IGatewayCluster; the interface exposes only getters, so consumers
    /// see these values as read-only.
    /// </summary>
    public class GatewayClusterBase : IGatewayCluster
    {
        /// <summary>
        /// Arbitrary name of the cluster.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// List of all members in this cluster.
        /// </summary>
        public IList<IGatewayIdentifier> Members { get; set; }

        /// <summary>
        /// Object containing the endpoints to perform web service calls to the services
        /// available on the Gateway.
        /// </summary>
        public WebServiceEndpoints WebServices { get; set; }
    }
}
