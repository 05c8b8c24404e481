/*
 * Extends a store gateway with its remote access type and whether it is the site's default
 * gateway, either from a key alone or by copying an existing gateway's settings; both added values
 * have private setters, so they are fixed at construction.
 */
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

using Obrotro.DeliveryServices.CoreUtilities;

namespace Obrotro.StoreFront.Model.Store
{
    public sealed class RegisteredGatewaySummary : StoreGateway
    {
        public StoreFront.Model.Roaming.RemoteAccessType RemoteAccessType { get; private set; }

        /// <summary>
        /// Whether the Gateway is the default gateway, as there needs to be one Default Gateway per site (if any Gateways are set)
        /// </summary>
        public bool Default { get; private set; }

        /// <summary>
        /// Leaves Default false and RemoteAccessType at its type's default value.
        /// </summary>
        public RegisteredGatewaySummary(string key)
            : base(key)
        {
            
        }

        /// <summary>
        /// The key goes through the base constructor; the other gateway settings are then assigned
        /// one by one from storeGateway.
        /// </summary>
        public RegisteredGatewaySummary(StoreGateway storeGateway, Roaming.RemoteAccessType remoteAccessType, bool defaultGateway)
            : base(storeGateway.Key)
        {
            Default = defaultGateway;
            RemoteAccessType = remoteAccessType;
            Address = storeGateway.Address;
            Hostnames = storeGateway.Hostnames;
            Name = storeGateway.Name;
            RequestTicketTwoSTAs = storeGateway.RequestTicketTwoSTAs;
            SecureTicketAuthorityUrls = storeGateway.SecureTicketAuthorityUrls;
            SessionReliability = storeGateway.SessionReliability;
            StasBypassDuration = storeGateway.StasBypassDuration;
            StasUseLoadBalancing = storeGateway.StasUseLoadBalancing;
        }
    }
}
