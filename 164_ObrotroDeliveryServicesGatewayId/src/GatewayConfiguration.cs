/*
 * Pairs a gateway name with the identifiers GatewayDetector uses to recognise it.
 */
using System;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class GatewayConfiguration
    {
        /// <summary>
        /// An empty name is rejected, but an empty identifier array is allowed and means the
        /// gateway never matches. The array reference is stored as given.
        /// </summary>
        public GatewayConfiguration(string gatewayName, params GatewayIdentifier[] identifiers)
        {
            if (string.IsNullOrEmpty(gatewayName))
            {
                throw new ArgumentNullException("gatewayName");
            }
            if (identifiers == null)
            {
                throw new ArgumentNullException("identifiers");
            }

            GatewayName = gatewayName;
            Identifiers = identifiers;
        }

        public string GatewayName { get; private set; }

        public GatewayIdentifier[] Identifiers { get; private set; }
    }
}
