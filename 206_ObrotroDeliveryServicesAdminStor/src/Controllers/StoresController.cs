/*
 * Holds a process-wide static cache of store summaries, authentication service summaries and the
 * roaming site summary, and tells listeners about changes through an event aggregator.
 * RefreshStoreList loads all three from the business-layer services. It links each store to its
 * auth summary, web receiver summaries and account, then publishes a changed event, while
 * RefreshStore, AddStore and RemoveStore patch that cache in place and publish again. Gateway,
 * beacon, service and account queries read the cached roaming summary, which is fetched lazily and
 * refetched on refresh or store removal. ExportServiceRecords turns cached service records and
 * gateways into Discovery records through enum converters that throw on values they do not map.
 * AllStoreSummaries starts null, so most store lookups need a refresh or an explicit assignment
 * first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Authentication.Model;
using Obrotro.DeliveryServices.Admin.Authentication.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.RoamingModel;
using Obrotro.DeliveryServices.Admin.RoamingModel.DTO;
using Obrotro.DeliveryServices.Admin.RoamingModel.Events;
using Obrotro.DeliveryServices.Admin.RoamingModel.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.WebReceiver.Model;
using Obrotro.DeliveryServices.Admin.WebReceiver.PowerShell;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces.Exceptions;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Discovery = Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;
using Microsoft.Practices.Composite.Events;

namespace Obrotro.DeliveryServices.Admin.Stores.Controllers
{
    /// <summary>
    /// Every member is static except ExportServiceRecord, so all callers share one set of cached
    /// summaries.
    /// </summary>
    public class StoresController
    {
        /// <summary>
        /// The four business-layer services are resolved once, when the type is first used, and
        /// shared by every static method below.
        /// </summary>
        static readonly IStoresBL storeBL = IoC.Resolve<IStoresBL>();
        static readonly IAuthenticationBL authenticationBL = IoC.Resolve<IAuthenticationBL>();
        static readonly IWebReceiversBL webReceiverBL = IoC.Resolve<IWebReceiversBL>();
        static readonly IRoamingBL roamingBL = IoC.Resolve<IRoamingBL>();

        /// <summary>
        /// Backing field for AllAuthSummaries; the getter replaces a null value with an empty list.
        /// </summary>
        static IList<AuthenticationSiteSummary> allAuthSummaries;
        /// <summary>
        /// Backing field for RoamingSummary; a null value makes the next get fetch the roaming site
        /// again.
        /// </summary>
        private static RoamingSiteSummary roamingSummary;

        /// <summary>
        /// Full reload: publishes a started event, rebuilds every cache, then publishes either a
        /// changed event or a failed event, but not both.
        /// </summary>
        internal static void RefreshStoreList()
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            try
            {
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Stores"));

                // Get store, authentication, and web receiver summaries
                var allStoreSummaries = storeBL.GetStores();
                // This local shadows the static field of the same name; the cache is only updated
                // through the AllAuthSummaries setter below.
                var allAuthSummaries = authenticationBL.GetSummaries();
                var allWrSummaries = webReceiverBL.GetSummary();
                var allRoamingSummary = roamingBL.GetRoamingSite();

                // Store summaries are cached before filtering, but RemoveAll further down mutates
                // the same list instance, so the cache also loses the removed entries.
                AllStoreSummaries = allStoreSummaries;
                AllAuthSummaries = allAuthSummaries;
                // RoamingSummary must be set before the loop, because GetAccountFromService reads
                // accounts from it.
                RoamingSummary = allRoamingSummary;

                // Reset first so that, with no stores, the URL stays empty instead of keeping the
                // value from a previous refresh.
                DefaultIisSiteUrl = string.Empty;
                if (allStoreSummaries.Count > 0)
                {
                    // Only the first store's IIS site decides the default site URL.
                    IISSiteDetails defaultIisSiteDetails = allStoreSummaries[0].IISSiteDetails;
                    DefaultIisSiteUrl = storeBL.GetDefaultIisSiteUrl(defaultIisSiteDetails);
                    Trace.WriteLine(string.Format("[StoresController::RefreshStoresList] DefaultIisSiteUrl {0}", DefaultIisSiteUrl));
                }

                // Add summary for each store
                foreach (var storeSummary in allStoreSummaries)
                {
                    // Add authentication summary
                    foreach (
                        var authSummary in
                            allAuthSummaries.Where(
                                authSummary =>
                                authSummary.IISSiteDetails.Id == storeSummary.AuthServiceSiteId &&
                                authSummary.IISSiteDetails.VirtualPath.Equals(storeSummary.AuthServiceVirtualPath, StringComparison.OrdinalIgnoreCase)))
                    {
                        // A store matches an auth summary on both IIS site Id and a
                        // case-insensitive virtual path, and the break keeps only the first match.
                        storeSummary.AuthSummary = authSummary;
                        break;
                    }

                    // Add web receiver summary
                    foreach (
                        var webReceiverSummary in
                            allWrSummaries.Where(
                                webReceiverSummary => webReceiverSummary.StoreUrl.Equals(storeSummary.Url, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Unlike the auth summary, every web receiver whose StoreUrl matches the
                        // store URL case-insensitively is attached.
                        storeSummary.WebReceiverSummaries.Add(webReceiverSummary);
                    }

                    // The account is the first one whose annotated services include this store's
                    // service ref, or null.
                    storeSummary.Account = GetAccountFromService(storeSummary.IISSiteDetails.GetServiceRef());
                }

                // Remove store summaries that can't be managed through our UI.
                allStoreSummaries.RemoveAll(item => string.IsNullOrEmpty(item.AuthServiceVirtualPath) && item.IsAnonymous == false);

                // Listeners receive the filtered list, which is the same instance now held in
                // AllStoreSummaries.
                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", allStoreSummaries));
            }
            catch (PowerShellModuleException ex)
            {
                // Module failures are only traced; the general handler below also logs a
                // user-facing message. Both publish the failed event.
                Logger.TraceException(ex, "[StoresController::RefreshStoreList] Exception refreshing details");
                RaiseErrorEvent(eventAggregator, ex);
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, "[StoresController::RefreshStoreList] Exception refreshing details");
                Logger.LogException(ex, Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.StoresController_RefreshSites_An_error_occurred_during_refresh);

                RaiseErrorEvent(eventAggregator, ex);
            }
        }

        /// <summary>
        /// Replaces one cached store summary with a fresh copy from the store service and relinks
        /// its auth summary and account. Auth summaries come from the cache and are not fetched
        /// again.
        /// </summary>
        public static void RefreshStore(IISSiteDetails iisSiteDetails)
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();

            try
            {
                // The started event is published before the lookup, so the early return for an
                // unknown store leaves it without a later changed or failed event.
                eventAggregator.GetEvent<ServiceRefreshStartedEvent>().Publish(new ServiceRefreshEventArgs("Stores"));

                //Find the location of the item to be updated.
                var oldStoreSummary =
                    AllStoreSummaries.FirstOrDefault(
                        x =>
                        x.IISSiteDetails.Id == iisSiteDetails.Id &&
                        x.IISSiteDetails.SiteName.Equals(iisSiteDetails.SiteName) &&
                        x.IISSiteDetails.VirtualPath.Equals(iisSiteDetails.VirtualPath));

                // The lookup matches Id, SiteName and VirtualPath with case-sensitive comparisons.
                // An unmatched site is treated as new and left alone. A null AllStoreSummaries
                // makes FirstOrDefault throw, which ends in the failed event.
                if (oldStoreSummary == null)
                {
                    //This is a new store so nothing to update.
                    return;
                }

                int i = AllStoreSummaries.IndexOf(oldStoreSummary);

                // The roaming summary is refreshed before the account lookup on the line that sets
                // Account, so a newly assigned account is found.
                RefreshRoaming();
                // The entry is replaced at the same index, so list order and other entries stay as
                // they were.
                AllStoreSummaries[i] = storeBL.GetStore(iisSiteDetails);
                var storeSummary = AllStoreSummaries[i];

                // Add authentication summary
                foreach (
                    var authSummary in
                        AllAuthSummaries.Where(
                            authSummary =>
                            authSummary.IISSiteDetails.Id == storeSummary.AuthServiceSiteId &&
                            authSummary.IISSiteDetails.VirtualPath.Equals(storeSummary.AuthServiceVirtualPath, StringComparison.OrdinalIgnoreCase)))
                {
                    // Same first-match rule as the full refresh: site Id plus case-insensitive
                    // virtual path.
                    AllStoreSummaries[i].AuthSummary = authSummary;
                    break;
                }

                AllStoreSummaries[i].Account = GetAccountFromService(AllStoreSummaries[i].IISSiteDetails.GetServiceRef());

                // Publishes the whole cached list, not just the changed entry.
                eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", AllStoreSummaries));
            }
            catch (Exception ex)
            {
                Logger.TraceException(ex, "[StoresController::RefreshStore] Exception refreshing details");
                Logger.LogException(ex, Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.StoresController_RefreshSites_An_error_occurred_during_refresh);
                RaiseErrorEvent(eventAggregator, ex);
            }
        }

        /// <summary>
        /// Forcefully update the local roaming summary and refresh
        /// </summary>
        public static void RefreshRoaming()
        {
            // Any caller holding the old summary object keeps the stale data; only later reads
            // through RoamingSummary see the new one.
            RoamingSummary = roamingBL.GetRoamingSite();
        }

        /// <summary>
        /// Returns the gateway or null if not found
        /// </summary>
        /// <param name="gatewayId"></param>
        /// <returns></returns>
        internal static GatewayDTO GetGateway(string gatewayId)
        {
            Logger.TraceInfo("Get gateway with Id {0}", gatewayId);
            // SingleOrDefault returns null when no ID matches and throws if two gateways share the
            // ID. IDs are compared with ordinal string equality.
            if (RoamingSummary.Gateways != null) return RoamingSummary.Gateways.SingleOrDefault(x => x.ID == gatewayId);

            return null;
        }

        /// <summary>
        /// Wraps each cached gateway in an ExtendedGatewayDTO. includeHDXGateways true returns all
        /// of them.
        /// </summary>
        public static List<ExtendedGatewayDTO> GetGateways(bool includeHDXGateways)
        {
            var allGateways = new List<ExtendedGatewayDTO>();

            // The empty list created above is replaced here.
            allGateways = RoamingSummary.Gateways.Select(gw => new ExtendedGatewayDTO(gw)).ToList();
            // When HDX gateways are excluded, only gateways that authenticate are kept.
            if(!includeHDXGateways) allGateways = allGateways.Where(x=>x.GatewayUsage == NetscalerUsage.Authentication_and_HDX_routing || x.GatewayUsage == NetscalerUsage.Authentication_only).ToList();
            
            return allGateways;
        }

        /// <summary>
        /// Returns the plain gateway DTOs. The filter here differs from GetGateways: it drops only
        /// HDX_routing_only, so any other usage value is kept.
        /// </summary>
        public static List<GatewayDTO> GetSimpleGateways(bool includeHDXGateways)
        {
            var allGateways = new List<GatewayDTO>();

            // ToList copies the sequence into a new list, so filtering it does not change
            // RoamingSummary.Gateways.
            allGateways = RoamingSummary.Gateways.ToList();
            if (!includeHDXGateways) allGateways = allGateways.Where(x => x.GetNetscalerUsageType() != NetscalerUsage.HDX_routing_only).ToList();

            return allGateways;
        }

        /// <summary>
        /// Collects the gateways whose ServicesUsingGateway contains each store's service ref. A
        /// gateway used by two stores appears twice, because results are appended per store with no
        /// de-duplication.
        /// </summary>
        internal static List<ExtendedGatewayDTO> GetGatewaysForStores(List<StoreSiteSummary> stores)
        {
            //If we have no stores then dont return any Gateways, this is needed to prevent older Gateways being applied to a 'unconfigured' Store
            if (stores == null || stores.Count <= 0)
            {
                return null;
            }

            // HDX-only gateways are included, so a store routed only through such a gateway still
            // gets it.
            var allGateways = GetGateways(true);

            if (allGateways == null || allGateways.Count <= 0)
            {
                Logger.TraceInfo("GatewaysController:GetGatewaysForStores Found no Gateways");
                return null;
            }


            //Create a final list of gateway to return
            var allGatewaysUsedByStores = new List<ExtendedGatewayDTO>();

            //Loop through and find gateways assigned to each of our stores
            foreach (var store in stores)
            {
                List<ExtendedGatewayDTO> gatewaysUsedByStore =
                    allGateways.Where(gateway => IsGatewayUsedByStore(gateway, store)).ToList();

                Logger.TraceInfo(
                    "GatewaysController:GetGatewaysForStores Found {0} Gateway(s) associated With Store {1}",
                    gatewaysUsedByStore.Count,
                    store.IISSiteDetails.FriendlyName);

                foreach (var gw in gatewaysUsedByStore)
                {
                    Logger.TraceInfo("[Store Name: {0}]", gw.Name);
                }
                allGatewaysUsedByStores.AddRange(gatewaysUsedByStore);
            }

            return allGatewaysUsedByStores;
        }

        /// <summary>
        /// A gateway with no services using it never matches. Otherwise the match is a key lookup
        /// on the service ref derived from the store's IIS site details.
        /// </summary>
        internal static bool IsGatewayUsedByStore(ExtendedGatewayDTO gateway, StoreSiteSummary store)
        {
            if (gateway.ServicesUsingGateway == null || gateway.ServicesUsingGateway.Count == 0) return false;
            return gateway.ServicesUsingGateway.ContainsKey(store.IISSiteDetails.GetServiceRef()) ;
        }

        /// <summary>
        /// Publishes service changed event
        /// </summary>
        internal static void RaiseServiceChangedEvent(List<ExtendedGatewayDTO> gateways)
        {
            // Publishes on the "Gateways" channel, separate from the "Stores" notifications used
            // elsewhere in this class.
            var eventAggregator = IoC.Resolve<IEventAggregator>();
            eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Gateways", gateways));
        }

        /// <summary>
        /// Returns list of beacons
        /// </summary>
        /// <param name="beaconType"> </param>
        public static List<BeaconDTO> GetBeacons(BeaconType beaconType)
        {
            // Any value other than Internal returns the external list.
            if (beaconType == BeaconType.Internal)
            {
                return RoamingSummary.InternalBeacons;
            }
            
            return RoamingSummary.ExternalBeacons;
        }

        /// <summary>
        /// Replaces the cached beacon lists in place: the internal list ends up holding exactly the
        /// one beacon passed in, and the external list holds a copy of the given items.
        /// </summary>
        internal static void UpdateBeaconsSummary(BeaconDTO internalBeacon, List<BeaconDTO> externalBeacons)
        {
            var eventAggregator = IoC.Resolve<IEventAggregator>();

            // Update summaries
            RoamingSummary.InternalBeacons.Clear();
            // A null internalBeacon is added as a null entry rather than skipped.
            RoamingSummary.InternalBeacons.Add(internalBeacon);
            RoamingSummary.ExternalBeacons.Clear();
            RoamingSummary.ExternalBeacons.AddRange(externalBeacons);

            // Notify listeners that beacons have been updated
            eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Beacons", RoamingSummary));
        }

        /// <summary>
        /// Returns the Service or null if not found
        /// </summary>
        /// <param name="serviceRef">the serviceRef as generated from the IIS Site</param>
        /// <returns></returns>
        internal static ServiceDTO GetService(string serviceRef)
        {
            // Finds one cached service record by service ref, using case-sensitive ordinal Equals.
            // It returns null when none matches, and SingleOrDefault throws if two records share
            // the ref.
            Logger.TraceInfo("Get Service '{0}' - begin", serviceRef);

            var serviceslist = RoamingSummary.ServiceRecords;
            ServiceDTO found = serviceslist.SingleOrDefault((service) => service.ServiceRef.Equals(serviceRef));
            Logger.TraceInfo("Get Service finish - {0}", found);
            return found;

        }

        /// <summary>
        /// Returns the list of Services
        /// </summary>
        /// <returns></returns>
        internal static List<ServiceDTO> GetServices()
        {
            // Returns the cached list itself, so callers that need to filter it must copy it
            // first, as ExportServiceRecords does.
            return RoamingSummary.ServiceRecords;
        }

        /// <summary>
        /// Instance wrapper that exports a single record. It returns null if no cached service has
        /// that ref.
        /// </summary>
        public Discovery.serviceListType ExportServiceRecord(string serviceRef)
        {
            Services services = ExportServiceRecords(new[] {serviceRef}.ToList());
            return services.Service.FirstOrDefault();
        }

        /// <summary>
        /// Export the service record(s) of the specified store(s).
        /// </summary>
        /// <param name="serviceRefs">ServiceRef of the stores to export. If null then exports records for all stores.</param>
        /// <returns></returns>
        public static Services ExportServiceRecords(List<string> serviceRefs = null)
        {
            // ToList copies the cached records so that RemoveAll below does not remove anything
            // from RoamingSummary.ServiceRecords.
            List<ServiceDTO> services = GetServices().ToList();
            if (serviceRefs != null)
            {
                // Keeps only services whose ref is in serviceRefs, compared ordinally and
                // case-sensitively. A null list keeps every service.
                services.RemoveAll(service => !serviceRefs.Contains(service.ServiceRef, StringComparer.Ordinal));
            }
            // All gateways, HDX-only included, are passed in so that every gateway ref in a record
            // can be resolved.
            List<GatewayDTO> gatewayDtos = GetSimpleGateways(true);

            var doc = new Services
                          {
                              Service =
                                  services.Select(serviceDto => CreateServiceRecord(serviceDto, gatewayDtos)).
                                  ToArray()
                          };
            return doc;
        }

        /// <summary>
        /// Maps one service DTO to a Discovery record. Gateway refs are resolved against the
        /// supplied list, and beacon DTOs are reduced to their addresses.
        /// </summary>
        private static Discovery.serviceListType CreateServiceRecord(ServiceDTO serviceDto, List<GatewayDTO> gateways)
        {
            var serviceRecord = new Discovery.serviceListType
                                    {
                                        SRID = serviceDto.ID,
                                        type = serviceDto.ServiceType.ToDTOString(),
                                        Name = serviceDto.Name,
                                        Address = new Discovery.addressType {Value = serviceDto.Address},
                                        Gateways = ToGateways(serviceDto.GatewayRefs, gateways),
                                        Beacons = new Discovery.beaconListType
                                                      {
                                                          Internal = ToBeaconAddresses(serviceDto.InternalBeacons),
                                                          External = ToBeaconAddresses(serviceDto.ExternalBeacons)
                                                      }
                                    };
            return serviceRecord;
        }

        /// <summary>
        /// Returns null when the record has no gateway refs or there are no gateways. Otherwise it
        /// keeps the ref order and drops refs that do not resolve. For example, refs [A (default),
        /// B, C] with gateways A and C only give [A with Default true, C].
        /// </summary>
        private static Discovery.gatewayType[] ToGateways(List<GatewayRefDto> gatewayRefs, List<GatewayDTO> gateways)
        {
            if (gatewayRefs.IsNullOrEmpty() || gateways.IsNullOrEmpty())
            {
                return null;
            }

            // ToDictionary throws if two gateways share the same ID.
            Dictionary<string, GatewayDTO> gatewayLookup = gateways.ToDictionary(gateway => gateway.ID);
            return
                gatewayRefs.Select(gatewayRef => new {gatewayRef, details = gatewayLookup.GetOrDefault(gatewayRef.RefId)}).
                    Where(x => x.details != null).Select(x => ToGateway(x.details, x.gatewayRef.Default)).ToArray();
        }

        /// <summary>
        /// Builds one Discovery gateway. The auth, edition and rewrite-mode converters throw
        /// ArgumentException for unmapped values, and that exception propagates out of
        /// ExportServiceRecords.
        /// </summary>
        private static Discovery.gatewayType ToGateway(GatewayDTO gateway, bool isDefault)
        {
            var gatewayRecord = new Discovery.gatewayType
                                    {
                                        Auth = ToAuthType(gateway.Logon, gateway.SmartCardFallback),
                                        Edition = ToEditionType(gateway.Edition),
                                        Default = isDefault,
                                        Location = gateway.Address,
                                        Name = gateway.Name,
                                        RewriteMode = ToRewriteMode(gateway.RWMode)
                                    };
            return gatewayRecord;
        }

        private static Discovery.rewriteModeType ToRewriteMode(RewriteMode rwMode)
        {
            // One-to-one mapping of the three known rewrite modes; anything else throws.
            switch (rwMode)
            {
                case RewriteMode.SG_RW:
                    return Discovery.rewriteModeType.SG_RW;
                case RewriteMode.NONE:
                    return Discovery.rewriteModeType.NONE;
                case RewriteMode.ENTCVPN_RW:
                    return Discovery.rewriteModeType.ENTCVPN_RW;
                default:
                    throw new ArgumentException("Unexpected rewrite mode: " + rwMode, "rwMode");
            }
        }

        /// <summary>
        /// Converts logon types to the corresponding auth types that appear in generated service records.
        /// </summary>
        /// <param name="primaryLogonType"></param>
        /// <param name="fallbackLogonType"></param>
        /// <returns></returns>
        public static Discovery.authType ToAuthType(LogonType primaryLogonType, LogonType fallbackLogonType)
        {
            // Converts the primary logon type and the smart card fallback separately.
            // DiscoveryDtoUtilities then combines the two into the single auth type the record
            // carries.
            return DiscoveryDtoUtilities.GetGatewayAuthType(ToAuthType(primaryLogonType), ToAuthType(fallbackLogonType));
        }

        public static Discovery.authType ToAuthType(LogonType logonType)
        {
            // One-to-one mapping of the seven known logon types; any other value throws.
            switch (logonType)
            {
                case LogonType.Domain:
                    return Discovery.authType.Domain;
                case LogonType.RSA:
                    return Discovery.authType.RSA;
                case LogonType.SMS:
                    return Discovery.authType.SMS;
                case LogonType.SmartCard:
                    return Discovery.authType.SmartCard;
                case LogonType.DomainAndRSA:
                    return Discovery.authType.DomainAndRSA;
                case LogonType.None:
                    return Discovery.authType.None;
                case LogonType.GatewayKnows:
                    return Discovery.authType.GatewayKnows;
                default:
                    throw new ArgumentException("Unexpected logon type: " + logonType, "logonType");
            }
        }

        public static Discovery.editionType ToEditionType(AccessGateway gatewayVersion)
        {
            // One-to-one mapping of the three gateway editions; any other value throws.
            switch (gatewayVersion)
            {
                case AccessGateway.Standard:
                    return Discovery.editionType.Standard;
                case AccessGateway.Advanced:
                    return Discovery.editionType.Advanced;
                case AccessGateway.Enterprise:
                    return Discovery.editionType.Enterprise;
                default:
                    throw new ArgumentException("Unexpected AccessGateway type: " + gatewayVersion, "gatewayVersion");
            }
        }

        private static string[] ToBeaconAddresses(IEnumerable<BeaconDTO> beacons)
        {
            // A null beacon list stays null rather than becoming an empty array.
            return beacons == null ? null : beacons.Select(beacon => beacon.Address).ToArray();
        }

        /// <summary>
        /// Url of default IIS site. This is the site that controls the IIS web server look and feel.
        /// </summary>
        public static string DefaultIisSiteUrl { get; set; }

        /// <summary>
        /// Does the url match the default IIS site?
        /// </summary>
        /// <param name="siteUrl"></param>
        /// <returns></returns>
        public static bool MatchesDefaultIisSiteUrl(string siteUrl)
        {
            // An empty default URL or an empty site URL never matches.
            if (string.IsNullOrEmpty(DefaultIisSiteUrl) || string.IsNullOrEmpty(siteUrl))
            {
                return false;
            }
            Trace.WriteLine(string.Format("[StoresController::MatchesDefaultIsSiteUrl] Compare IIS Uri {0} to site {1}", DefaultIisSiteUrl, siteUrl));
            Uri siteUri;
            if (Uri.TryCreate(siteUrl, UriKind.RelativeOrAbsolute, out siteUri))
            {
                Uri iisSiteUri;
                if (Uri.TryCreate(DefaultIisSiteUrl, UriKind.RelativeOrAbsolute, out iisSiteUri))
                {
                    if (iisSiteUri.IsAbsoluteUri)
                    {
                        if (siteUri.IsAbsoluteUri)
                        {
                            return iisSiteUri.AbsolutePath.Equals(siteUri.AbsolutePath, StringComparison.OrdinalIgnoreCase);
                        }
                        // The default URL is absolute and the site URL is relative: the default's
                        // path is compared with the raw site string, without trimming a trailing
                        // slash.
                        return iisSiteUri.AbsolutePath.Equals(siteUrl, StringComparison.OrdinalIgnoreCase);
                    }
                    if (siteUri.IsAbsoluteUri)
                    {
                        // Only the trailing slash of the default URL is trimmed. A default of "/"
                        // therefore becomes "" and cannot equal the "/" path of an absolute site
                        // URL.
                        return siteUri.AbsolutePath.Equals(DefaultIisSiteUrl.TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
                    }
                    // Both URLs are relative: a plain case-insensitive string comparison after
                    // trimming the default's trailing slash.
                    return siteUrl.Equals(DefaultIisSiteUrl.TrimEnd('/'), StringComparison.InvariantCultureIgnoreCase);
                }
                Trace.WriteLine(string.Format("[StoresController::MatchesDefaultIsSiteUrl] Failed to create IIS Uri '{0}'", DefaultIisSiteUrl));
            }
            else
            {
                Trace.WriteLine(string.Format("[StoresController::MatchesDefaultIsSiteUrl] Failed to create site Uri '{0}'", siteUrl));
            }
            return false;
        }

        /// <summary>
        /// Finds the stores using the auth service by virtual path, then formats their names
        /// through the list overload.
        /// </summary>
        internal static string GetSharedAuthStoreNamesString(AuthenticationSiteSummary authSummary, StoreSiteSummary excludeStore = null)
        {
            List<StoreSiteSummary> storesUsingAuth = GetStoresUsingAuthService(authSummary);
            return GetSharedAuthStoreNamesString(storesUsingAuth, excludeStore);
        }

        /// <summary>
        /// Builds display text for the stores sharing an auth service, optionally leaving one store
        /// out. With 0 stores it returns an empty string, with 1 its name, with 2 or 3 the names
        /// before the last joined by ", " plus the last name, and with 4 or more the first name
        /// plus the count of the rest. For example, stores A,B,C,D,E give "A" and 4.
        /// </summary>
        internal static string GetSharedAuthStoreNamesString(List<StoreSiteSummary> storesUsingAuth, StoreSiteSummary excludeStore = null)
        {
            //List the first 'n' stores, delineated by commas, and the last store name
            storesUsingAuth = storesUsingAuth.Where(s => s.Equals(excludeStore) == false).ToList();
            if (storesUsingAuth.Count == 0)
            {
                return string.Empty;
            }
            if (storesUsingAuth.Count == 1)
            {
                return storesUsingAuth[0].IISSiteDetails.FriendlyName;
            }
            if (storesUsingAuth.Count < 4)
            {
                string listOfFirstStores = string.Join(", ", storesUsingAuth.Take(storesUsingAuth.Count - 1).Select(s => s.IISSiteDetails.FriendlyName).ToArray());
                return string.Format(Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.StoresController_StoreNames_FormatText, listOfFirstStores, storesUsingAuth.Last().IISSiteDetails.FriendlyName);
            }
            return string.Format(Obrotro.DeliveryServices.Admin.Stores.Properties.Resources.StoresController_NStores_FormatText, storesUsingAuth[0].IISSiteDetails.FriendlyName, storesUsingAuth.Count - 1);
        }

        /// <summary>
        /// Add store to list of all stores and update cached auth summaries
        /// </summary>
        /// <param name="storeSummary"></param>
        public static void AddStore(StoreSiteSummary storeSummary)
        {
            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();
            // AllStoreSummaries must already be non-null, so a refresh or an assignment has to
            // come before this.
            AllStoreSummaries.Add(storeSummary);
            if (storeSummary.AuthSummary != null)
            {
                // Only stores that carry an auth summary change the auth cache. The store is added
                // to the list first, so the relinking inside also reaches this store.
                AddOrUpdateStoreAuthSummary(storeSummary);
            }
            eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", AllStoreSummaries));
        }

        /// <summary>
        /// Remove store from list of all stores and update cached auth summaries
        /// </summary>
        /// <param name="storeSummary"></param>
        public static void RemoveStore(StoreSiteSummary storeSummary)
        {
            IEventAggregator eventAggregator = IoC.Resolve<IEventAggregator>();

            // Remove authentication service summary only all stores that use the authentication service have been removed
            if (storeSummary.AuthSummary != null && GetStoresUsingAuthService(storeSummary.AuthSummary).Count == 1)
            {
                AllAuthSummaries.Remove(storeSummary.AuthSummary);
            }
            AllStoreSummaries.Remove(storeSummary);

            //If we didnt 'remove' the Default iis site url then remove it as we no longer have a store in that site.
            if (!string.IsNullOrEmpty(DefaultIisSiteUrl) && !CollectionUtils.IsNullOrEmpty(storeSummary.WebReceiverSummaries))
            {
                // The default URL is cleared to null, not empty, when any of the removed store's
                // web receiver URLs matches it. Both values make MatchesDefaultIisSiteUrl return
                // false.
                bool matchesDefaultIisSiteUrl = storeSummary.WebReceiverSummaries.Any(x => MatchesDefaultIisSiteUrl(x.Url));
                if (matchesDefaultIisSiteUrl)
                {
                    DefaultIisSiteUrl = null;
                }
            }

            // The roaming site is fetched again so that services, gateways and accounts reflect
            // the removal before listeners are notified.
            RoamingSummary = roamingBL.GetRoamingSite();
            eventAggregator.GetEvent<ServiceChangedNotificationEvent>().Publish(new ServiceChangedEventArgs("Stores", AllStoreSummaries));
        }

        /// <summary>
        /// Cached list of all authentication summaries
        /// </summary>
        public static IList<AuthenticationSiteSummary> AllAuthSummaries
        {
            // The getter never returns null: a null backing field, including one set through the
            // setter, is replaced by a new empty list.
            get
            {
                if (allAuthSummaries == null)
                {
                    allAuthSummaries = new List<AuthenticationSiteSummary>();
                }
                return allAuthSummaries;
            }
            set
            {
                allAuthSummaries = value;
            }
        }

        /// <summary>
        /// Cached list of all store summaries
        /// </summary>
        public static List<StoreSiteSummary> AllStoreSummaries { get; set; }

        /// <summary>
        /// Cached, local summary of the roaming site
        /// </summary>
        public static RoamingSiteSummary RoamingSummary
        {
            // The first read fetches the roaming site from the service. Assigning null makes the
            // next read fetch it again.
            get
            {
                if (roamingSummary == null)
                {
                    //This should only ever happen the first time this is accesses.
                    roamingSummary = roamingBL.GetRoamingSite();
                }

                return roamingSummary;
            }
            set
            {
                roamingSummary = value;
            }
        }

        /// <summary>
        /// Determines whether the store summary specified is using the authentication service (based on virtual path)
        /// </summary>
        /// <param name="storeSummary"></param>
        /// <param name="authSummary"></param>
        /// <returns>true if the vpath matches, false if they don't or the auth summary is null</returns>
        public static bool IsStoreUsingAuthService(StoreSiteSummary storeSummary, AuthenticationSiteSummary authSummary)
        {
            // A null store throws, while a null auth summary just gives false.
            if (storeSummary == null)
            {
                throw new ArgumentNullException("storeSummary");
            }

            bool isStoreUsingAuthSvc = false;
            // Only the virtual path is compared, case-insensitively. The site Id is not checked,
            // unlike the linking in RefreshStoreList, and an empty store path never matches.
            if (authSummary != null)
            {
                // Find store that are using auth service through string comparison on the virtual path
                isStoreUsingAuthSvc = !string.IsNullOrEmpty(storeSummary.AuthServiceVirtualPath) &&
                    storeSummary.AuthServiceVirtualPath.Equals(authSummary.IISSiteDetails.VirtualPath, StringComparison.OrdinalIgnoreCase);
                Logger.TraceInfo("[StoresController::IsStoreUsingAuthService] VirtualPath: {0} -> {1}", authSummary.IISSiteDetails.VirtualPath, isStoreUsingAuthSvc);
            }
            else
            {
                Logger.TraceInfo("[StoresController::IsStoreUsingAuthService] No auth summary given: false");
            }
            return isStoreUsingAuthSvc;
        }

        /// <summary>
        /// List of store summaries that are using the authentication service from the IIS site, identified through virtual path comparison
        /// </summary>
        /// <param name="authSummary"></param>
        /// <returns></returns>
        public static List<StoreSiteSummary> GetStoresUsingAuthService(AuthenticationSiteSummary authSummary)
        {
            // A null auth summary gives an empty list. Otherwise AllStoreSummaries must be
            // non-null.
            var storesWithAuthSummary = new List<StoreSiteSummary>();
            if (authSummary != null)
            {
                storesWithAuthSummary.AddRange(AllStoreSummaries.Where(storeSummary => IsStoreUsingAuthService(storeSummary, authSummary)));
            }
            return storesWithAuthSummary;
        }

        /// <summary>
        /// Looks up the store summary
        /// </summary>
        /// <param name="storeIISSiteDetails"></param>
        /// <param name="refreshCache">If <c>true</c>, then refresh the cache of all store summaries</param>
        /// <returns></returns>
        public static StoreSiteSummary GetStoreSiteSummary(IISSiteDetails storeIISSiteDetails, bool refreshCache = false)
        {
            // A cache refresh runs a full RefreshStoreList, which also publishes its started and
            // changed or failed events.
            if (refreshCache)
            {
                RefreshStoreList();
            }
            // Returns null while the store cache is unset or empty.
            if (CollectionUtils.IsNullOrEmpty(AllStoreSummaries))
            {
                return null;
            }
            //Find the location of the item to be updated.
            return
                AllStoreSummaries.FirstOrDefault(
                    store =>
                    store.IISSiteDetails.Id == storeIISSiteDetails.Id &&
                    store.IISSiteDetails.VirtualPath.Equals(storeIISSiteDetails.VirtualPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Dictionary of auth services, keyed by the store names that are using them
        /// </summary>
        /// <param name="storeSummary">Omitted if null</param>
        /// <returns></returns>
        public static Dictionary<string, AuthenticationSiteSummary> GetAuthenticationByStoreNames(StoreSiteSummary storeSummary)
        {
            Trace.WriteLine("[StoresController::GetAuthenticationByStoreNames] Grouping Auth services by Stores");
            var authSummariesByStoreNames = new Dictionary<string, AuthenticationSiteSummary>();
            foreach (var authSummary in AllAuthSummaries)
            {
                List<StoreSiteSummary> storesUsingAuth = GetStoresUsingAuthService(authSummary);
                // An auth service is skipped only when exactly one store uses it and that is the
                // given store's own auth summary. With a null storeSummary no service is skipped
                // on this test.
                if (storesUsingAuth.Count != 1 || storeSummary == null || !storeSummary.AuthSummary.Equals(authSummary))
                {
                    //String names of stores using the current auth service
                    string storeNames = GetSharedAuthStoreNamesString(storesUsingAuth);
                    // Auth services used by no store give an empty name string and are left out.
                    // Services whose name strings are identical overwrite each other, and the
                    // later one wins.
                    if (!string.IsNullOrEmpty(storeNames))
                    {
                        Trace.WriteLine(string.Format("[AuthenticationMethodsViewModel::GetAuthenticationByStoreNames] Auth {0} used by {1}", authSummary.IISSiteDetails.FriendlyName, storeNames));
                        authSummariesByStoreNames[storeNames] = authSummary;
                    }
                }
            }
            return authSummariesByStoreNames;
        }

        /// <summary>
        /// Swaps in the store's auth summary for any cached one with the same virtual path,
        /// compared case-insensitively and replacing only the first match. Every store using that
        /// path is then pointed at the new instance, so they all share one object.
        /// </summary>
        private static void AddOrUpdateStoreAuthSummary(StoreSiteSummary storeSummary)
        {
            var authSummary = storeSummary.AuthSummary;
            AuthenticationSiteSummary oldSummary =
                AllAuthSummaries.FirstOrDefault(
                    s => s.IISSiteDetails.VirtualPath.Equals(authSummary.IISSiteDetails.VirtualPath, StringComparison.OrdinalIgnoreCase));
            if (oldSummary != null)
            {
                AllAuthSummaries.Remove(oldSummary);
            }
            AllAuthSummaries.Add(authSummary);

            IEnumerable<StoreSiteSummary> storesUsingAuth = AllStoreSummaries.Where(storeSiteSummary => IsStoreUsingAuthService(storeSiteSummary, authSummary));
            foreach (var storeSiteSummary in storesUsingAuth)
            {
                storeSiteSummary.AuthSummary = authSummary;
            }
        }

        internal static AccountDto GetAccountFromService(string serviceRef)
        {
            // Returns the first account whose annotated services contain the ref, using ordinal
            // ==, or null when none does.
            return RoamingSummary.Accounts.FirstOrDefault(account => account.AnnotatedServices.Any(service => service.ServiceRef == serviceRef));
        }

        internal static List<AccountDto> GetAccounts()
        {
            // Returns the cached list itself rather than a copy.
            return RoamingSummary.Accounts;
        }

        private static void RaiseErrorEvent(IEventAggregator eventAggregator, Exception e)
        {
            // Errors are always reported on the "Stores" channel, whichever refresh raised them.
            eventAggregator.GetEvent<ServiceRefreshFailedEvent>().Publish(new ServiceRefreshEventArgs("Stores", e));
        }
    }
}
