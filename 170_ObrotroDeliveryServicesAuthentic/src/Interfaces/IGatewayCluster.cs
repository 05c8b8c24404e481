using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces {
    /// <summary>
    /// Read-only view of one cluster; it defines no equality of its own, unlike its members.
    /// </summary>
    public interface IGatewayCluster {
        /// <summary>
        /// Arbitrary name of the cluster. Mainly used for identification purposes.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// List of all members in this cluster.
        /// </summary>
        IList<IGatewayIdentifier> Members { get; }

        /// <summary>
        /// Object containing the endpoints to perform web service calls to the services
        /// available on the Gateway.
        /// </summary>
        WebServiceEndpoints WebServices { get; }
    }
}
