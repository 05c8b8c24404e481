/*
 * Builds request wrappers for cloud customers from a settings dictionary and each customer's
 * feeds. The constructor parses the settings into the WI configuration, the authentication
 * configuration, the IO configuration and a provider chain builder. Create turns the customer's
 * feeds into sources and keeps them in a static cache shared by all instances. It then builds a
 * fresh context on each call: async enumeration settings, an aggregator chain with a global
 * transformer chain on top, and the engine wrapped for access token handling. SFConfigExtensions
 * converts a cloud feed into a farm configuration with fixed timings and one entry per host. The
 * other interface members throw NotImplementedException or return empty results.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.StoreServicesSource;
using Obrotro.DeliveryServices.ResourcesCommon.Wing;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.rade;
using Context = com.obrotro.wing.core.Context;
using Obrotro.DeliveryServices.Security.Authentication;
using com.obrotro.wi.config;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using com.obrotro.wing.types;
using Obrotro.DeliveryServices.Authentication.Explicit.Interfaces;
using Obrotro.DeliveryServices.Authentication.Explicit;
using PublicAPI;
using PublicAPI.Utilities;
using PublicAPI.coreapi;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class CloudRequestWrapperFactory : IRequestWrapperFactory, ISessionLaunchGenerator
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;
        /// <summary>
        /// Static, so provider arrays built for a customer are reused by every factory instance.
        /// Entries are keyed by the customer's StoreGuid, with its ValidityKey passed alongside.
        /// </summary>
        private static readonly SynchronizedValidityCache<string, string, IProvider[]> customerProviderChainCache = new SynchronizedValidityCache<string, string, IProvider[]>();

        private readonly WingAuthenticationConfiguration authConfig;

        public WingAuthenticationConfiguration WingAuthenticationConfiguration => authConfig;

        public GlobalConfiguration GlobalConfiguration => globalConfig;

        public IOConfig IOConfiguration { get; }

        private readonly StaticEnvironmentAdaptor env = new WingStaticEnvAdaptor();
        private readonly WIConfiguration wiConfig;
        private readonly string radeSessionUrl;
        private readonly GlobalConfiguration globalConfig;
        private readonly List<MPSFarmConfig> farmConfigs;
        private readonly DsProviderChainBuilder chainBuilder;

        /// <summary>
        /// Order matters: the WI configuration must be built first, since the authentication,
        /// global, IO and chain builder settings are all read from it.
        /// </summary>
        public CloudRequestWrapperFactory(Dictionary<string, string> configSettings, string providerChainConfig)
        {
            wiConfig = BuildConfiguration(configSettings);
            authConfig = BuildWingAuthConfiguration(wiConfig, configSettings);
            globalConfig = wiConfig.GlobalConfig;
            IOConfiguration = new IOConfig(globalConfig, env);
            farmConfigs = wiConfig.MPSFarmConfigs;

            radeSessionUrl = wiConfig.AppAccessMethodConfiguration.getRADESessionUrl();
            chainBuilder = new DsProviderChainBuilder(providerChainConfig, env, wiConfig.GlobalConfig, wiConfig.MPSFarmConfigs, wiConfig.DMZRoutingPolicy, wiConfig.ClientProxyPolicy);
        }

        private IProvider[] BuildWebRequestFarmConfig(ICloudCustomer cloudCustomer)
        {
            var providerCollection = new List<IProvider>();
            // Feeds with null or empty host lists are skipped before any source is built.
            foreach (var feed in cloudCustomer.Feeds.Where(feed => feed.Hosts != null && feed.Hosts.Any()))
            {
                // Each feed is built inside its own try, so one failing feed is traced and left
                // out while the others are still returned. With no usable feeds the array is
                // empty.
                try
                {
                    // Delivery Services feeds, matched ignoring case, become StoreServicesSource
                    // instances. Every other feed type becomes an MPSSourceImpl with a session
                    // cache.
                    if (feed.FeedType.Equals("DeliveryServices", System.StringComparison.OrdinalIgnoreCase))
                    {
                        Tracer.WriteVerbose("[CloudRequestWrapperFactory] Build {0} source: {1}", feed.FeedType, feed.Hosts?.ToArrayString(","));
                        providerCollection.Add(StoreServicesSource.StoreServicesSource.CreateDefaultInstance(feed.ToMpsFarmConfig(), globalConfig, env));
                    }
                    else
                    {
                        Tracer.WriteVerbose("[CloudRequestWrapperFactory] Build {0} source: {1}", feed.FeedType, feed.Hosts?.ToArrayString(","));
                        var feedConfig = feed.ToMpsFarmConfig();
                        providerCollection.Add(new MPSSourceImpl(feedConfig, globalConfig, env, CacheType.SESSION));
                    }
                }
                catch (System.Exception e)
                {
                    Tracer.WriteError("[CloudRequestWrapperFactory] BuildWebRequestFarmConfig - Feed parse failure, {0}. {1}", cloudCustomer.ObrotroCloudCustomerId, e);
                }
            }

            return providerCollection.ToArray();
        }

        private FarmSetsContext BuildContext(IProvider[] allSourceChains)
        {
            // The async enumeration settings are stored in the parameters before the chains are
            // built, so both the aggregator and transformer chains receive them.
            var parameters = DsProviderChainBuilder.BuildParameters(null);
            // Flattens every ISource found inside the provider chains. These supply the farm
            // counts for async enumeration and are handed to the context.
            var allSources = allSourceChains.SelectMany(ProviderUtilities.FindProvidersByType<ISource>).ToList();
            parameters[ProviderChainKeys.AsyncSourceEnumerationKey] =
                new AsyncSourceEnumerationSettings(globalConfig.AsyncEnumerationSupport, globalConfig.AsyncEnumerationAuthenticator,
                    globalConfig.AsyncMaximumEnumerations, globalConfig.AsyncMinimumFarmCount, allSources);

            var aggregatorChain = chainBuilder.BuildAggregatorChain(allSourceChains, parameters);
            // Built on top of the aggregator chain, so it must come second.
            var globalTransformerChain = chainBuilder.BuildGlobalTransformerChain(aggregatorChain, parameters);

            return new FarmSetsContext(globalTransformerChain, allSources, null);
        }

        public IRequestWrapper Create(IClaimsPrincipal claimsPrincipal, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest, ICloudCustomer cloudCustomer)
        {
            // A null principal is rejected before any feed or chain work is done.
            if (claimsPrincipal == null)
                throw new System.ArgumentNullException(nameof(claimsPrincipal));

            // On a cache miss the customer's feeds are converted into sources, and on a hit the
            // stored array is reused. The chains and the context are still rebuilt on every call.
            var allSourceChains = customerProviderChainCache.GetOrAdd(cloudCustomer.StoreGuid, cloudCustomer.ValidityKey, () => BuildWebRequestFarmConfig(cloudCustomer));

            var context = BuildContext(allSourceChains);

            // Special folder redirection is off when there is no global configuration.
            var accessPrefs = new AccessPrefsImpl { SpecialFolderRedirectionEnabled = wiConfig.GlobalConfig != null && wiConfig.GlobalConfig.AllowSpecialFolderRedirection };
            var serviceContext = new ServicesContextImpl(authConfig, claimsPrincipal, context, accessPrefs, deviceInfo);
            serviceContext.SetGateway(gateway);

            if (context == null)
            {
                return null;
            }

            // Wrapping happens only when an engine exists, and before UpdateFarmSetsContext, so
            // the context passed to the service context again carries the wrapped engine.
            if (context.Engine != null)
            {
                context.Engine = new EngineWithAccessTokenHandling(context.Engine);
            }

            serviceContext.UpdateFarmSetsContext(context);

            // The passthrough and smart card flags are set only when the principal is not a FAS
            // principal.
            return new RequestWrapper(authConfig, serviceContext, context, radeSessionUrl, !claimsPrincipal.IsFas() && claimsPrincipal.IsPassthrough(), !claimsPrincipal.IsFas() && claimsPrincipal.IsSmartCard());
        }

        /// <summary>
        /// Not supported here; only the claims principal overload that takes a cloud customer
        /// builds wrappers.
        /// </summary>
        public IRequestWrapper Create(WingAccessToken token, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest, ICloudCustomer cloudCustomer)
        {
            throw new System.NotImplementedException("CloudRequestWrapperFactory.Create");
        }

        /// <summary>
        /// Returns an empty collection on every call.
        /// </summary>
        public ReadOnlyCollection<IMpsSource> GetLeasingStatusSources()
        {
            return new ReadOnlyCollection<IMpsSource>(new List<IMpsSource>());
        }

        /// <summary>
        /// Returns a context whose arguments are all null.
        /// </summary>
        public FarmSetsContext GetAllFarmsContext()
        {
            return new FarmSetsContext(null, null, null);
        }

        public IRequestWrapper Create(IClaimsPrincipal claimsPrincipal, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest)
        {
            throw new System.NotImplementedException("CloudRequestWrapperFactory.Create");
        }

        public IRequestWrapper Create(WingAccessToken accessToken, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest)
        {
            throw new System.NotImplementedException("CloudRequestWrapperFactory.Create");
        }

        public RadeService CreateRadeService()
        {
            throw new System.NotImplementedException("CloudRequestWrapperFactory.CreateRadeService");
        }

        private static WIConfiguration BuildConfiguration(Dictionary<string, string> settings)
        {
            // Values are trimmed as well. Two keys that differ only in case map to the same
            // uppercase key, and ToDictionary throws ArgumentException on the duplicate.
            var configParamConfigSettings = settings
                .ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim());

            // note: settings must be uppercase to align with ConfigurationParser.knownKeywordConfigurationTypes
            var wiConfig = ConfigurationParser.buildWIConfiguration(configParamConfigSettings);

            // The settings below are read from the original dictionary, with keys as written and
            // values untrimmed. A missing or unparseable icon setting falls back to FULL_ONLY.
            var fullIconDataValue = GetFullIconDataValue(settings, "requestFullIconData", FullIconDataType.FULL_ONLY);
            wiConfig.GlobalConfig.RequestFullIconDataByPreference = fullIconDataValue;

            // enhanced enumeration
            wiConfig.GlobalConfig.AsyncEnumerationSupport = GetBoolDataValue(settings, "enhancedEnumeration");
            wiConfig.GlobalConfig.AsyncEnumerationAuthenticator = GetStringDataValue(settings, "enhancedEnumerationAuthenticator");
            // Missing or empty numeric settings become 0, which the async enumeration check
            // accepts for both the maximum and the minimum farm count.
            wiConfig.GlobalConfig.AsyncMaximumEnumerations = GetIntDataValue(settings, "maxConcurrentEnumerations");
            wiConfig.GlobalConfig.AsyncMinimumFarmCount = GetIntDataValue(settings, "minFarmsForConcurrentEnumeration");
            wiConfig.GlobalConfig.TreatDesktopsAsApps = GetBoolDataValue(settings, "treatDesktopsAsApps");
            wiConfig.GlobalConfig.VdaLogonDataProviderName = GetStringDataValue(settings, "vdaLogonDataProvider");
            return wiConfig;
        }

        private static WingAuthenticationConfiguration BuildWingAuthConfiguration(WIConfiguration wiConfig, IDictionary<string, string> settings)
        {
            // Kerberos delegation is copied in every case. The remaining fields are set only when
            // the auth point is a WIAuthPoint with an explicit method, and otherwise keep their
            // defaults.
            var authConfig = new WingAuthenticationConfiguration()
            {
                KerberosDelegation = wiConfig.AuthenticationConfiguration.KerberosDelegation,
            };

            var authPoint = wiConfig.AuthenticationConfiguration.getAuthPoint() as WIAuthPoint;
            if (authPoint != null)
            {
                var explicitAuthMethod = authPoint.getAuthMethod(WIAuthType.EXPLICIT) as ExplicitAuth;
                if (explicitAuthMethod != null)
                {
                    authConfig.RestrictDomains = explicitAuthMethod.getDomainsRestricted();

                    // ALL maps to All, meaning no format is enforced. Any other format leaves the
                    // property at its default.
                    if (CredentialFormat.ALL.Equals(explicitAuthMethod.getCredentialFormat()))
                        authConfig.CredentialFormat = WingCredentialFormat.All;
                    else if (CredentialFormat.UPN.Equals(explicitAuthMethod.getCredentialFormat()))
                        authConfig.CredentialFormat = WingCredentialFormat.UPN;
                    else if (CredentialFormat.DOMAIN_USERNAME.Equals(explicitAuthMethod.getCredentialFormat()))
                        authConfig.CredentialFormat = WingCredentialFormat.DomainUsername;

                    // Absent or null list settings become empty lists rather than null.
                    authConfig.LoginDomains = SafeParseStringList("loginDomains", settings) ?? new List<string>();
                    authConfig.UPNSuffixes = SafeParseStringList("upnSuffixes", settings) ?? new List<string>();
                }
            }

            return authConfig;
        }

        private static List<string> SafeParseStringList(string key, IDictionary<string, string> settings)
        {
            string value;
            // Returns null when the key is absent or its value is null, letting callers choose
            // their own fallback.
            if (settings.TryGetValue(key, out value) && value != null)
            {
                return ConfigurationParser.parseStringList(value);
            }
            else
            {
                return null;
            }
        }

        private static FullIconDataType GetFullIconDataValue(IDictionary<string, string> settings, string key, FullIconDataType defaultValue)
        {
            string value;
            if (settings.TryGetValue(key, out value) && !string.IsNullOrEmpty(value))
            {
                // Parsing ignores case, so a value matching FULL_ONLY in any case parses, while an
                // unrecognised value returns the default.
                return System.Enum.TryParse(value, true, out FullIconDataType iconData) ? iconData : defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        private static string GetStringDataValue(IDictionary<string, string> settings, string key, string defaultValue = null)
        {
            string value;
            // Any present value is returned as it is, even an empty one; the default applies only
            // when the key is missing.
            if (settings.TryGetValue(key, out value)) { return value; }
            return defaultValue;
        }

        private static bool GetBoolDataValue(IDictionary<string, string> settings, string key, bool defaultValue = false)
        {
            string value;
            // Empty values fall back to the default instead of being parsed.
            if (settings.TryGetValue(key, out value) && !string.IsNullOrEmpty(value))
            {
                return ConfigurationParser.parseOnOff(value);
            }
            return defaultValue;
        }

        private static int GetIntDataValue(IDictionary<string, string> settings, string key, int defaultValue = 0)
        {
            string value;
            if (settings.TryGetValue(key, out value) && !string.IsNullOrEmpty(value))
            {
                // A non-numeric or out-of-range value makes int.Parse throw FormatException or
                // OverflowException, which propagates out of the constructor.
                return int.Parse(value);
            }
            return defaultValue;
        }

        public bool AddSessionLaunchBehaviour(Resource session)
        {
            throw new System.NotImplementedException();
        }
    }

    public static class SFConfigExtensions
    {
        /// <summary>
        /// Properties may be null, in which case restrictPoPs and virtualSiteId stay null.
        /// </summary>
        public static MPSFarmConfig ToMpsFarmConfig(this ICloudFeed cloudCustomerFeed)
        {
            var restrictPops = cloudCustomerFeed.Properties?.GetOrDefault("restrictPoPs");
            var virtualSiteId = cloudCustomerFeed.Properties?.GetOrDefault("virtualSiteId");
            var feedProduct = cloudCustomerFeed.Product;

            // Timings are fixed for every cloud feed: 100 second ticket lifetimes, a 60 second
            // bypass for a failed server, no bypass when all servers fail, and no periodic health
            // check.
            var feedConfig = new MPSFarmConfig(cloudCustomerFeed.Guid)
            {
                RestrictPoPs = restrictPops,
                Product = feedProduct,
                FeedGuid = cloudCustomerFeed.Guid,
                FarmType = GetFarmTypeOrDefault(cloudCustomerFeed.FeedType),
                RadeTicketTimeToLive = System.TimeSpan.FromSeconds(100),
                AllFailedBypassDuration = System.TimeSpan.Zero,
                FailedServerBypassDuration = System.TimeSpan.FromSeconds(60),
                RunPeriodicHealthCheck = false,
                TicketTimeToLive = System.TimeSpan.FromSeconds(100),
                UseLoadBalancing = GetLoadBalanceSettingOrDefault(cloudCustomerFeed.HostSelection),
                FTAEnabled = true
            };

            foreach (var url in cloudCustomerFeed.Hosts)
            {
                // Delivery Services hosts are stored only as service URLs and get no connection
                // configuration.
                if ("DeliveryServices".Equals(cloudCustomerFeed.FeedType, System.StringComparison.OrdinalIgnoreCase))
                {
                    feedConfig.addServiceUrl(url);
                    continue;
                }

                var connConfig = new MPSConnectionConfig(GetTemplateConfig());
                if (MPSConnectionConfig.IsValidServiceUrl(url))
                {
                    var uri = new System.Uri(url);
                    connConfig.Port = uri.Port;
                    connConfig.ServiceUrl = FixUriWithOldInvalidPath(url, cloudCustomerFeed.Guid);
                }
                else
                {
                    connConfig.SetAddressFromString(url);
                }

                // Every connection of the feed gets the feed's virtualSiteId as its scope.
                connConfig.ScopeGuid = virtualSiteId;

                feedConfig.addConnection(connConfig);
            }

            return feedConfig;
        }

        private static FarmType GetFarmTypeOrDefault(string type)
        {
            // The switch is case-sensitive, so "deliveryservices" in lower case falls to the
            // default.
            switch (type)
            {
                // Unknown feed types are treated like NFuse, as RalveVan.
                case "NFuse": return FarmType.RalveVan;
                case "DeliveryServices": return FarmType.Store;
                default: return FarmType.RalveVan;
            }
        }

        private static bool GetLoadBalanceSettingOrDefault(string hostSelection)
        {
            // Matching ignores case and defaults to load balancing, so null or unrecognised values
            // give true and "Failover" gives false.
            switch (hostSelection?.ToLower())
            {
                case "loadbalance": return true;
                case "failover": return false;
                default: return true;
            }
        }

        private static string FixUriWithOldInvalidPath(string uri, string feedGuid)
        {
            const string expectdPath = "/wpnbr.dll";
            var expectdPathPos = uri.IndexOf(expectdPath, System.StringComparison.OrdinalIgnoreCase);

            const string expectedWrongPath = "/scripts/wpnbr.dll";
            var wrongPathPos = uri.IndexOf(expectedWrongPath, System.StringComparison.OrdinalIgnoreCase);

            // A URL without /wpnbr.dll, or one that already contains /scripts/wpnbr.dll, is
            // returned unchanged.
            if (expectdPathPos == -1 || wrongPathPos != -1)
            {
                return uri;
            }

            TraceHelper.Tracer.WriteError("[SFConfigExtensions] FixUriWithOldInvalidPath: NFuse feed '{0}' has incorrect path '{1}'", feedGuid, uri);
            return uri.Substring(0, expectdPathPos) + expectedWrongPath + uri.Substring(expectdPathPos + expectdPath.Length);
        }

        private static MPSConnectionConfig GetTemplateConfig()
        {
            // A new template is built on each call, so connections never share one instance.
            var templateConfig = new MPSConnectionConfig("template") { SSLRelayPort = 443, Transport = XMLServiceTransport.HTTPS, Port = 443 };
            return templateConfig;
        }
    }
}
