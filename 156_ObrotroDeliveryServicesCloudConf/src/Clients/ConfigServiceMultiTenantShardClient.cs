/*
 * Turns the shard configuration held by a remote store configuration service into DesiredStore
 * models for one shard. CreateDefaultInstance gathers the connection settings from app settings,
 * with registry fallbacks. GetDesiredStores then fetches the shard's stores and maps each one
 * through CreateStore, which turns every feed into a DDC using GetFeedHttpSettings and the
 * farm-type and load-balance mappers. A store whose data cannot be mapped is logged and comes back
 * as null instead of failing the whole batch.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.CloudUtilities;
using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Models;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ApiClients;
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Microsoft.Win32;
using TransportType = Obrotro.StoreFront.Model.Store.TransportType;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public class ConfigServiceMultiTenantShardClient : BaseMultiTenantShardClient, IMultiTenantShardClient
    {
        /// <summary>
        /// Placeholder in the gateway URI template; it is replaced with the store's customer id.
        /// </summary>
        private const string CustomerUrlToken = "[customer]";
        private const string StorefrontSiteAggregationCanaryName = "storefrontsiteaggregation";

        private readonly IStoreConfigurationServiceClient storeConfigurationClient;
        private readonly string shardId;
        private readonly string serviceUriTemplate;
        private readonly string gatewayServiceUriTemplate;

        /// <summary>
        /// All four arguments are required, and null or empty values throw ArgumentNullException. A
        /// default instance that ends up without a shard id or either template therefore fails
        /// here.
        /// </summary>
        public ConfigServiceMultiTenantShardClient(IStoreConfigurationServiceClient storeConfigurationClient, string shardId,
            string gatewayServiceUriTemplate,
            string serviceUriTemplate)
        {
            if (storeConfigurationClient == null)
            {
                throw new ArgumentNullException("storeConfigurationClient");
            }
            if (string.IsNullOrEmpty(shardId))
            {
                throw new ArgumentNullException("shardId");
            }
            if (string.IsNullOrEmpty(gatewayServiceUriTemplate))
            {
                throw new ArgumentNullException("gatewayServiceUriTemplate");
            }
            if (string.IsNullOrEmpty(serviceUriTemplate))
            {
                throw new ArgumentNullException("serviceUriTemplate");
            }

            this.shardId = shardId;
            this.gatewayServiceUriTemplate = gatewayServiceUriTemplate;
            this.serviceUriTemplate = serviceUriTemplate;
            this.storeConfigurationClient = storeConfigurationClient;
        }

        public static ConfigServiceMultiTenantShardClient CreateDefaultInstance()
        {
            var appSettings = ConfigurationManager.AppSettings;
            // Treats an empty app setting the same as a missing one, so the registry fallbacks
            // below can still fill it.
            Func<string, string> via =
                name =>
                {
                    var configVal = appSettings[name];
                    return !String.IsNullOrEmpty(configVal) ? configVal : null;
                };

            var serviceUri = via("ConfigurationServiceUrl");
            var serviceName = via("ServiceName");
            var privateKey = via("PrivateKey");
            var shardId = via("ShardId");
            var gatewayUriTemplate = via("GatewayServiceUriTemplate");
            var serviceUriTemplate = via("ServiceUriTemplate");

            try
            {
                // App settings win, and registry values only fill what is still null. The shard id
                // falls back to DefaultShardId only when this key exists, so with no app setting
                // and no key it stays null and the constructor throws.
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\Config"))
                {
                    if (key != null)
                    {
                        privateKey = privateKey ?? (string)key.GetValue("PrivateKey");
                        serviceName = serviceName ?? (string)key.GetValue("ServiceName");
                        serviceUri = serviceUri ?? (string)key.GetValue("ConfigurationServiceUrl");
                        shardId = shardId ?? (string)key.GetValue("ShardId") ?? DefaultShardId;
                        gatewayUriTemplate = gatewayUriTemplate ?? (string)key.GetValue("GatewayServiceUriTemplate");
                    }
                }

                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Obrotro\Identity\Cws"))
                {
                    if (key != null)
                    {
                        serviceUriTemplate = serviceUriTemplate ?? (string)key.GetValue("RoutingTemplateUri");
                    }
                }
            }
            catch (Exception e)
            {
                // A registry failure is only logged, and construction continues with whatever
                // values were gathered. If the first key throws, the second key is never read.
                Tracer.WriteWarning("Failed to read registry key: {0}", e);
            }

            return new ConfigServiceMultiTenantShardClient(
                StoreConfigurationServiceClient.CreateDefaultInstance(serviceUri, serviceName, privateKey), shardId,
                gatewayUriTemplate, serviceUriTemplate);
        }

        public DesiredStore[] GetDesiredStores()
        {
            // Blocks the calling thread until the asynchronous shard fetch completes.
            var shardConfig = AsyncUtilities.GetSyncResult(() => storeConfigurationClient.GetShardConfigurationsAsync(shardId));

            return
                shardConfig.Stores.SelectIgnoringNulls(CreateStore)
                    .ToArray();
        }

        private DesiredStore CreateStore(CcStoreConfiguration cdsStoreDto)
        {
                // Any exception while mapping, such as a null StoreNumber or an empty
                // StoreFrontDomains list, is caught below and turns this store into null.
                try
                {
                    var ddcs = new List<DDC>();
                    if (cdsStoreDto.Feeds != null)
                    {
                        foreach (var feedDto in cdsStoreDto.Feeds)
                        {
                            // Each feed is resolved on its own. A feed whose URIs cannot be read
                            // still yields a DDC, with empty hosts and URLs and the port 443 HTTPS
                            // fallback from GetFeedHttpSettings.
                            var farmType = GetFarmTypeOrDefault(feedDto.FeedType);
                            var feed = GetFeedHttpSettings(feedDto.Hosts, farmType);
                            var loadBalanceSetting = GetLoadBalanceSettingOrDefault(feedDto.HostSelection);
                            ddcs.Add(new DDC(
                                feed.Hosts?.ToArray(), feed.ServiceUrls?.ToArray(), feed.Port, feed.TransportType,
                                loadBalanceSetting,
                                feedDto.FeedType, farmType, feedDto.Product, feedDto.Properties?.GetOrDefault("restrictPoPs"), feedDto.Properties?.GetOrDefault("virtualSiteId"), feedDto.Guid));
                        }
                    }

                    // CustomerGuid is always empty and UseGatewayService is always true here. Only
                    // an IdpType of "AzureAD", in any letter case, selects the "athena"
                    // authentication method; every other value, including null, gives
                    // "usernamePassword".
                    var store = new DesiredStore
                    {
                        StoreNumber = cdsStoreDto.StoreNumber.Value,
                        Customer = cdsStoreDto.CustomerId,
                        ServiceTemplateUri = serviceUriTemplate,
                        ExternalHostname = cdsStoreDto.StoreFrontDomains.First(),
                        CustomerGuid = string.Empty,
                        GatewayServiceUrl = ProcessesGatewayServiceUriTemplate(gatewayServiceUriTemplate, cdsStoreDto.CustomerId),
                        UseGatewayService = true,
                        UseTwoFactorAuth = cdsStoreDto.TwoFactorAuth.Enabled,
                        UserStyle = cdsStoreDto.UserStyle,
                        ETag = cdsStoreDto.ETag,
                        DDCs = ddcs.ToArray(),
                        AuthDomain = cdsStoreDto.AuthDomain,
                        IdpType = cdsStoreDto.IdpType,
                        AuthenticationMethod = "AzureAD".Equals(cdsStoreDto.IdpType, StringComparison.OrdinalIgnoreCase) ? "athena" : "usernamePassword",
                        Preferences = cdsStoreDto.Preferences
                    };

                    Tracer.WriteVerbose("Store for customer:{0} Etag:{1}",
                        cdsStoreDto.CustomerId, store.ETag);
                    return store;
                }
                catch (Exception invalidDataEx)
                {
                    Tracer.WriteWarning("The config service entry for customer {0} contains invalid data: {1}",
                        cdsStoreDto?.CustomerId, invalidDataEx);
                    return null;
                }
        }

        private static readonly string LoadBalanceSettingOn = "on";

        private static readonly string LoadBalanceSettingOff = "off";

        /// <summary>
        /// Case-insensitive test of the feed's product against the three names in OnPremProducts.
        /// </summary>
        private static bool IsOnPremFeed(CcFeed feed)
        {
            return OnPremProducts.Contains(feed.Product);
        }

        private static readonly HashSet<string> OnPremProducts = new HashSet<string>(new[]
        {
            "XD7OnPrem",
            "XA65OnPrem",
            "XAXDOnPrem"
        }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Sorts before joining, so the same canaries in any order give the same value: {"b","a"}
        /// and {"a","b"} both hash the string "a;b". The result is that hash prefixed with an
        /// underscore, or an empty string for a null list.
        /// </summary>
        public static string GenerateActiveCanariesHash(IList<string> activeCanaries)
        {
            return activeCanaries != null
                ? $"_{string.Join(";", activeCanaries.OrderBy(x => x)).GetHashCode()}"
                : "";
        }

        /// <summary>
        /// Replaces every occurrence of the customer token; a template without the token comes back
        /// unchanged.
        /// </summary>
        private string ProcessesGatewayServiceUriTemplate(string uriTemplate, string customerId)
        {
            return uriTemplate.Replace(CustomerUrlToken, customerId);
        }

        /// <summary>
        /// Case-sensitive exact match, so null, unknown names and differently cased names all map
        /// to NFuse.
        /// </summary>
        public static FarmType GetFarmTypeOrDefault(string type)
        {
            switch (type)
            {
                case "NFuse":
                    return FarmType.NFuse;
                case "DeliveryServices":
                    return FarmType.DeliveryServices;
                default:
                    return FarmType.NFuse;
            }
        }

        /// <summary>
        /// Compared after lowering case, so "FailOver" turns load balancing off, while null and any
        /// unrecognised value leave it on.
        /// </summary>
        private static string GetLoadBalanceSettingOrDefault(string hostSelection)
        {
            switch (hostSelection?.ToLower())
            {
                case "loadbalance":
                    return LoadBalanceSettingOn;
                case "failover":
                    return LoadBalanceSettingOff;
                default:
                    return LoadBalanceSettingOn;
            }
        }

        /// <summary>
        /// Takes the first URI's port and scheme for the whole feed. When the feature toggle is on
        /// or the farm is DeliveryServices, the full absolute URIs are kept as service URLs and the
        /// host list stays empty. Otherwise every URI must share that port and only the host names
        /// are kept. For example, two https URIs on port 8080 for an NFuse farm give their two host
        /// names, port 8080 and HTTPS.
        /// </summary>
        protected FeedHttpSettings GetFeedHttpSettings(List<string> uris, FarmType feedType)
        {
            try
            {
                uris = uris.Select(FixUriWithOldInvalidPath).ToList();
                // This query is lazy, so the URIs are parsed again each time it is enumerated
                // below. A malformed URI throws on first use.
                var hostUris = uris.Select(uri => new Uri(uri));
                var portNumber = hostUris.First().Port;
                var transportTypeString = hostUris.First().Scheme;
                var hostsList = new List<string>();
                var serviceUris = new List<string>();
                TransportType transportType;

                var featureToggle = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
                var alwaysUseServiceUrls = featureToggle.IsEnabled(@"StoreFrontCloudSync_AlwaysUseServiceUrls");

                if (alwaysUseServiceUrls || feedType == FarmType.DeliveryServices)
                {
                    serviceUris = hostUris.Select(x => x.AbsoluteUri).ToList();
                }
                else
                {
                    // Host names alone carry no per-host port, so in this branch differing ports
                    // are rejected.
                    if (!hostUris.All(x => x.Port == portNumber))
                    {
                        throw new Exception("Not all feed uris specify the same port number");
                    }

                    hostsList = hostUris.Select(x => x.Host).ToList();
                }
                    

                // The scheme is parsed into the enum ignoring case, so "https" becomes HTTPS. A
                // scheme with no matching member throws.
                if (!TransportType.TryParse(transportTypeString, true, out transportType))
                {
                    throw new Exception("Unable to parse the transport type");
                }

                return new FeedHttpSettings
                {
                    Hosts = hostsList,
                    ServiceUrls = serviceUris,
                    Port = portNumber,
                    TransportType = transportType
                };
            }
            catch (Exception e)
            {
                // An empty list, a malformed URI, mismatched ports or an unknown scheme all end
                // here, giving an empty HTTPS port-443 result instead of an error.
                Tracer.WriteWarning("Error getting feed http settings from host uris {0}: {1}", uris.ToString(), e);
                return new FeedHttpSettings
                {
                    Hosts = new List<string>(),
                    ServiceUrls = new List<string>(),
                    Port = 443, // default to secure port 443
                    TransportType = TransportType.HTTPS,
                };
            }
        }

        /// <summary>
        /// When the URI contains "/wpnbr.dll" in any case but not "/scripts/wpnbr.dll", the first
        /// "/wpnbr.dll" becomes "/scripts/wpnbr.dll". For example, a path ending "/site/wpnbr.dll"
        /// becomes "/site/scripts/wpnbr.dll"; any other URI is returned unchanged.
        /// </summary>
        public static string FixUriWithOldInvalidPath(string uri)
        {
            var searchPattern = "/wpnbr.dll";
            var spIndex = uri.IndexOf(searchPattern, StringComparison.OrdinalIgnoreCase);

            var ssPath = "/scripts/wpnbr.dll";
            var ssIndex = uri.IndexOf(ssPath, StringComparison.OrdinalIgnoreCase);

            if (spIndex == -1 || ssIndex != -1)
                return uri;

            return $"{uri.Substring(0, spIndex)}{ssPath}{uri.Substring(spIndex + searchPattern.Length)}";
        }
    }
}
