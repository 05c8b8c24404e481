/*
 * Maps farm names and zone names to their optimal gateway settings, each in its own dictionary, so
 * a farm lookup never sees zone entries and a zone lookup never sees farm entries.
 * OptimalGatewayConfiguration pairs a gateway with a flag for use on direct access.
 */
using System;
using System.Collections.Generic;

using com.obrotro.wing.core;

namespace com.obrotro.wi.config
{
    public class OptimalGatewayForFarmsConfiguration
    {
        private readonly Dictionary<String, OptimalGatewayConfiguration> farmGateways;
        private readonly Dictionary<String, OptimalGatewayConfiguration> zoneGateways;

        /// <summary>
        /// Both dictionaries use StringComparer.InvariantCultureIgnoreCase, so "FarmA" and "farma"
        /// resolve to the same entry.
        /// </summary>
        public OptimalGatewayForFarmsConfiguration()
        {
            farmGateways = new Dictionary<String, OptimalGatewayConfiguration>(
                StringComparer.InvariantCultureIgnoreCase);
            zoneGateways = new Dictionary<String, OptimalGatewayConfiguration>(
                StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns false and leaves gateway null when the farm has no entry; a null farm name makes
        /// TryGetValue throw ArgumentNullException.
        /// </summary>
        public bool TryGetGatewayForFarm(String farm, out OptimalGatewayConfiguration gateway)
        {
            return farmGateways.TryGetValue(farm, out gateway);
        }

        /// <summary>
        /// Indexer assignment replaces any existing entry for the same name, compared
        /// case-insensitively, instead of throwing on a duplicate.
        /// </summary>
        public void SetGatewayForFarm(String farm, OptimalGatewayConfiguration gateway)
        {
            farmGateways[farm] = gateway;
        }

        public bool TryGetGatewayForZone(String zone, out OptimalGatewayConfiguration gateway)
        {
            return zoneGateways.TryGetValue(zone, out gateway);
        }

        public void SetGatewayForZone(String zone, OptimalGatewayConfiguration gateway)
        {
            zoneGateways[zone] = gateway;
        }
    }

    public class OptimalGatewayConfiguration
    {
        public GatewayState OptimalGateway { get; set; }

        public bool EnabledOnDirectAccess { get; set; }
    }
}
