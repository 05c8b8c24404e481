namespace Obrotro.StoreFront.Roaming
{
    #region references

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
    using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
    using Obrotro.StoreFront.ConfigurationManager;
    using Obrotro.StoreFront.ConfigurationManager.Factory;
    using Obrotro.StoreFront.Model.Authentication;
    using Obrotro.StoreFront.Model.Common;
    using Obrotro.StoreFront.Model.Roaming;
    using Obrotro.StoreFront.Model.Store;
    using Obrotro.StoreFront.Roaming.Exceptions;
    using Obrotro.StoreFrontConfiguration;
    using Obrotro.StoreFrontConfiguration.Interfaces;
    using Obrotro.StoreFrontConfiguration.Model;
    using Obrotro.StoreFront.Roaming.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics;
    using CollectionUtils = Obrotro.DeliveryServices.CoreUtilities.CollectionUtils;

    #endregion

    /// <summary>
    /// Roaming management class, used to make changes to the roaming configuration.
    /// </summary>
    public class RoamingManagement
    {
        /// <summary>
        /// NeverLaunchThroughGatewayId this is used to store an unused Gateway Id on null GatewayWithFarms.  
        /// It is needed to make sure when the Roaming.xml gets updated we generate the correct md5 hash
        /// </summary>
        private const string NeverLaunchThroughGatewayId = "_";

        /// <summary>
        /// LockedDownPropertyName is the Property name the lockdown setting is set against
        /// </summary>
        private const string LockedDownPropertyName = "LockedDown";

        /// <summary>
        /// The protocol name corresponding to the CarbonBasic protocol
        /// </summary>
        private const string GallaVikProtocolName = "GallaVik";

        /// <summary>
        /// Default beacon URI
        /// </summary>
        private const string DefaultBeacon = "http://ping.example";

        /// <summary>
        /// Default beacon ID
        /// </summary>
        private const string DefaultBeaconId = "3f744c88-795a-4182-af6e-c3d508321f26";

        /// <summary>
        /// The framework management.
        /// </summary>
        protected readonly IFrameworkManagement frameworkManagement;

        /// <summary>
        /// Initializes a new instance of the RoamingManagement class.
        /// </summary>
        /// <param name="frameworkManagement">
        /// The framework Management.
        /// </param>
        public RoamingManagement(IFrameworkManagement frameworkManagement)
        {
            this.frameworkManagement = frameworkManagement;
            
        }

        /// <summary>
        /// Remove's a gateway from all stores and then removes the gateway.
        /// </summary>
        /// <param name="roamingServiceGateway">
        /// Roaming gateway to remove.
        /// </param>
        /// <param name="roaming">
        /// Roaming service reference.
        /// </param>
        public void RemoveRoamingGateway(RoamingGateway roamingServiceGateway, RoamingService roaming)
        {
            IEnumerable<StoreService> stores =
                frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(roaming.SiteId)).Cast
                    <StoreService>().Where(store => store.StoreUsesGateway(roamingServiceGateway));

            // Each store that uses the gateway is updated, refreshed and saved on its own, so a
            // failure part way through leaves the earlier stores already saved.
            foreach (var store in stores)
            {
                store.RemoveStoreGateway(roamingServiceGateway);
                // A fresh RoamingManagement over the same frameworkManagement is used here; the
                // refresh runs after the gateway is removed from the store so the service records
                // and account no longer list it, and before Save so the saved store matches the
                // refreshed roaming data.
                new RoamingManagement(frameworkManagement).RefreshStoreRemoteAccess(store, roaming);
                store.Save();
            }


            var authService =
                frameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(roaming.SiteId)).Cast
                    <AuthenticationService>().ToList();

            var netscalers =
                authService.Where(auth => auth.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().Any());
            foreach (var auth in netscalers)
            {
                var netsc = auth.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
                if (netsc != null && netsc.NetscalerGateways.Uses(roamingServiceGateway))
                {
                    
                    // Authentication gateways are matched by Name against the roaming gateway Id,
                    // the same key AddGatewayToStore uses when it registers them.
                    netsc.NetscalerGateways.RemoveAll(gw => gw.Name.Equals(roamingServiceGateway.Id));


                    // Once the last authentication gateway is gone the basic gateway protocol is
                    // switched off. First throws if that protocol is not among the choices, which
                    // aborts the removal before auth.Save.
                    if (!netsc.NetscalerGateways.Any())
                    {
                        // Only the Enabled flag changes; the protocol choice itself stays in the
                        // list so it can be turned back on later.
                        auth.Authentication.ProtocolChoices.First(prot => prot.Name.Equals(GallaVikProtocolName)).
                            Enabled = false;
                    }
                    
                    auth.Save();
                }
            }

            if (roamingServiceGateway.NetScalerTrustCertificates != null && roamingServiceGateway.NetScalerTrustCertificates.Any())
            {
                var certManagement = new CertificateManagement();

                //Remove CAG trust certificates
                var certificateThumbprints = roamingServiceGateway.NetScalerTrustCertificates.Select(cert => cert.Thumbprint);

                var allRoamingServices = frameworkManagement.GetRootConfigBasedFeatures
                    (new RoamingServiceFactory()).Cast<Model.Roaming.RoamingService>();

                // Thumbprints still referenced by any other gateway, in any roaming service, are
                // collected so that a certificate shared between gateways is kept. A gateway whose
                // NetScalerTrustCertificates is null would make SelectMany throw here.
                var allOtherThumbprints =
                    allRoamingServices.SelectMany(roam => roam.Roaming.Gateways).Where(gw => gw.Id != roamingServiceGateway.Id).SelectMany(gw2 => gw2.NetScalerTrustCertificates).
                        Select(gw3 => gw3.Thumbprint).ToList();

                // The comparison ignores case, so the same thumbprint written in different case
                // counts as still in use and is not removed.
                foreach (var certThumbprint in certificateThumbprints.Where(certThumbprint => !allOtherThumbprints.Contains(certThumbprint, StringComparer.OrdinalIgnoreCase)))
                {
                    certManagement.RemoveCertificate(certThumbprint);
                }
            }

            // The gateway leaves the roaming configuration last, after the stores, authentication
            // services and certificates have been cleaned up. Saving the roaming service is left
            // to the caller.
            roaming.Roaming.Gateways.RemoveAll(gw => gw.Id.Equals(roamingServiceGateway.Id));
            
        }


        /// <summary>
        /// Updates the Gateway settings for all Stores using the Gateway, based on the input gateway and whether the gateway is registered in that store.
        /// </summary>
        /// <param name="roamingServiceGateway">
        /// The roaming service gateway.
        /// </param>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        public void UpdateGatewaySettingsForStore(RoamingGateway roamingServiceGateway, RoamingService roaming)
        {
            if (roamingServiceGateway == null)
            {
                throw new ArgumentNullException("roamingServiceGateway");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::UpdateGatewaySettingsForStore: Refresh store using gateway: {0}", roamingServiceGateway.Id));

                IEnumerable<StoreService> stores =
                    frameworkManagement.
                        GetRootConfigBasedFeatures(new StoreServiceFactory(roaming.SiteId)).Cast<StoreService>().Where(
                            store => store.StoreUsesGateway(roamingServiceGateway));

                foreach (var store in stores)
                {
                    // The store's copy of the gateway is updated before the refresh so the rebuilt
                    // service record carries the new settings.
                    store.UpdateStoreGateways(roamingServiceGateway);
                    RefreshStoreRemoteAccess(store, roaming);
                    store.Save();
                }

                IEnumerable<IConfigBasedFeature> authService =
                    frameworkManagement.GetRootConfigBasedFeatures(new AuthenticationServiceFactory(roaming.SiteId)).ToList();


                IEnumerable<AuthenticationService> netscalers =
                    authService.Cast<AuthenticationService>().Where(
                        auth => auth.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().Any());

                foreach (var auth in netscalers)
                {
                    var netsc = auth.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
                    if (netsc != null && netsc.NetscalerGateways.Uses(roamingServiceGateway))
                    {
                        // Only authentication services that already reference this gateway are
                        // changed and saved; the rest are left untouched.
                        netsc.NetscalerGateways.Update(roamingServiceGateway); 
                        auth.Save();
                    }
                }

            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::UpdateGatewaySettingsForStore: Failed to update Gateway settings for Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Refresh store remote access.
        /// </summary>
        /// <param name="store">
        /// Store to sync accounts on.
        /// </param>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        public void RefreshStoreRemoteAccess(StoreService store, RoamingService roaming)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::RefreshStoreRemoteAccess: Store {0}", store));

                
                // Order matters: beacons are settled first so that the service records built
                // afterwards copy the current beacons, and the account is fixed before the store's
                // own service record document is written last.
                RefreshBeacons(roaming);
                RefreshAccount(store, roaming);
                RefreshServiceRecord(store, roaming);
                
                // This step rewrites the store's discovery service record XML from the roaming
                // data, so it must come after every change to the roaming records.
                RefreshStoreServiceRecord(store, roaming);

                Trace.WriteLine(string.Format("RoamingManagement::RefreshStoreRemoteAccess: Completed Store {0}", store));
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::RefreshStoreRemoteAccess: Failed to refresh remote access. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Clear beacons.
        /// </summary>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        /// <param name="beaconType">
        /// One of the values for BeaconType.
        /// </param>
        /// <param name="existingStores">
        /// The existing stores.
        /// </param>
        public void ClearBeacons(RoamingService roaming, BeaconType beaconType, List<StoreService> existingStores)
        {
            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::ClearBeacons: Beacon Type {0} ", beaconType));

                if (beaconType == BeaconType.Internal || beaconType == BeaconType.InternalAndExternal)
                {
                    // Clearing a list does not leave it empty for long: RefreshBeacons below adds
                    // the site base URL as the internal beacon and refills the external list with
                    // defaults whenever gateways exist.
                    roaming.Roaming.Beacons.Internal.Clear();
                }

                if (beaconType == BeaconType.External || beaconType == BeaconType.InternalAndExternal)
                {
                    roaming.Roaming.Beacons.External.Clear();
                }
                 

                // Per-store service records are rebuilt only after the beacons are refreshed so
                // each store sees the final beacon set. A null existingStores throws here.
                RefreshBeacons(roaming);
            
                foreach (var store in existingStores)
                {
                    RefreshStoreServiceRecord(store, roaming);
                }

                Trace.WriteLine(string.Format("RoamingManagementBase::ClearBeacons: Beacon Types {0} cleared", beaconType));
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::ClearInternalBeacons: Failed to clear internal beacons. {0}", exc));

                throw;
            }
        }

        /// <summary>
        /// Set beacons.
        /// </summary>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        /// <param name="existingStores">
        /// The existing stores.
        /// </param>
        /// <param name="internalBeacon">
        /// Internal beacon to set (optional)
        /// </param>
        /// <param name="externalBeacon">
        /// External beacon to set (optional)
        /// </param>
        public void SetBeacons(RoamingService roaming, List<StoreService> existingStores, Uri internalBeacon = null, Uri[] externalBeacon = null)
        {
            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(
                    string.Format(
                        "RoamingManagementBase::SetBeacons: Internal {0}, External {1}",
                        internalBeacon == null ? "NA" : internalBeacon.ToString(),
                        externalBeacon == null ? "NA" : externalBeacon.ToArrayString(","))); 

                if (internalBeacon != null)
                {
                    // Only one internal beacon is kept; setting it replaces any earlier ones and
                    // gives it a new random id.
                    roaming.Roaming.Beacons.Internal = new Beacons { new Beacon(Guid.NewGuid().ToString()) { Path = internalBeacon.AbsoluteUri } };
                }

                if (externalBeacon != null)
                {
                    // The supplied external beacons replace the existing list as a whole; an empty
                    // array clears it, and RefreshBeacons then refills it with defaults when
                    // gateways exist.
                    roaming.Roaming.Beacons.External.Clear();
                    foreach (var externalBeac in externalBeacon)
                    {
                        roaming.Roaming.Beacons.External.Add(new Beacon(Guid.NewGuid().ToString()) { Path = externalBeac.AbsoluteUri });
                    }
                }

                RefreshBeacons(roaming);

                foreach (var store in existingStores)
                {
                    RefreshStoreServiceRecord(store, roaming);
                }
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::SetBeacons: Failed to set beacons. {0}", exc));

                throw;
            }
        }

        /// <summary>
        /// The refresh store service record.
        /// </summary>
        /// <param name="store">
        /// The store.
        /// </param>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        public void RefreshStoreServiceRecord(StoreService store, RoamingService roaming)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::SyncStoreServiceRecord: Store {0}, Roaming {1} ", store, roaming));

                ServiceRecord storeServiceRecord =
                    roaming.Roaming.ServiceRecords.FirstOrDefault(sr => sr.ServiceRef.Equals(store.ServiceRef));

                if (storeServiceRecord == null)
                {
                    // A store without a service record gets an empty one added to the roaming
                    // configuration, so this method always leaves one record per store.
                    storeServiceRecord = new ServiceRecord(store.ServiceRef);
                    roaming.Roaming.ServiceRecords.Add(storeServiceRecord);
                }

                // Gateways come out in the roaming configuration order, filtered to those the
                // service record references; references to gateways no longer in roaming are
                // skipped.
                var gateways =
                    roaming.Roaming.Gateways.Where(gw => storeServiceRecord.Gateways.Select(srGw => srGw.Reference).Contains(gw.Id)).ToList();

                serviceListType serviceRecord = new serviceListType
                {
                    SRID = storeServiceRecord.Id,
                    Name = storeServiceRecord.Name,
                    Address = new addressType { Value = storeServiceRecord.Address },
                    type = storeServiceRecord.Type.ToString().ToLower()
                };

                List<gatewayType> gtList = new List<gatewayType>();
                foreach (var gateway in gateways)
                {

                    var defaultGateway =
                        storeServiceRecord.Gateways.Any(gw => gw.Reference.Equals(gateway.Id) && gw.Default);

                    authType auth;
                    // A smart card logon publishes its fallback (or GatewayKnows); every other
                    // logon is decided by Logon alone.
                    if (gateway.Logon == GatewayLogonType.SmartCard)
                    {
                        auth = DiscoveryDtoUtilities.GetGatewayAuthType(authType.SmartCard,
                            gateway.SmartCardFallback == GatewayLogonType.UsedForHDXOnly ? authType.None : (authType)Enum.Parse(typeof(authType), gateway.SmartCardFallback.ToString()));
                    }
                    else
                    {
                        switch (gateway.Logon)
                        {
                            case GatewayLogonType.RSA:
                                auth = authType.RSA;
                                break;
                            case GatewayLogonType.DomainAndRSA:
                                auth = authType.DomainAndRSA;
                                break;
                            case GatewayLogonType.SMS:
                                auth = authType.SMS;
                                break;
                            case GatewayLogonType.GatewayKnows:
                                auth = authType.GatewayKnows;
                                break;
                            case GatewayLogonType.Domain:
                                auth = authType.Domain;
                                break;
                            // Logon types not listed here are written as None rather than
                            // failing.
                            default:
                                auth = authType.None;
                                break;
                        }
                    }

                    var gt = new gatewayType
                    {
                        Auth = auth,
                        Edition = (editionType)Enum.Parse(typeof(editionType), gateway.Edition.ToString(), true),
                        Default = defaultGateway,
                        Location = gateway.Location != null ? gateway.Location.AbsoluteUri : "",
                        Name = gateway.Name,
                        RewriteMode = (rewriteModeType)Enum.Parse(typeof(rewriteModeType), gateway.RWMode, true)
                    };
                    gtList.Add(gt);
                }

                serviceRecord.Gateways = gtList.ToArray();


                var vpnacc = new beaconListType()
                {
                    Internal = storeServiceRecord.Beacons.Internal.Select(beac => beac.Path).ToArray(),
                    External = storeServiceRecord.Beacons.External.Select(beac => beac.Path).ToArray()
                };

                serviceRecord.Beacons = vpnacc;

                var document = XmlFormatter<serviceListType>.Format(serviceRecord);

                Trace.WriteLine(string.Format("RoamingManagementBase::SyncStoreServiceRecord: Store {0}, Document {1} ", store, document));

                // The store's discovery document is replaced in memory only; persisting it is up
                // to the caller's Save.
                store.DiscoveryService.ServiceRecord.LoadXml(document);

                Trace.WriteLine(string.Format("RoamingManagementBase::SyncStoreServiceRecord: Completed Store {0}", store));
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::SyncStoreServiceRecord: Failed to sync Store service record. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// The refresh beacons.
        /// </summary>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        public void RefreshBeacons(RoamingService roaming)
        { 

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine("RoamingManagementBase::RefreshBeacons: Started");
                // With no gateways there is no remote access, so every beacon, global and per
                // record, is cleared and nothing is filled back in.
                if (!roaming.Roaming.Gateways.Any())
                {
                    roaming.Roaming.Beacons.External.Clear();

                    roaming.Roaming.ServiceRecords.ForEach(srv =>
                    {
                        srv.Beacons.External.Clear();
                    });

                    roaming.Roaming.Beacons.Internal.Clear();
                    roaming.Roaming.ServiceRecords.ForEach(srv =>
                    {
                        srv.Beacons.Internal.Clear();
                    });

                    return;
                }

                // The first gateway that has a location becomes a candidate external beacon ahead
                // of the fixed default.
                var firstGw = roaming.Roaming.Gateways.FirstOrDefault(gw => gw.Location != null);

                var possibleBeacons = new Dictionary<string, string>();

                // internal (first configured gateway)
                if (firstGw != null)
                {
                    // Keyed by gateway Id; the default beacon Id differs from any real gateway Id,
                    // otherwise Add would throw on a duplicate key.
                    possibleBeacons.Add(firstGw.Id, firstGw.Location.AbsoluteUri);
                }

                // external (default)
                possibleBeacons.Add(DefaultBeaconId, DefaultBeacon);

                // An empty internal list falls back to the site's host base URL, so after this
                // line Internal[0] below always exists.
                if (!roaming.Roaming.Beacons.Internal.Any())
                {
                    roaming.Roaming.Beacons.Internal.Add(
                        new Beacon(Guid.NewGuid().ToString()) { Path = frameworkManagement.GetSite(roaming.SiteId).HostbaseUrl.AbsoluteUri });
                }

                // External beacons are filled only when none exist, so user-set external beacons
                // are never overwritten here.
                if (!roaming.Roaming.Beacons.External.Any())
                {
                    SetExternalBeacons(roaming.Roaming.Beacons.External, possibleBeacons);
                }

                foreach (var serviceRecord in roaming.Roaming.ServiceRecords)
                {
                    serviceRecord.Beacons.Internal.Clear();
                    // Each service record gets just the first internal beacon, while all external
                    // beacons are copied; clones keep the records from sharing beacon objects with
                    // the global list.
                    serviceRecord.Beacons.Internal.Add(roaming.Roaming.Beacons.Internal[0].Clone());
                    serviceRecord.Beacons.External.Clear();
                    serviceRecord.Beacons.External.AddRange(roaming.Roaming.Beacons.External.Clone());

                }
                Trace.WriteLine("RoamingManagementBase::RefreshBeacons: Completed");
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagementBase::RefreshBeacons: Failed to refresh roaming beacons. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// This method will refresh the Discovery and remote access service Records for a given store.  If needed given a 
        /// new default gateway it will replace the old default with the new default one in the service record.
        /// This method will call Roaming Save/Serialize but will not call the Store Save method.
        /// </summary>
        /// <param name="roaming">
        /// RoamingService containing all service records
        /// </param>
        /// <param name="store">
        /// The store service instance.
        /// </param>
        /// <param name="newDefaultGateway">
        /// Optional new default gateway to be used when refreshing the service records
        /// </param>
        /// <param name="useVpn">
        /// Whether the store should be enabled for full VPN access i.e. installs SSONCHelper and uses a 
        /// proxy to launch ica files 
        /// </param>
        protected void RefreshServiceRecord(StoreService store, RoamingService roaming, StoreGateway newDefaultGateway = null, bool useVpn = false)
        {
            // Every store gateway is listed in each record; optimal gateways flagged never-launch
            // are left out because they carry the placeholder id rather than a real gateway.
            var allGwRefs = store.Gateways.Select(gw => gw.Key).ToList();
            var allOptimalGws = store.OptimalGatewaysForFarms.Where(opt => opt.NeverLaunchThroughGateway == false).Select(gw => gw.Key).ToList();

            // Both the store's own record and its full VPN record, whose ref is built from the
            // store ref with the VPN format, are updated together.
            var discoveryServices =
                roaming.Roaming.ServiceRecords.Where(
                    sr =>
                        sr.ServiceRef.Equals(store.ServiceRef) 
                        || sr.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef))).ToList();
            var serviceRecordsAdded = false;

            // Create discovery Record if there isnt one
            if (discoveryServices.FirstOrDefault(sr => sr.Type == ServiceType.Store) == null)
            {
                var discoveryPath = HostUtilities.JoinUrlFragments(store.VirtualPath, "/discovery");
                // The record id is the CRC32 of the lower-cased discovery path, so the same store
                // path always yields the same id; for example two stores whose paths differ only
                // in case would clash.
                roaming.AddGlobalService(store, CRC32Calculator.GetCRC32Hash(discoveryPath.ToLower()), string.Empty, store.FriendlyName, discoveryPath);
                serviceRecordsAdded = true;
            }

            // Create remote access service Record if there isnt one
            if (useVpn)
            {
                if (discoveryServices.FirstOrDefault(sr => sr.Type == ServiceType.VPN) == null)
                {
                    var remoteAccessPath = HostUtilities.JoinUrlFragments(store.VirtualPath, "/discovery");
                    // The remote access record is hashed from the same discovery path but passes
                    // an empty address and the extra true flag to AddGlobalService.
                    roaming.AddGlobalService(store, CRC32Calculator.GetCRC32Hash(remoteAccessPath.ToLower()), string.Empty, store.FriendlyName, string.Empty, true);
                    serviceRecordsAdded = true;
                }
            } 

            // If our record needs to be refreshed, reget the service lists
            if (serviceRecordsAdded)
            {
                // The list was materialised with ToList earlier, so newly added records are only
                // seen after querying again.
                discoveryServices =
                    roaming.Roaming.ServiceRecords.Where(
                        sr =>
                            sr.ServiceRef.Equals(store.ServiceRef) 
                            || sr.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef))).ToList();
            }

            // Add Gateways To the service references 
            foreach (ServiceRecord service in discoveryServices)
            {
                var defaultRef = service.Gateways.FirstOrDefault(gw => gw.Default);

                string defaultId = string.Empty;
                // A new default wins; otherwise the previous default is kept if that gateway is
                // still on the store, and with neither no gateway is default.
                if (newDefaultGateway != null)
                {
                    defaultId = newDefaultGateway.Key;
                }
                else if(defaultRef != null)
                {
                    defaultId = defaultRef.Reference;
                }

                // The gateway list is rebuilt from scratch so gateways removed from the store drop
                // out of every record.
                service.Gateways.Clear();
                foreach (var gwId in allGwRefs)
                {
                    service.Gateways.Add(new ServiceRecordGateway(gwId) { Default = defaultId.Equals(gwId) });
                }

                service.OptimalGateways.Clear();
                foreach (var gwId in allOptimalGws)
                {
                    service.OptimalGateways.Add(new ServiceRecordOptimalGateway(gwId));
                }
            }
        }

        /// <summary>
        /// The refresh account.
        /// </summary>
        /// <param name="store">
        /// The store.
        /// </param>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        protected void RefreshAccount(StoreService store, RoamingService roaming)
        {
            var account = roaming.Roaming.Accounts.FirstOrDefault(account1 => account1.AnnotatedServiceRecords.Any(service => service.ServiceRef.Equals(store.ServiceRef)));

            if (account == null)
            {
                // A store without an account gets one with no remote access; the check below
                // raises it to StoresOnly when the store has gateways.
                account = roaming.AddGlobalAccount(store, Guid.NewGuid().ToString(), store.FriendlyName, string.Empty, true, UpdaterType.Obrotro, RemoteAccessType.None);
            }

            var allGateways = store.Gateways.Select(gw => gw.Key).ToList();

            // With no gateways the full VPN annotation is dropped and remote access is turned off.
            if (!allGateways.Any())
            {
                account.AnnotatedServiceRecords.RemoveAll(
                    annRec =>
                    annRec.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef)));
                account.RemoteAccessType = RemoteAccessType.None;
            }
            else
            {
                // An existing access type other than None, such as FullVPN, is kept unchanged.
                if (account.RemoteAccessType == RemoteAccessType.None)
                {
                    account.RemoteAccessType = RemoteAccessType.StoresOnly;
                }
            }
        }

        /// <summary>
        /// Set external beacons for a roaming service, fills up to 2 external beacons with predefined entries
        /// </summary>
        /// <param name="beacons">
        /// Beacon collection to fill.
        /// </param>
        /// <param name="possibleBeacons">
        /// List of possible beacons to add.
        /// </param>
        private static void SetExternalBeacons(Model.Roaming.Beacons beacons, Dictionary<string, string> possibleBeacons)
        {
            // Fills to at most two beacons, skipping paths already present regardless of case. The
            // loop stops once a pass adds nothing, so with fewer unique candidates it ends with
            // fewer than two.
            while (beacons.Count < 2)
            {
                var countBefore = beacons.Count;

                foreach (var possibleBeacon in possibleBeacons)
                {
                    if (beacons.Count < 2 && !beacons.Any(beacon => beacon.Path.Equals(possibleBeacon.Value, StringComparison.OrdinalIgnoreCase)))
                    {
                        beacons.Add(new Beacon(possibleBeacon.Key) { Path = possibleBeacon.Value });
                    }
                }

                if (beacons.Count == countBefore)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// This method removes all roaming configuration of the store in question from
        /// the given roaming service
        /// </summary>
        /// <param name="store">Store who's configuration should be removed from roaming</param>
        /// <param name="roaming">Roaming service to remove from</param>
        public void RemoveStoreRoamingConfiguration(StoreService store, RoamingService roaming)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }
            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            // This query is lazy; it is evaluated inside RemoveAll against the list being changed,
            // matching records by service ref ignoring case.
            var serviceRecords = roaming.Roaming.ServiceRecords.Where(serv => serv.ServiceRef.Equals(store.ServiceRef, StringComparison.OrdinalIgnoreCase));
            
            roaming.Roaming.ServiceRecords.RemoveAll(rec => serviceRecords.Contains(rec));

            // Find fullVPN account that uses this store and remove annotated service
            // Note that this will leave any other annotated gateways on the account in tact (they flipped store full vpn to none which is no longer valid)
            var storeAccounts = roaming.Roaming.Accounts.Where(account =>
                account.AnnotatedServiceRecords.Any(
                    service =>
                        service.ServiceRef.Equals(store.ServiceRef)
                        || service.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef))));

            // Accounts tied to either the store or its VPN record are removed whole, together with
            // any other annotated records they hold.
            roaming.Roaming.Accounts.RemoveAll(acc => storeAccounts.Contains(acc));
        }

        /// <summary>
        /// Add a gateway connection to a store
        /// </summary>
        /// <param name="store">
        /// Store to add gateway.
        /// </param>
        /// <param name="authentication">
        /// Authentication service for store.
        /// </param>
        /// <param name="roaming">
        /// Roaming service which contains the gateway configuration.
        /// </param>
        /// <param name="gateway">
        /// Gateway to add to the store.
        /// </param>
        /// <param name="isDefault">
        /// Is Default.
        /// </param>
        /// <param name="useVpn">
        /// Use Full VPN access
        /// </param>
        public void AddGatewayToStore(StoreService store, AuthenticationService authentication, RoamingService roaming, RoamingGateway gateway, bool isDefault, bool useVpn = false)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (authentication == null)
            {
                throw new ArgumentNullException("authentication");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::AddGatewaysToStore: Store {0}, Gateway {1} ", store, gateway));

                // Only gateways that can authenticate may be attached to a store.
                if (!gateway.AuthenticationCapable)
                {
                    throw new GatewayException(string.Format(Properties.Resources.NotAuthenticationGatewayError, gateway.Name, store));
                }

                var netsc = authentication.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
                if (netsc == null)
                {
                    throw new Exception("Authentication method not supported");
                }

                var authNetscalerGateways = netsc.NetscalerGateways;

                // Check the CAG is not already registered with the selected storefront
                authNetscalerGateways.RemoveAll(gw => gw.Name.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));

                // Register the CAG
                authNetscalerGateways.Add(gateway.GetAuthenticationGateway());

                var storeGateway = gateway.GetStoreGateway();

                //if this gateway already exists on the store, remove it and then add it again
                store.Gateways.RemoveAll(gw => gw.Key.Equals(gateway.Id, StringComparison.OrdinalIgnoreCase));

                store.Gateways.Add(storeGateway);

                // The service record is refreshed before the beacons and account, so the VPN
                // record exists before SetStoreFullVpn and RefreshAccount look for it.
                RefreshServiceRecord(store, roaming, isDefault ? storeGateway : null, useVpn);
                RefreshBeacons(roaming);
                SetStoreFullVpn(store, roaming, useVpn);
                RefreshAccount(store, roaming);

                RefreshStoreServiceRecord(store, roaming);

                Trace.WriteLine("RoamingManagement:AddGatewaysToStore, completed");

            }
            catch(Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::AddGatewaysToStore: Failed to add Gateway to Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Sets the store account remote access.
        /// </summary>
        /// <param name="store">
        /// The store.
        /// </param>
        /// <param name="roaming">
        /// The roaming.
        /// </param>
        /// <param name="enable">
        /// The enabled state of full vpn access.
        /// </param>
        public void SetStoreFullVpn(StoreService store, RoamingService roaming, bool enable)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::SetStoreFullVpn: Store {0}, Enabled {1} ", store, enable));

                var allGateways = store.Gateways.Select(gw => gw.Key).ToList();

                // Full VPN needs at least one gateway on the store; disabling is allowed with
                // none.
                if (enable && !allGateways.Any())
                {
                    throw new Exception("Store does not support remote access");
                }

                var account = roaming.Roaming.Accounts.GetAccountForStore(store);
                if (account == null)
                {
                    account = roaming.AddGlobalAccount(store, Guid.NewGuid().ToString(), store.FriendlyName, string.Empty, true, UpdaterType.Obrotro,
                                                  enable ? RemoteAccessType.FullVPN : RemoteAccessType.StoresOnly);
                }

                var vpnService = account.AnnotatedServiceRecords.FirstOrDefault(
                    annSr =>
                    annSr.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef)));

                // An existing VPN annotation with enable true leaves the account type as it is.
                if (vpnService == null && enable)
                {
                    AnnotatedServiceRecord vpnAccount = new AnnotatedServiceRecord
                    {
                        ServiceRef = string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef)
                    };
                    account.RemoteAccessType = RemoteAccessType.FullVPN;
                    account.AnnotatedServiceRecords.Add(vpnAccount);
                }
                else if (!enable)
                {
                    account.AnnotatedServiceRecords.RemoveAll(
                        annRec =>
                        annRec.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef)));
                    account.RemoteAccessType = RemoteAccessType.StoresOnly;
                    // Disabling also removes the VPN service record from roaming, not only the
                    // annotation on the account.
                    roaming.Roaming.ServiceRecords.RemoveAll(
                        sr => sr.ServiceRef.Equals(string.Format(StringFormatConstants.Roaming.ServiceRecordVpnAccountFormat, store.ServiceRef)));
                }

                Trace.WriteLine(string.Format("RoamingManagement::SetStoreFullVpn: Completed Store {0}", store));
            }
            catch(Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::SetStoreFullVpn: Failed to set Store VPN. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Add a gateway with farms to a store
        /// </summary>
        /// <param name="store">
        /// Store to add gateway.
        /// </param>
        /// <param name="roaming">
        /// Roaming service which contains the gateway configuration.
        /// </param>
        /// <param name="gateway">
        /// Gateway to add to the store.Could be null if neverLaunchThroughGateway is true
        /// </param>
        /// <param name="farmNames">
        /// Farm names that this gateway is an optimal launch for, can be null.
        /// </param>
        /// <param name="zoneNames">
        /// Zone names that this gateway is an optimal launch for, can be null.
        /// </param>
        /// <param name="neverLaunchThroughGateway">
        /// Never Launch Through Gateway.
        /// </param>
        /// <param name="enabledOnDirectAccess">
        /// Gateway With Farms Active When Launching Direct.
        /// </param>
        public void AddOptimalLaunchGatewayToStore(StoreService store, RoamingService roaming, RoamingGateway gateway, List<string> farmNames, List<string> zoneNames, bool neverLaunchThroughGateway = false, bool enabledOnDirectAccess = false)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            // A null gateway is only allowed for the never-launch entry, which uses the
            // placeholder id instead of a gateway.
            if (gateway == null && !neverLaunchThroughGateway)
            {
                throw new ArgumentNullException("gateway");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::AddOptimalLaunchGatewayToStore: Store {0}, Gateway {1} ", store, gateway));

                OptimalGatewayForFarms gwf;
                if (neverLaunchThroughGateway)
                {
                    // Make sure the store doesn't have another 'never' flag.
                    gwf = store.OptimalGatewaysForFarms.FirstOrDefault(gw => gw.NeverLaunchThroughGateway);
                    // At most one never-launch entry may exist per store, since all of them would
                    // share the same placeholder key.
                    if (gwf != null)
                    {
                        throw new Exception(Properties.Resources.RegisterNullGatewayExists);
                    }

                    gwf = new OptimalGatewayForFarms(NeverLaunchThroughGatewayId);
                }
                else
                {
                    // now make sure that it doesn't already exist.
                    gwf = store.OptimalGatewaysForFarms.FirstOrDefault(gw => gw.Key.Equals(gateway.Id));
                    if (gwf != null)
                    {
                        throw new Exception(Properties.Resources.RegisterOptimalGatewayExists);
                    }

                    gwf = new OptimalGatewayForFarms(gateway);
                }

                gwf.EnabledOnDirectAccess = enabledOnDirectAccess;

                if (farmNames != null)
                {
                    gwf.Farms.AddRange(farmNames);
                }

                if (zoneNames != null)
                {
                    gwf.Zones.AddRange(zoneNames);
                }

                store.OptimalGatewaysForFarms.Add(gwf);

                RefreshServiceRecord(store, roaming);

                Trace.WriteLine("RoamingManagement:AddOptimalLaunchGatewayToStore, completed");
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::AddOptimalLaunchGatewayToStore: Failed to add Gateway to Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Clears farm optimal launch gateway configuration for the store, this will set the last added gateway as default.
        /// </summary>
        /// <param name="store">
        /// Store to remove gateway.
        /// </param>
        /// <param name="roaming">
        /// Roaming service which contains the gateway configuration.
        /// </param>
        public void RemoveFarmsOptimalLaunchGatewayFromStore(StoreService store, RoamingService roaming)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveFarmsOptimalLaunchGatewayFromStore: Store {0}", store));

                // Removing all optimal gateways, including the never-launch entry, then rebuilding
                // the records drops them from every service record.
                store.OptimalGatewaysForFarms.Clear();

                RefreshServiceRecord(store, roaming);

                Trace.WriteLine("RoamingManagement:RemoveFarmsOptimalLaunchGatewayFromStore, completed");
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveFarmsOptimalLaunchGatewayFromStore: Failed to remove Gateway from Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Remove farms optimal launch gateway configuration for the store.
        /// </summary>
        /// <param name="store">
        /// Store to remove gateway.
        /// </param>
        /// <param name="roaming">
        /// Roaming service which contains the gateway configuration.
        /// </param>
        /// <param name="name">
        /// Name of the Gateway to remove
        /// </param>
        /// <returns>
        /// Gateway removed?
        /// </returns>
        public bool RemoveFarmsOptimalLaunchGatewayFromStore(StoreService store, RoamingService roaming, string name)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveFarmsOptimalLaunchGatewayFromStore: Store {0}, Name {1} ", store, name));

                // The name match ignores case using the current culture, unlike the ordinal
                // comparisons elsewhere in this class.
                var gateway = store.OptimalGatewaysForFarms.FirstOrDefault(gw => gw.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));

                if (gateway == null)
                {
                    return false;
                }

                store.OptimalGatewaysForFarms.Remove(gateway);

                RefreshServiceRecord(store, roaming);

                Trace.WriteLine("RoamingManagement:RemoveFarmsOptimalLaunchGatewayFromStore, completed");

                return true;
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveFarmsOptimalLaunchGatewayFromStore: Failed to remove Gateway from Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Remove gateway from store, this will remove all service references and the authentication service gateway, it will remove
        /// the directaccess gateway if its registered with another store, otherwise it will disable it.
        /// </summary>
        /// <param name="store">
        /// Store to remove gateway.
        /// </param>
        /// <param name="authentication">
        /// Authentication service for store.
        /// </param>
        /// <param name="roaming">
        /// Roaming service which contains the gateway configuration.
        /// </param>
        /// <param name="gateway">
        /// Name of the Gateway to remove
        /// </param>
        public void RemoveGatewayFromStore(StoreService store, AuthenticationService authentication, RoamingService roaming, StoreGateway gateway)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (authentication == null)
            {
                throw new ArgumentNullException("authentication");
            }

            if (roaming == null)
            {
                throw new ArgumentNullException("roaming");
            }

            if (gateway == null)
            {
                throw new ArgumentNullException("gateway");
            }

            try
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveGatewaysFromStore: Store {0}, Gateway {1} ", store, gateway));

                // The store loses the gateway first so the refreshes below no longer list it.
                store.Gateways.RemoveById(gateway.Key);

                var allStores =
                    frameworkManagement.GetRootConfigBasedFeatures(new StoreServiceFactory(authentication.SiteId)).Cast
                        <StoreService>().Where(serv => !serv.ServiceRef.Equals(store.ServiceRef)).ToList();

                // Other stores on the same site are checked; the authentication registration is
                // only removed when no other store still uses the gateway.
                var allGateways = allStores.SelectMany(st => st.Gateways).Select(gw => gw.Key).ToList();

                // Check whether the removed gateway is used by any other stores, if not remove the gateway entirely
                if (!allGateways.Contains(gateway.Key))
                {
                    var netsc = authentication.AuthenticationSettings.Values.OfType<NetscalerAuthentication>().FirstOrDefault();
                    if (netsc == null)
                    {
                        throw new Exception("Authentication method not supported");
                    }

                    netsc.NetscalerGateways.Remove(gateway.Key);
                }

                // RefreshStoreRemoteAccess already runs the beacon, account and store record
                // refreshes; the repeated calls afterwards redo the same work.
                RefreshStoreRemoteAccess(store, roaming);
                RefreshBeacons(roaming);
                RefreshAccount(store, roaming);
                RefreshStoreServiceRecord(store, roaming);

                Trace.WriteLine(string.Format("RoamingManagement::RemoveGatewayFromStore: Completed Store {0}, Gateway {1}", store, gateway.Name));
            }
            catch (Exception exc)
            {
                Trace.WriteLine(string.Format("RoamingManagement::RemoveGatewayFromStore: Failed to remove Gateway from Store. {0}", exc));
                throw;
            }
        }

        /// <summary>
        /// Configures whether a stores account is considered Locked Down.
        /// </summary>
        /// <param name="storeService">
        /// The store Service.
        /// </param>
        /// <param name="roamingService">
        /// The roaming Service.
        /// </param>
        /// <param name="lockedDownStore">
        /// The locked Down Store.
        /// </param>
        public void ConfigureLockedDownStoreAccount(StoreService storeService, RoamingService roamingService, bool lockedDownStore)
        {
            if (storeService == null)
            {
                throw new ArgumentNullException("storeService");
            }

            if (roamingService == null)
            {
                throw new ArgumentNullException("roamingService");
            }

            // A store without an account gets one created with full access before the flag is
            // applied.
            var account = roamingService.Roaming.Accounts.GetAccountForStore(storeService);

            if (account == null)
            {
                account = roamingService.AddGlobalAccount(storeService, Guid.NewGuid().ToString(), storeService.FriendlyName, string.Empty, true, UpdaterType.Obrotro, RemoteAccessType.FullVPN);
            }

            // The locked-down flag is written as "True" or "False" on every annotated record of
            // the account, including the VPN one; an account with no annotated records is left
            // unchanged.
            foreach (var annotatedServiceRecord in account.AnnotatedServiceRecords)
            {

                if (!annotatedServiceRecord.Metadata.Properties.ContainsKey(LockedDownPropertyName))
                {
                    annotatedServiceRecord.Metadata.Properties.Add(LockedDownPropertyName, lockedDownStore.ToString());
                }
                else
                {
                    annotatedServiceRecord.Metadata.Properties[LockedDownPropertyName] = lockedDownStore.ToString();
                }
            }
        }
        
        #region Beacons

        /// <summary>
        /// Beacon type indicator
        /// </summary>
        public enum BeaconType
        {
            /// <summary>
            /// Values are fixed because callers may pass them as numbers.
            /// </summary>
            Internal = 0,
            External = 1,
            InternalAndExternal = 2
        }

        #endregion
    }
}
