/*
 * Builds the optimal-gateway-for-farms mapping from configuration. Create keeps only entries that
 * name an optimal gateway and checks that no farm name or zone appears under more than one entry.
 * It then turns each entry's gateway into a GatewayState and assigns one shared
 * OptimalGatewayConfiguration object to every farm and zone that entry lists. Each validation
 * failure is logged, traced and thrown as ConfigurationErrorsException, so Create returns no
 * partial configuration.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using com.obrotro.wi.config;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Manager
{
    public class OptimalGatewaysForFarmsConfigurationParser :
        AbstractBaseConfigurationParser<OptimalGatewayForFarmsConfigurationSection>
    {
        public static readonly string DefaultSectionName = "obrotro.deliveryservices/optimalGatewayForFarmsCollection";

        public OptimalGatewaysForFarmsConfigurationParser() : base(DefaultSectionName)
        {
        }

        public OptimalGatewayForFarmsConfiguration Create()
        {
            var ogfSection = GetConfigurationSection();
            var config = new OptimalGatewayForFarmsConfiguration();
            // Entries without an OptimalGateway element are dropped before the duplicate check, so
            // their farms and zones are neither checked nor mapped.
            var entries = ogfSection.OptimalGatewayForFarmsCollection.Entries().Where((og) => og.OptimalGateway != null).ToList();
            // The duplicate check runs before any SetGatewayForFarm or SetGatewayForZone call, so
            // a clash stops Create before the mapping is filled.
            VerifyNoDuplicates(entries);
            foreach (OptimalGatewayForFarmsElement entry in entries)
            {
                GatewayState gatewayState = ToGatewayState(entry.OptimalGateway);
                // A gateway named "_" yields a null state. The farms and zones of that entry are
                // then mapped to a null configuration rather than skipped.
                OptimalGatewayConfiguration optimalGatewayConfig = (gatewayState == null) ? null : new OptimalGatewayConfiguration()
                {
                    OptimalGateway = gatewayState,
                    EnabledOnDirectAccess = entry.EnabledOnDirectAccess,
                };
                GetFarmNames(entry).ForEach((farm) => config.SetGatewayForFarm(farm, optimalGatewayConfig));
                GetZones(entry).ForEach((zone) => config.SetGatewayForZone(zone, optimalGatewayConfig));
            }
            return config;
        }

        /// <summary>
        /// A missing Farms element gives an empty list, as a missing Zones element does in
        /// GetZones. This lets both helpers be used without null checks in the loop and in
        /// VerifyNoDuplicates.
        /// </summary>
        private static List<string> GetFarmNames(OptimalGatewayForFarmsElement optimalGatewayForFarms)
        {
            var farms = optimalGatewayForFarms.Farms;
            return farms == null ? new List<string>() : farms.FarmNames.ToList();
        }

        private static List<string> GetZones(OptimalGatewayForFarmsElement optimalGatewayForFarms)
        {
            var zones = optimalGatewayForFarms.Zones;
            return zones == null ? new List<string>() : zones.ZoneUids.ToList();
        }

        private static GatewayState ToGatewayState(GatewayElement optimalGateway)
        {
            if (optimalGateway.Name == "_")
                return null;

            // The count check comes first so that First below never runs on an empty collection.
            // Only the first hostname becomes the SSL proxy host, and any others are not parsed.
            if (optimalGateway.Hostnames.Count < 1)
            {
                ResourcesLogger.LogOptimalGatewayMustHaveAtLeastOneHostname(optimalGateway.Name);
                string errorMessage = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastOneHostname(optimalGateway.Name);
                TraceHelper.Tracer.WriteError(errorMessage);
                throw new ConfigurationErrorsException(errorMessage);
            }

            var sslProxyHost = HostAndPortParser.Parse(optimalGateway.Hostnames.Values.First());

            var address = !string.IsNullOrEmpty(optimalGateway.Address) ? optimalGateway.Address : null;

            var staGroup = GatewaysConfigurationParser.ToStaGroup(optimalGateway);

            // Two tickets need at least two STA URLs. For example, UseTwoTickets with one STA URL
            // is rejected, and so is UseTwoTickets with none, where ToStaGroup returned null.
            if (optimalGateway.UseTwoTickets && (staGroup == null || staGroup.StaURLs.Count < 2))
            {
                ResourcesLogger.LogOptimalGatewayMustHaveAtLeastTwoStaURLs(optimalGateway.Name);
                string errorMessage = ResourcesLocaliser.OptimalGatewayForFarm_OptimalGatewayMustHaveAtLeastTwoStaURLs(optimalGateway.Name);
                TraceHelper.Tracer.WriteError(errorMessage);
                throw new ConfigurationErrorsException(errorMessage);
            }

            return new GatewayState
            {
                Name = optimalGateway.Name,
                Address = address,
                SSLProxyHost = sslProxyHost,
                StaClient = WingStaClientUtilities.GetWingStaClient(staGroup),
                EnableSessionReliability = optimalGateway.EnableSessionReliability,
                UseTwoTickets = optimalGateway.UseTwoTickets,
            };
        }

        private void VerifyNoDuplicates(List<OptimalGatewayForFarmsElement> entries)
        {
            // Farm names from all entries are flattened into one sequence, and the first value
            // that Duplicates yields is reported. For example, entries listing F1,F2 and F2 give
            // F1,F2,F2. Zones are checked the same way afterwards.
            var duplicateFarmMapping = entries.SelectMany(GetFarmNames).Duplicates().FirstOrDefault();

            if (duplicateFarmMapping != null)
            {
                ResourcesLogger.LogMultipleOptimalGatewaysFoundForFarm(duplicateFarmMapping);
                var errorMessage = ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForFarm(duplicateFarmMapping);
                TraceHelper.Tracer.WriteError(errorMessage);
                throw new ConfigurationErrorsException(errorMessage);
            }

            var duplicateZoneMapping = entries.SelectMany(GetZones).Duplicates().FirstOrDefault();

            if (duplicateZoneMapping != null)
            {
                ResourcesLogger.LogMultipleOptimalGatewaysFoundForZone(duplicateZoneMapping);
                var errorMessage = ResourcesLocaliser.OptimalGatewayForFarm_MultipleOptimalGatewaysFoundForZone(duplicateZoneMapping);
                TraceHelper.Tracer.WriteError(errorMessage);
                throw new ConfigurationErrorsException(errorMessage);
            }
        }
    }
}
