/*
 * Extension helpers that keep a store's two gateway collections, Gateways and
 * OptimalGatewaysForFarms, in line with a roaming gateway. Entries are matched by comparing each
 * entry's Key to the roaming gateway's Id. Other helpers check whether gateway or
 * receiver-for-web-site settings point at a given host, comparing host names without regard to
 * case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.StoreFront.Model.Roaming;
using Obrotro.StoreFront.Model.Roaming.NetScalerConfiguration;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.StoreFront.Roaming
{
    /// <summary>
    /// Extension methods for helping dealing with roaming
    /// </summary>
    public static class RoamingExtensions
    {
        public static void UpdateStoreGateways(this StoreService storeService, RoamingGateway gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            // The store's gateway list is updated first, then the per-farm optimal gateway list,
            // so both refer to the same gateway.
            storeService.Gateways.Update(gateway);
            storeService.OptimalGatewaysForFarms.UpdateGateway(gateway);
        }  

        public static bool StoreUsesGateway(this StoreService storeService, RoamingGateway gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            // The match ignores case, so Key "GW1" matches Id "gw1". The result is true when
            // either collection holds the id.
            return
                storeService.OptimalGatewaysForFarms.Any(gw => gw.Key.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase)) ||
                storeService.Gateways.Any(gw => gw.Key.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));
        }

        public static bool StoreUsesRoamingGateway(this StoreService storeService, List<RoamingGateway> gateways)
        {
            if (gateways == null)
            {
                throw new ArgumentNullException("gateways");
            }

            var gatewayIdList = storeService.Gateways.Select(gaw => gaw.Key);
            var srcGatewayIdList = gateways.Select(srcGaw => srcGaw.Id);
            // Intersect uses default string equality, so unlike StoreUsesGateway this match is
            // case-sensitive: "GW1" and "gw1" do not match. An empty gateway list gives false.
            return gatewayIdList.Intersect(srcGatewayIdList).Any();
        }

        public static bool StoreUsesOptimalGateway(this StoreService storeService, List<RoamingGateway> gateways)
        {
            if (gateways == null)
            {
                throw new ArgumentNullException("gateways");
            }

            var gatewayIdList = storeService.OptimalGatewaysForFarms.Select(gaw => gaw.Key);
            var srcGatewayIdList = gateways.Select(srcGaw => srcGaw.Id);
            // Same case-sensitive set test as StoreUsesRoamingGateway, but against the optimal
            // gateway list.
            return gatewayIdList.Intersect(srcGatewayIdList).Any();
        }

        public static void RemoveStoreGateway(this StoreService storeService, RoamingGateway gateway)
        {
            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            // Remove from store && Optimal Gateway List
            storeService.Gateways.RemoveAll(gateway1 => gateway1.Key.Equals(gateway.Id));
            // Both removals use string.Equals, which is ordinal and case-sensitive. An entry whose
            // Key differs from the Id only in case is kept.
            storeService.OptimalGatewaysForFarms.RemoveAll(gateway1 => gateway1.Key.Equals(gateway.Id));
        }

        /// <summary>
        /// Check if given gateway configuration is for the given server
        /// </summary>
        public static bool GatewayIsForServer(this Gateway gateway, Uri hostbaseUrl)
        {
            if (gateway.ReceiverForWebSites == null || !gateway.ReceiverForWebSites.Any())
            {
                // A gateway with no receiver-for-web-site entries is treated as valid for any
                // host.
                return true;
            }

            var host = hostbaseUrl.Host;

            //All "receiver for web sites" must agree with our host.
            var result = gateway.ReceiverForWebSites
                .All(rfw => rfw.ReceiverUri != null && rfw.ReceiverUri.Host.Equals(host, StringComparison.OrdinalIgnoreCase));

            // One entry with a null ReceiverUri, or with a different host, makes the whole result
            // false. Port and path are not compared.
            return result;
        }

        /// <summary>
        /// Check if given RFW configuration is for the given server
        /// </summary>
        public static bool ReceiverForWebsiteIsForServer(this ReceiverForWebSite receiverForWebSite, Uri hostbaseUrl)
        {
            if (hostbaseUrl == null)
            {
                throw new ArgumentNullException("hostbaseUrl");
            }

            var host = hostbaseUrl.Host;
            
            // A null ReceiverUri gives false instead of throwing. Only the host is compared,
            // ignoring case.
            return (receiverForWebSite.ReceiverUri != null) && receiverForWebSite.ReceiverUri.Host.Equals(host, StringComparison.OrdinalIgnoreCase);
        }
    }
}
