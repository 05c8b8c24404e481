using System.Collections.Generic;
using System.Net;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces {
    /// <summary>
    /// Read-only view of one gateway's identity; implementations in this model compare by name,
    /// address and thumbprints.
    /// </summary>
    public interface IGatewayIdentifier {
        /// <summary>
        /// Common Name of the Gateway.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// IPAddress of the gateway.
        /// </summary>
        IPAddress Address { get; }

        /// <summary>
        /// Thumbprints of the trusted certificates of the gateway.
        /// </summary>
        List<string> CertificateTrustThumbprints { get; }
    }
}
