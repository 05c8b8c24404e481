/*
 * Turns StoreFront StoreService models into the admin-side StoreSiteSummary. ToStoreSummary copies
 * flags, endpoints, gateway keys, farm configuration, optimal gateways and application options
 * through private helpers. It fills in the IIS site name and certificate, the service token
 * certificate and the PNA state by calling IIS, certificate and store services, which the static
 * constructor resolves once. The sequence overload reads the IIS site details and the UseHttps
 * flag from the first service and passes them to each single conversion, which skips its own IIS
 * lookup when both the name and the certificate are present. Null inputs give null or empty
 * results, and several helpers throw on malformed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Wing.Model;
using Obrotro.DeliveryServices.Admin.Stores.Model;
using Obrotro.DeliveryServices.Admin.Stores.PowerShell.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFront.Model.TokenManagement;
using Obrotro.StoreFront.Model.Store.Summary;

namespace Obrotro.DeliveryServices.Admin.Stores.PowerShell.Extensions
{
    public static class StoreServiceExtension
    {
        #region private static member variables

        /// <summary>
        /// Exact, case-sensitive display name of the token manager whose TrustedIssuers.DecipherId
        /// becomes ServiceTokenCertificateId.
        /// </summary>
        private const string DazzleResourceDisplayName = "Dazzle Resource Consumer";

        /// <summary>
        /// Id of the external endpoint that GetWebUiEndPoint reads; it is matched ignoring case.
        /// </summary>
        private const string WebUiEndpointId = "WebUI";

        /// <summary>
        /// GetGenericApplicationsOptions matches this and the next two names ignoring case, and
        /// each must appear exactly once in a non-empty GotoApplications collection.
        /// </summary>
        private const string GoToMeetingName = "GoToMeeting";

        private const string GoToWebinarName = "GoToWebinar";

        private const string GoToTrainingName = "GoToTraining";

        /// <summary>
        /// Key into Source.PropertyValues; its first value is parsed as a GoToMeetingOption.
        /// </summary>
        private const string GoToDeliveryOptionKey = "ObrotroOnlinePromptMode";

        #endregion

        #region Static Constructor

        /// <summary>
        /// Static constructor
        /// </summary>
        static StoreServiceExtension()
        {
            // Resolution runs once, the first time any member of this class is used, so the IoC
            // container must already hold these registrations. An exception here surfaces as
            // TypeInitializationException and leaves the class unusable for the rest of the
            // application domain.
            IISBl = IoC.Resolve<IiisBL>();
            StoresBl = IoC.Resolve<IStoresBL>();
            CertificateBl = IoC.Resolve<ICertificateBL>();
        }

        #endregion

        #region private Static properties Injected

        /// <summary>
        /// Gets or sets IISBl property
        /// </summary>
        private static IiisBL IISBl
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets CertificateBl property
        /// </summary>
        private static ICertificateBL CertificateBl
        {
            get; 
            set;
        }

        /// <summary>
        /// Gets or sets StoresBl property
        /// </summary>
        private static IStoresBL StoresBl
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Converts the StoreService model to Admin Model i.e StoreSummary
        /// </summary>
        /// <param name="storeService">StoreService instance</param>
        /// <param name="iisCertificate">Certificate.</param>
        /// <param name="iisSiteName">SiteName.</param>
        /// <param name="useHttps">if set to <c>true</c> [use https].</param>
        /// <returns>Converted StoreSummary instance</returns>
        public static StoreSiteSummary ToStoreSummary(this StoreService storeService, ICertificate iisCertificate = null, string iisSiteName = null, bool useHttps = false)
        {
            // A null service maps to null, which the sequence overload filters out.
            if (storeService == null)
            {
                return null;
            }

            // The lookup runs when either value is missing, and it overwrites both. A caller that
            // passes a certificate but no site name therefore gets the certificate from IIS
            // instead. When the sequence overload's lookup fell back to defaults, each service
            // repeats the lookup here.
            if ((iisCertificate == null) || string.IsNullOrEmpty(iisSiteName))
            {
                GetIISSiteInfo(storeService.SiteId, out iisSiteName, out iisCertificate);
            }

            string usehttps;
            // When the UseHttps feature is present and non-empty, it overrides the useHttps
            // argument. bool.Parse accepts true or false in any case and throws FormatException on
            // any other text. A missing key leaves usehttps null, and the argument stands.
            storeService.FeatureData.TryGetValue("UseHttps", out usehttps);
            if (!string.IsNullOrEmpty(usehttps))
            {
                useHttps = bool.Parse(usehttps);
            }

            ICertificate serviceTokenCertificate = null;
            if (storeService.ServiceTokenCertificate != null)
            {
                // The certificate is looked up again by thumbprint; when none matches,
                // FirstOrDefault leaves the summary's ServiceTokenCertificate null.
                serviceTokenCertificate = CertificateBl.GetCertificate(storeService.ServiceTokenCertificate.Thumbprint).FirstOrDefault();
            }

            string serviceTokenCertificateId = string.Empty;
            // The match uses string.Equals, which is ordinal and case-sensitive. With no match,
            // ServiceTokenCertificateId stays an empty string rather than null.
            TokenManager tokenManager = storeService.TokenManagers.FirstOrDefault(tm => tm.DisplayName.Equals(DazzleResourceDisplayName));
            if (tokenManager != null)
            {
                serviceTokenCertificateId = tokenManager.TrustedIssuers.DecipherId;
            }

            // Url resolves VirtualPath against HostbaseUrl as a relative URI. With a base path of
            // /x/, a virtual path of /Store gives /Store and Store gives /x/Store; with a base
            // path of /x, Store gives /Store. Flags read from the optional Service, Authentication
            // and Subscription objects default to false when that object is null.
            var storeSummary = new StoreSiteSummary()
            {
                Url = new Uri(storeService.Routing.HostbaseUrl, storeService.VirtualPath).AbsoluteUri,
                ServiceId = storeService.ServiceId,
                UseHttps = useHttps,
                IsLockedDown = (storeService.Service != null) ? storeService.Service.LockedDown : false,
                IsAnonymous = (storeService.Service != null) ? storeService.Service.Anonymous : false,
                IsKerberosDelegationEnabled = (storeService.Authentication != null) ? storeService.Authentication.KerberosDelegation : false,
                AuthServiceVirtualPath = storeService.AuthenticationServiceVirtualPath,
                AuthServiceSiteId = storeService.SiteId,
                IsApplicationSyncEnabled = (storeService.Subscription != null) ? storeService.Subscription.Enabled : false,
                IISCertificate = iisCertificate,
                ServiceTokenCertificate = serviceTokenCertificate,
                ServiceTokenCertificateId = serviceTokenCertificateId,
                IISSiteDetails = new IISSiteDetails()
                {
                    Id = storeService.SiteId,
                    SiteName = iisSiteName,
                    VirtualPath = storeService.VirtualPath,
                    FriendlyName = storeService.FriendlyName
                },
                GenericApplicationsOptions = GetGenericApplicationsOptions(storeService.GotoApplications),
                X1NativeEndpointSite = GetWebUiEndPoint(storeService),
                OptimalGateways = GetOptimalGateways(storeService.OptimalGatewaysForFarms)
            };

            // Every external endpoint is copied, including the WebUI one that also supplies
            // X1NativeEndpointSite.
            storeSummary.Endpoints.AddRange(GetStoreEndpoints(storeService));

            // The helpers return empty lists for null input. Keys are added in gateway order, and
            // the farmset list holds at most one entry.
            List<string> gatewakeys = GetGatewayKeys(storeService.Gateways);
            if (gatewakeys != null && gatewakeys.Any())
            {
                storeSummary.GatewayKeys.AddRange(gatewakeys);
            }

            List<Farmset> farmsets = GetFarmsets(storeService.FarmsConfiguration);
            if (farmsets != null && farmsets.Any())
            {
                storeSummary.Farmsets.AddRange(farmsets);
            }

            // Sets the two PNA flags, which calls StoresBl once for each converted service.
            SetPnaServiceDetails(storeService, storeSummary);

            return storeSummary;
        }

        /// <summary>
        /// Converts the given IEnumerable of StoreService to another IEnumerable of StoreSummary
        /// </summary>
        /// <param name="storeServices">StoreService Models</param>
        /// <returns>Converted StoreSummaries</returns>
        public static IEnumerable<StoreSiteSummary> ToStoreSummary(this IEnumerable<StoreService> storeServices)
        {
            // Reuses the instance when it is already an IList; otherwise it materialises the
            // source once, so First and the later Select do not enumerate the source again.
            var storeServicesList = storeServices as IList<StoreService> ?? storeServices.ToList();
            if (!storeServicesList.Any())
            {
                // Returning early skips the IIS lookup for an empty input.
                return Enumerable.Empty<StoreSiteSummary>();
            }

            ICertificate iisCertificate;
            string iisSiteName;

            // let us assume that all StoreServices having same http bindings
            // so can get the certificate and site name from the first service
            GetIISSiteInfo(storeServicesList.First().SiteId, out iisSiteName, out iisCertificate);

            string usehttps;
            storeServicesList.First().FeatureData.TryGetValue("UseHttps", out usehttps);
            // Here a missing, null or empty value means false. Each single conversion still
            // re-reads its own UseHttps feature, which takes precedence over this value.
            bool useHttps = !string.IsNullOrEmpty(usehttps) && bool.Parse(usehttps);

            // The result is lazy: the conversions, with their certificate and PNA service calls,
            // run each time the sequence is enumerated. Null entries in the input become null
            // summaries, which the Where filter drops.
            return storeServicesList.Select(storeService => storeService.ToStoreSummary(iisCertificate, iisSiteName, useHttps)).Where(storeSummary => storeSummary != null);
        }

        /// <summary>
        /// Set Store PNA service Details to Store Summary
        /// </summary>
        /// <param name="storeService">Store Service</param>
        /// <param name="storeSummary">Store Summary</param>
        private static void SetPnaServiceDetails(Obrotro.StoreFront.Model.Store.StoreService storeService, StoreSiteSummary storeSummary)
        {
            // A missing PNA section reads as disabled.
            storeSummary.IsPnaSupportEnabled = storeService.PNA != null ? storeService.PNA.IsEnabled : false;
            var pnaSummary = StoresBl.GetStorePnaSummary(storeService);
            // The store counts as the default PNA store only when a summary comes back with
            // DefaultPnaService set; a null summary gives false.
            storeSummary.IsDefaultStoreForPnaService = pnaSummary != null && pnaSummary.DefaultPnaService;
        }

        /// <summary>
        /// Gets the name and certificate details associated with the IIS Site.
        /// </summary>
        /// <param name="siteId">Site Id.</param>
        /// <param name="name">Name.</param>
        /// <param name="certificate">Certificate.</param>
        private static void GetIISSiteInfo(long siteId, out string name, out ICertificate certificate)
        {
            // Defaults are assigned before the try, so both out parameters hold a value on every
            // path, including when an exception is swallowed.
            name = string.Empty;
            certificate = null;
            try
            {
                // Single throws unless exactly one site has this Id. The catch below turns that,
                // and any other IIS failure, into the defaults of an empty name and a null
                // certificate.
                IISSite site = IISBl.GetWebSites().Single(s => s.Id == siteId);
                if (site == null)
                {
                    return;
                }

                name = site.Name;
                // Only the preferred binding's certificate is used; with no such binding the
                // certificate stays null.
                IISBinding preferedBinding = site.GetPreferedBinding();
                certificate = preferedBinding == null ? certificate : preferedBinding.Certificate;
            }
            catch
            {
                // If we cannot get the name and certificate properties, we send the defaults string.empty and null.
            }
        }

        #region Private Helper Methods
        
        /// <summary>
        /// Gets the gateway keys.
        /// </summary>
        /// <returns>
        /// The gateway keys.
        /// </returns>
        /// <param name="gateways">
        /// Gateways.
        /// </param>
        private static List<string> GetGatewayKeys(StoreGateways gateways)
        {
            // Both paths return a list, which is empty when gateways is null. Keys are copied in
            // enumeration order, and duplicates are kept.
            var gatewaysKeys = new List<string>();
            if (gateways == null)
            {
                return gatewaysKeys;
            }

            gatewaysKeys.AddRange(gateways.Select(storeGateway => storeGateway.Key));

            return gatewaysKeys;
        }

        /// <summary>
        /// Gets the farmsets.
        /// </summary>
        /// <returns>
        /// The farmsets.
        /// </returns>
        /// <param name='farmsConfig'>
        /// Farms config
        /// </param>
        private static List<Farmset> GetFarmsets(FarmsConfiguration farmsConfig)
        {
            // The result holds one Farmset built from the single FarmsConfiguration, or nothing
            // when the configuration is null.
            var farmsetList = new List<Farmset>();
            if (farmsConfig == null)
            {
                return farmsetList;
            }

            // Timeouts are stored as whole seconds. Convert.ToInt32 rounds TotalSeconds to the
            // nearest integer with ties to even, so 90.4 seconds becomes 90 and 2.5 seconds
            // becomes 2, and values beyond int range throw OverflowException.
            var farmset = new Farmset
            {
                Name = farmsConfig.Name, 
                FarmsetSettings = new FarmsetSettings
                {
                    CommunicationTimeout = Convert.ToInt32(farmsConfig.CommunicationTimeout.TotalSeconds),
                    ConnectionTimeout = Convert.ToInt32(farmsConfig.ConnectionTimeout.TotalSeconds),
                    EnableFileTypeAssociation = farmsConfig.EnableFileTypeAssociation,
                    MultiFarmAuthenticationMode = farmsConfig.MultiFarmAuthenticationMode,
                    PooledSockets = farmsConfig.PooledSockets,
                    ServerCommunicationAttempts = farmsConfig.ServerCommunicationAttempts
                }
            };

            foreach (var farm in farmsConfig.Farms)
            {
                // Port and SSLRelayPort are stored as strings through ToString; the other farm
                // fields are copied unchanged.
                var farmSettings = new FarmSettings
                {
                    AllFailedBypassDuration = farm.AllFailedBypassDuration, 
                    BypassDuration = farm.BypassDuration, 
                    FarmName = farm.FarmName, 
                    LoadBalance = farm.LoadBalance,
                    MaxFailedServersPerRequest = farm.MaxFailedServersPerRequest, 
                    Port = farm.Port.ToString(), 
                    SSLRelayPort = farm.SSLRelayPort.ToString(), 
                    TicketTimeToLive = farm.TicketTimeToLive
                };
                // A transport type not listed here leaves TransportType at the FarmSettings
                // default.
                switch (farm.TransportType)
                {
                    case StoreFront.Model.Store.TransportType.Http:
                        farmSettings.TransportType = XmlServiceTransport.HTTP;
                        break;
                    case StoreFront.Model.Store.TransportType.Https:
                        farmSettings.TransportType = XmlServiceTransport.HTTPS;
                        break;
                    case StoreFront.Model.Store.TransportType.Ssl:
                        farmSettings.TransportType = XmlServiceTransport.SSL;
                        break;
                }
                
                // Each listed model farm type maps to a Wing model farm type through
                // Platform.ForFarmType, two of them to members with different names. Any other
                // farm type leaves Platform unset.
                switch (farm.FarmType)
                {
                    case StoreFront.Model.Store.FarmType.XenApp:
                        farmSettings.Platform = Platform.ForFarmType(Wing.Model.FarmType.XenApp);
                        break;
                    case StoreFront.Model.Store.FarmType.RalveVan:
                        farmSettings.Platform = Platform.ForFarmType(Wing.Model.FarmType.RalveVan);
                        break;
                    case StoreFront.Model.Store.FarmType.XenMobile:
                        farmSettings.Platform = Platform.ForFarmType(Wing.Model.FarmType.XenMobileServer);
                        break;
                    case StoreFront.Model.Store.FarmType.VDIinaBox:
                        farmSettings.Platform = Platform.ForFarmType(Wing.Model.FarmType.VDIInABox);
                        break;
                }

                // Servers and zones are appended in source order to the collections that the new
                // FarmSettings already holds.
                foreach (string server in farm.Servers)
                {
                    farmSettings.Servers.Add(server);
                }

                foreach (string zone in farm.Zones)
                {
                    farmSettings.Zones.Add(zone);
                }

                farmset.Farms.Add(farmSettings);
            }

            farmsetList.Add(farmset);

            return farmsetList;
        }

        /// <summary>
        /// Gets the optimal gateways.
        /// </summary>
        /// <returns>
        /// The optimal gateways.
        /// </returns>
        /// <param name='optimalGatewaysForFarms'>
        /// Optimal gateways for farms.
        /// </param>
        private static List<OptimalGateway> GetOptimalGateways(OptimalGatewaysForFarms optimalGatewaysForFarms)
        {
            // Produces one OptimalGateway per entry, in order; a null input gives an empty list.
            var optimalGateways = new List<OptimalGateway>();
            if (optimalGatewaysForFarms == null)
            {
                return optimalGateways;
            }

            // Most fields keep their names, but NeverLaunchThroughGateway feeds
            // UseNoOptimalGateway and RequestTicketTwoSTAs feeds UseTwoTickets.
            foreach (var gatewayForFarms in optimalGatewaysForFarms)
            {
                // Default all the properties the optimal gateway properties
                var optimalGateway = new OptimalGateway
                                         {
                                             Name = gatewayForFarms.Name,
                                             Address = gatewayForFarms.Address,
                                             EnableSessionReliability = gatewayForFarms.SessionReliability,
                                             EnabledOnDirectAccess = gatewayForFarms.EnabledOnDirectAccess,
                                             Key = gatewayForFarms.Key,
                                             StasBypassDuration = gatewayForFarms.StasBypassDuration,
                                             StasUseLoadBalancing = gatewayForFarms.StasUseLoadBalancing,
                                             UseNoOptimalGateway = gatewayForFarms.NeverLaunchThroughGateway,
                                             UseTwoTickets = gatewayForFarms.RequestTicketTwoSTAs
                                         };

                // assign optimal gateway properties
                if (gatewayForFarms.Farms != null && gatewayForFarms.Farms.Any())
                {
                    // Farms, host names and STA URLs are copied only when the source collection is
                    // non-null and non-empty; otherwise the target collections keep whatever the
                    // new OptimalGateway starts with.
                    optimalGateway.Farms.AddRange(gatewayForFarms.Farms);
                }

                if (gatewayForFarms.Hostnames != null && gatewayForFarms.Hostnames.Any())
                {
                    optimalGateway.Hostnames.AddRange(gatewayForFarms.Hostnames);    
                }

                if (gatewayForFarms.SecureTicketAuthorityUrls != null && gatewayForFarms.SecureTicketAuthorityUrls.Any())
                {
                    foreach (var authUrl in gatewayForFarms.SecureTicketAuthorityUrls)
                    {
                        // Only the StaUrl of each authority entry is kept.
                        optimalGateway.StaUrls.Add(authUrl.StaUrl);
                    }
                }

                optimalGateways.Add(optimalGateway);
            }

            return optimalGateways;
        }

        /// <summary>
        /// Gets the generic applications options.
        /// </summary>
        /// <returns>
        /// The generic applications options.
        /// </returns>
        /// <param name='gotoApplications'>
        /// Goto applications.
        /// </param>
        private static GenericApplicationsOptions GetGenericApplicationsOptions(GotoApplications gotoApplications)
        {
            // A null or empty collection gives a new GenericApplicationsOptions with its own
            // defaults.
            if (gotoApplications == null || gotoApplications.Count == 0)
            {
                return new GenericApplicationsOptions();
            }

            // Otherwise Single requires exactly one entry for each of the three names, ignoring
            // case, and throws InvalidOperationException when a name is absent or repeated.
            var options = new GenericApplicationsOptions
            {
                GoToMeeting = GetGenericApplicationOption(
                    gotoApplications.Single(x => x.Name.Equals(GoToMeetingName, StringComparison.OrdinalIgnoreCase))
                    ),
                GoToTraining = GetGenericApplicationOption(
                    gotoApplications.Single(x => x.Name.Equals(GoToTrainingName, StringComparison.OrdinalIgnoreCase))
                    ),
                GoToWebinar = GetGenericApplicationOption(
                    gotoApplications.Single(x => x.Name.Equals(GoToWebinarName, StringComparison.OrdinalIgnoreCase))
                    ),
            };
            return options;
        }

        /// <summary>
        /// Gets the generic application option.
        /// </summary>
        /// <returns>
        /// The generic application option.
        /// </returns>
        /// <param name='gotoApplication'>
        /// Goto application.
        /// </param>
        private static GenericApplicationOptions GetGenericApplicationOption(GotoApplication gotoApplication)
        {
            // A null application gives an options object with its defaults.
            var options = new GenericApplicationOptions();

            if (gotoApplication == null)
            {
                return options;
            }

            options.Enabled = gotoApplication.Source.Enabled;
            // Only the first value under the delivery option key is used; when there is none,
            // DeliveryOption keeps its default.
            var deliveryOption = gotoApplication.Source.PropertyValues[GoToDeliveryOptionKey].FirstOrDefault();
            if (deliveryOption != null)
            {
                // Enum.Parse here is case-sensitive and throws ArgumentException for text that
                // names no GoToMeetingOption member. The same enum is used for all three
                // applications.
                options.DeliveryOption = (GoToMeetingOption)Enum.Parse(typeof(GoToMeetingOption), deliveryOption);
            }
            
            return options;
        }

        /// <summary>
        /// Gets the web user interface end point.
        /// </summary>
        /// <returns>
        /// The web user interface end point.
        /// </returns>
        /// <param name='storeService'>
        /// Store service.
        /// </param>
        private static string GetWebUiEndPoint(StoreService storeService)
        {
            // SingleOrDefault gives null when no external endpoint has the WebUI Id, ignoring
            // case, and throws InvalidOperationException when more than one does.
            var webUiEndpoint = storeService.Routing.ExternalEndpoints.SingleOrDefault(x => x.Id.Equals(WebUiEndpointId, StringComparison.OrdinalIgnoreCase));
            if (webUiEndpoint == null)
            {
                return string.Empty;
            }

            var segmentBuilder = new System.Text.StringBuilder();

            Uri storeUrl = webUiEndpoint.Url;
            // Drops the last path segment and the trailing slash. A URL whose path is /a/b/c has
            // the Segments "/", "a/", "b/" and "c", so the loop joins "/a/b/" and TrimEnd returns
            // "/a/b". The result is a path only, without scheme or host, and a path of / or /a
            // gives an empty string.
            for (int i = 0; i < storeUrl.Segments.Length - 1; i++)
            {
                segmentBuilder.Append(storeUrl.Segments[i]);
            }

            return segmentBuilder.ToString().TrimEnd('/');
        }

        /// <summary>
        /// Gets the store endpoints.
        /// </summary>
        /// <returns>
        /// The store endpoints.
        /// </returns>
        /// <param name='storeService'>
        /// Store service.
        /// </param>
        private static IEnumerable<Endpoint> GetStoreEndpoints(StoreService storeService)
        {
            // Returns a new list, which is empty when there are no external endpoints.
            var endpoints = new List<Endpoint>();

            StoreFront.Model.WebServices.ExternalEndpoints externalEndpoints = storeService.Routing.ExternalEndpoints;
            if (externalEndpoints.Any())
            {
                // Each endpoint keeps its Id and Capabilities, and a null Url becomes an empty
                // string.
                endpoints.AddRange(externalEndpoints.Select(externalEndpoint => new Endpoint
                {
                    Id = externalEndpoint.Id,
                    Url = (externalEndpoint.Url != null) ? externalEndpoint.Url.ToString() : string.Empty,
                    Capabilities = externalEndpoint.Capabilities
                }));
            }

            return endpoints;
        }
        #endregion
    }
}
