/*
 * Builds a per-store view of gateways, access level and beacons from the store, the service list
 * and the known gateway details. The constructor first sets every property to an empty value,
 * then, for a non-null store, hands off to GetRoamingInfo. That method finds the store's service,
 * resolves gateway references to names through a lookup by ID, and copies the service's gateway
 * and beacon lists into the properties.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.Stores.Model.ServiceRecord;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{

    public class StoreGatewaysAssociation
    {
        public const int MinExternalBeaconsCount = 2;
        #region Constructor
        /// <summary>
        /// Initializes an instance of the StoreGatewaysAssociation class.
        /// </summary>
        /// <param name="store">The store.</param>
        public StoreGatewaysAssociation(StoreDisplayDTO store, List<ServiceDTO> services, List<GatewayDTO> allGatewayDetails)
        {
            Logger.TraceInfo("Creating StoreGatewaysAssociation.");

            // initialize all properties to safe defaults
            Store = new StoreDisplayDTO();
            InternalBeacons = new List<BeaconDTO>();
            ExternalBeacons = new List<BeaconDTO>();
            DefaultGateway = string.Empty;
            OtherGateways = new List<string>();
            AllGateways = new List<GatewayDTO>();
            AccessLevel = string.Empty;

            // A null store keeps every property at the empty defaults set above and skips the
            // lookup entirely.
            if (store == null)
            {
                Logger.TraceInfo("StoreGatewaysAssociation called with (null) store");
                return;
            }

            GetRoamingInfo(store, services, allGatewayDetails);
        }

        #endregion Constructor

        #region Properties 
        public StoreDisplayDTO Store { get; private set; }
        public List<string> OtherGateways { get; private set; }
        public List<GatewayDTO> AllGateways { get; private set; }
        public string DefaultGateway { get; private set; }
        public string AccessLevel { get; private set; }
        public List<BeaconDTO> InternalBeacons { get; private set; }
        public List<BeaconDTO> ExternalBeacons { get; private set; }
        #endregion Properties

        /// <summary>
        /// Overwrites the defaults set by the constructor; it is only called once the store is
        /// known to be non-null.
        /// </summary>
        private void GetRoamingInfo(StoreDisplayDTO store, List<ServiceDTO> services, List<GatewayDTO> allGatewayDetails)
        {
            Store = store;
            // The store's site summary is cast to Utils.SiteSummaryBase to read its service
            // reference, so any other summary type throws an InvalidCastException here.
            var roamingService = services.FirstOrDefault(x => x.ServiceRef.Equals(((Utils.SiteSummaryBase)Store.StoreSiteSummary).IISSiteDetails.GetServiceRef()));
            // With no matching service, an empty reference list stands in, so the steps below
            // yield no gateways.
            var serviceGateways = roamingService != null ? roamingService.GatewayRefs : new List<GatewayRefDto>();

            // When gateway details are null, DefaultGateway and AccessLevel stay empty strings and
            // OtherGateways stays an empty list.
            if (allGatewayDetails != null)
            {
                // ToDictionary throws if two gateway details share an ID.
                var gatewayNameLookup = allGatewayDetails.ToDictionary(gw => gw.ID, gw => gw.Name);
                // FirstOrDefault yields null, not an empty string, when no default reference
                // resolves to a name.
                DefaultGateway = serviceGateways
                    .Where(gwRef => gwRef.Default)
                    .Select(gwRef => gatewayNameLookup.GetOrDefault(gwRef.RefId))
                    .FirstOrDefault(name => name != null);

                // For example, references A (default), B and C, with C missing from the details,
                // give A's name here, so access is public, and OtherGateways holds only B's name.
                AccessLevel = string.IsNullOrEmpty(DefaultGateway) ? Resources.StoreDisplayDTO_StoreAccessInternal : Resources.StoreDisplayDTO_StoreAccessPublic;

                Logger.TraceInfo("Store '{0}' can be accessed from '{1}'", Store.Name, AccessLevel);

                OtherGateways = serviceGateways
                    .Where(gwRef => !gwRef.Default)
                    .Select(gwRef => gatewayNameLookup.GetOrDefault(gwRef.RefId))
                    .Where(name => name != null)
                    .ToList();
            }

            // Load the available Gateways
            AllGateways = serviceGateways != null ? GatewayUtilities.PopulateGatewayReferences(serviceGateways, allGatewayDetails) : new List<GatewayDTO>();
            if (AllGateways.Count <= 0)
            {
                Logger.TraceInfo("No Gateways are configured for the store {0}.", store.Name);
            }
            else
            {
                Logger.TraceInfo("{0} gateways found for store '{1}'", AllGateways.Count, Store.Name);                
            }
           
            // Load the Beacons
            InternalBeacons = roamingService != null ? roamingService.InternalBeacons : new List<BeaconDTO>();
            Logger.TraceInfo("{0} internal beacons found for store '{1}'", InternalBeacons.Count, Store.Name);
            
            ExternalBeacons = roamingService != null ? roamingService.ExternalBeacons : new List<BeaconDTO>();
            Logger.TraceInfo("{0} external beacons found for store '{1}'", ExternalBeacons.Count, Store.Name);
        }
    }
}
