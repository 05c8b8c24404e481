/*
 * Chooses the authentication type to record for a gateway from a primary type and a fallback type.
 */
using System;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO
{
    public static class DiscoveryDtoUtilities
    {
        /// <summary>
        /// A SmartCard primary defers to the fallback, except that a fallback of None or SmartCard
        /// becomes GatewayKnows. Any other primary is returned unchanged, and the fallback is not
        /// checked. For example, (SmartCard, RSA) gives RSA, (SmartCard, None) gives GatewayKnows
        /// and (Domain, 0) gives Domain. A checked value outside the named members, such as 0,
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static authType GetGatewayAuthType(authType primaryAuthType, authType fallbackAuthType)
        {
            switch (primaryAuthType)
            {
                case authType.SmartCard:
                    switch (fallbackAuthType)
                    {
                        case authType.None:
                        case authType.SmartCard:
                            return authType.GatewayKnows;
                        case authType.Domain:
                        case authType.RSA:
                        case authType.DomainAndRSA:
                        case authType.SMS:
                        case authType.GatewayKnows:
                            return fallbackAuthType;
                        default:
                            throw new ArgumentOutOfRangeException("fallbackAuthType");
                    }
                case authType.None:
                case authType.Domain:
                case authType.RSA:
                case authType.DomainAndRSA:
                case authType.SMS:
                case authType.GatewayKnows:
                    return primaryAuthType;
                default:
                    throw new ArgumentOutOfRangeException("primaryAuthType");
            }
        }
    }
}
