/*
 * Describes one way to recognise a gateway: by host name, address, trusted certificate
 * thumbprints, or any mix of these. GatewayDetector treats unset parts as never matching, so each
 * constructor sets only the parts it takes.
 */
using System.Collections.Generic;
using System.Net;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class GatewayIdentifier
    {
        public GatewayIdentifier()
        {
        }

        public GatewayIdentifier(string name)
        {
            Name = name;
        }

        public GatewayIdentifier(IPAddress address)
        {
            Address = address;
        }

        public GatewayIdentifier(string name, IPAddress address)
        {
            Name = name;
            Address = address;
        }

        /// <summary>
        /// The thumbprint list is stored by reference, and matching against it ignores case.
        /// </summary>
        public GatewayIdentifier(string name, IPAddress address, List<string> certificateTrustThumbprints)
            : this(name, address)
        {
            CertificateTrustThumbprints = certificateTrustThumbprints;
        }
        public IPAddress Address { get; set; }

        public string Name { get; set; }

        public List<string> CertificateTrustThumbprints { get; set; }
    }
}
