/*
 * Turns a flat settings dictionary, a provider-chain description and user-site mapping elements
 * into one parsed wing configuration and a set of per-source provider chains, then hands out
 * per-request wrappers whose resource engine covers only the farms a user's security identifiers
 * map to. The constructor does all the parsing once. It builds the source chains, indexes them by
 * source name, and precomputes an all-farms context and a default context from the mappings marked
 * for everyone. Each Create call builds a services context over the all-farms context and resolves
 * the user's farm sets through FindContextForUser, which may also run customization hooks, zone
 * mapping and access-condition checks. It then swaps in either a context built for those sets or a
 * copy of the default. AddSessionLaunchBehaviour separately wraps a session resource's launch in a
 * fixed stack of launch decorators, looked up by the session's source name.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration;
using Obrotro.DeliveryServices.ResourcesCommon.Configuration.Powershell;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WING;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using com.obrotro.wing.core.applyaccessprefs;
using com.obrotro.wing.core.bandwidthcontrolprovider;
using com.obrotro.wing.core.clientproxyprovider;
using com.obrotro.wing.core.connectionroutingprovider;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.mpssourceimpl;
using com.obrotro.wing.core.xmlclient;
using com.obrotro.wing.facadesupport;
using com.obrotro.wing.rade;
using com.obrotro.wing.radeimpl;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using PublicAPI;
using PublicAPI.coreapi;
using RadeServiceImpl = com.obrotro.wing.radeimpl.RadeServiceImpl;
using com.obrotro.wi.config;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Helpers;
using Obrotro.DeliveryServices.WING.Rade;
using com.obrotro.wi.config.auth;
using com.obrotro.wi.types;
using Obrotro.DeliveryServices.ResourcesCommon.Customization;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Specializations;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class WebRequestWrapperFactory : IRequestWrapperFactory, ISessionLaunchGenerator
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        /// The same environment adaptor instance is passed to IOConfig, the chain builder and every
        /// RADE service this factory creates.
        /// </summary>
        private readonly com.obrotro.wing.StaticEnvironmentAdaptor env = new WingStaticEnvAdaptor();

        private readonly WingAuthenticationConfiguration authConfig;
        private readonly WIConfiguration wiConfig;
        private readonly string radeSessionUrl;
        /// <summary>
        /// Built once in the constructor. Every FarmSetsContext is built from a filtered subset of
        /// these chains. GetFarmName rejects any chain that does not hold exactly one ISource.
        /// </summary>
        private readonly IProvider[] allSourceChains;

        /// <summary>
        /// Maps each chain object to the name of its single source. BuildContext uses it to test
        /// chains against farm-set names.
        /// </summary>
        private readonly Dictionary<IProvider, string> sourceNameLookup;
        /// <summary>
        /// Holds only chains that contain exactly one MPSSourceImpl, keyed by source name.
        /// AddSessionLaunchBehaviour reads it to find a session's source.
        /// </summary>
        private readonly Dictionary<string, MPSSourceImpl> nameMpsSourceImplLookup;

        private readonly GlobalConfiguration globalConfig;
        private readonly IOConfig ioConfig;
        private readonly List<MPSFarmConfig> farmConfigs;
        private readonly List<ProcessedUserSiteMapping> userSiteMappings;
        private readonly DsProviderChainBuilder chainBuilder;
        /// <summary>
        /// Used when a request ends with no farm sets. FindContextForUser hands out copies, never
        /// this instance.
        /// </summary>
        private readonly FarmSetsContext defaultContext;
        private readonly bool isAdvancedFarmConfiguration;
        /// <summary>
        /// Built with null farm sets, so the name test accepts every chain. Every request's
        /// services context starts from this context.
        /// </summary>
        private readonly FarmSetsContext allFarmsContext;
        private readonly ZoneMapperFactory zoneMapperFactory;

        public WebRequestWrapperFactory(Dictionary<string, string> configSettings, string providerChainConfig, IEnumerable<UserSiteMappingElement> userSiteMappingsElements)
        {
            // Order matters here: the auth configuration and most fields below read from wiConfig,
            // so it must be parsed first.
            wiConfig = BuildConfiguration(configSettings);
            authConfig = BuildWingAuthConfiguration(wiConfig, configSettings);
            globalConfig = wiConfig.GlobalConfig;
            ioConfig = new IOConfig(globalConfig, env);
            farmConfigs = wiConfig.MPSFarmConfigs;

            radeSessionUrl = wiConfig.AppAccessMethodConfiguration.getRADESessionUrl();              

            chainBuilder = new DsProviderChainBuilder(providerChainConfig, env, wiConfig.GlobalConfig, wiConfig.MPSFarmConfigs, wiConfig.DMZRoutingPolicy, wiConfig.ClientProxyPolicy);
           
            allSourceChains = chainBuilder.BuildSourceChains(DsProviderChainBuilder.BuildParameters());

            // GetFarmName throws ConfigurationErrorsException for any chain without exactly one
            // ISource, so a malformed sources section makes the whole constructor fail.
            sourceNameLookup = allSourceChains.ToDictionary(sourceChain => sourceChain, GetFarmName);
            // Chains without exactly one MPSSourceImpl yield null and are dropped. Two chains with
            // the same source name make ToDictionary throw ArgumentException.
            nameMpsSourceImplLookup = allSourceChains.Select(GetMPSSourceImpl).WhereNotNull().ToDictionary(s => s.Name);

            userSiteMappings = userSiteMappingsElements.Select(configUsm => new ProcessedUserSiteMapping(configUsm)).ToList();
            // With no mappings configured, the factory never filters by user SIDs, and both
            // precomputed contexts cover every chain.
            isAdvancedFarmConfiguration = userSiteMappings.Count > 0;
            zoneMapperFactory = new ZoneMapperFactory(wiConfig.ZoneFarms);

            allFarmsContext = BuildContext(null);

            // With mappings, the default merges the farm sets of every everyone mapping, in
            // configuration order. If no mapping is for everyone, the list is empty, and
            // BuildContext then keeps only required sources. Without mappings, the default is a
            // second all-farms context, separate from allFarmsContext.
            defaultContext = isAdvancedFarmConfiguration ?
                    BuildContext(userSiteMappings.Where(usm => usm.IsForEveryone).SelectMany(usm => usm.EquivalentFarmSets).ToList()) :
                    BuildContext(null);
        }

        public WingAuthenticationConfiguration WingAuthenticationConfiguration { get { return authConfig; } }
        public GlobalConfiguration GlobalConfiguration { get { return globalConfig; } }
        public IOConfig IOConfiguration { get { return ioConfig; } }

        /// <summary>
        /// Create a FarmSetsContext instance for requests.  
        /// 
        /// NOTE: This method does NOT create a specialized context for users with an attached sid.  
        /// Callers that require this behavior should use Create() with a DeliveryServices ClaimsPrincipal. 
        /// </summary>
        private FarmSetsContext BuildContext(List<EquivalentFarmSet> farmSets)
        {                      
            // A parameter set is requested from BuildParameters on each call, and the farm-set and
            // async-enumeration keys are written into it before the chains are built.
            var parameters = DsProviderChainBuilder.BuildParameters();
            parameters[ProviderChainKeys.EquivalentFarmSetsKey] = farmSets;

            // Null farm sets accept every source name. Otherwise a name must appear among the
            // primary or backup farms of at least one set.
            var farmNameTest = farmSets != null ? GetFarmNamesTest(farmSets) : _ => true;
            // A chain survives if its source name passes the test, or if the chain itself is an
            // ISource with IsRequired set. For example, sets naming only FarmA keep FarmA's chain
            // plus any required-source chain.
            var selectedSourceChains = allSourceChains.Where(sc => farmNameTest(sourceNameLookup[sc]) || (sc is ISource && ((ISource) sc).IsRequired)).ToArray();
            // Collects every ISource inside the selected chains. The same list feeds the async
            // enumeration settings and the resulting context.
            var requiredSources = selectedSourceChains.SelectMany(ProviderUtilities.FindProvidersByType<ISource>).ToList();
            // These async values come from the global config fields filled in by
            // BuildConfiguration from the raw settings.
            parameters[ProviderChainKeys.AsyncSourceEnumerationKey] = new AsyncSourceEnumerationSettings(globalConfig.AsyncEnumerationSupport,
                                                                                        globalConfig.AsyncEnumerationAuthenticator,
                                                                                        globalConfig.AsyncMaximumEnumerations,
                                                                                        globalConfig.AsyncMinimumFarmCount, 
                                                                                        requiredSources);

            // The aggregator merges the selected chains, and the global transformer chain wraps
            // that aggregator. The outer transformer is what the context holds as its engine.
            var engine = chainBuilder.BuildAggregatorChain(selectedSourceChains, parameters);
            var globalTransformer = chainBuilder.BuildGlobalTransformerChain(engine, parameters);

            var context = new FarmSetsContext(globalTransformer, requiredSources, farmSets);

            return context;
        }

        /// <summary>
        /// Flattens a farm reference collection into its farm names, keeping entry order.
        /// </summary>
        private static List<string> ToFarmNameList(FarmRefElementCollection farmNamesConfig)
        {
            return farmNamesConfig.Entries().Select(f => f.FarmName).ToList();
        }

        private static Func<string, bool> GetFarmNamesTest(List<EquivalentFarmSet> farmSets)
        {
            // A set with null primary or backup lists contributes nothing from that list instead
            // of throwing.
            var primaryFarms = farmSets.SelectMany(fs => fs.PrimaryFarms ?? Enumerable.Empty<string>());
            var backupFarms = farmSets.SelectMany(fs => fs.BackupFarms ?? Enumerable.Empty<string>());
            var sourceNameFilters = new HashSet<string>(primaryFarms.Concat(backupFarms));
            // The returned delegate is the set's Contains, so matching uses the default string
            // comparer, which is case-sensitive.
            return sourceNameFilters.Contains;
        }

        private static string GetFarmName(IProvider sourceChain)
        {
            var sources = sourceChain.FindProvidersByType<ISource>();
            // Zero sources and several sources both take this branch and abort construction with a
            // configuration error about the sources section.
            if (sources.Count != 1)
            {
                Tracer.WriteError("Invalid sources configuration. Multiple sources found in chain: {0}", sources.ToArrayString(","));
                throw new ConfigurationErrorsException(ResourcesLocaliser.InvalidOrMissingConfigurationSection("sources"));
            }
            return sources.First().Name;
        }

        /// <summary>
        /// Returns null unless the chain holds exactly one MPSSourceImpl. Such chains stay out of
        /// the name lookup, so their sessions get no launch behaviour here.
        /// </summary>
        private static MPSSourceImpl GetMPSSourceImpl(IProvider sourceChain)
        {
            var mpsSourceImpls = sourceChain.FindProvidersByType<MPSSourceImpl>();
            if (mpsSourceImpls.Count == 1)
                return mpsSourceImpls.First();
            
            return null;
        }

        /// <summary>
        /// Create a IRequestWrapper that contains information about the request to wing and 
        /// a link to the appropriate resource context.
        /// 
        /// The supplied ClaimsPrincipal must be a DeliveryServices ClaimsPrincipal because of 
        /// the extraction of any security identifier claims.  The specialized ServicesContext 
        /// provided allows for users with sids to only enumerate against sources and DDC's with 
        /// appropriate permissions.
        /// </summary>
        public IRequestWrapper Create(IClaimsPrincipal claimsPrincipal, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest)
        {
            if (claimsPrincipal == null)
            {
                throw new ArgumentNullException("claimsPrincipal");
            }

            // Special folder redirection is on only when a global config exists and allows it.
            var accessPrefs = new AccessPrefsImpl {SpecialFolderRedirectionEnabled = wiConfig.GlobalConfig != null && wiConfig.GlobalConfig.AllowSpecialFolderRedirection};

            // The context starts on the all-farms context. UpdateFarmSetsContext below replaces it
            // once the user's farm sets are known.
            var context = new ServicesContextImpl(authConfig, claimsPrincipal, allFarmsContext, accessPrefs, deviceInfo);
            context.SetGateway(gateway);
            var userSids = GetClaimSids(claimsPrincipal);

            var userFarmsContext = FindContextForUser(userSids, context, isLaunchRequest);
            if (userFarmsContext == null)
            {
                return null;
            }

            // Only the claims path wraps the engine for access-token handling. The token overload
            // below leaves the engine as built.
            if (userFarmsContext.Engine != null)
            {
                userFarmsContext.Engine = new EngineWithAccessTokenHandling(userFarmsContext.Engine);
            }
            context.UpdateFarmSetsContext(userFarmsContext);

            // The passthrough and smart card flags are forced false for FAS principals, whatever
            // the principal otherwise reports.
            return new RequestWrapper(authConfig, context, userFarmsContext, radeSessionUrl, (!claimsPrincipal.IsFas() && claimsPrincipal.IsPassthrough()), (!claimsPrincipal.IsFas() && claimsPrincipal.IsSmartCard()));
        }

        /// <summary>
        /// Create a IRequestWrapper that contains information about the request to wing and 
        /// a link to the appropriate resource context.
        ///  
        /// NOTE: This method does NOT create a specialized context for users with an attached sid. 
        /// Callers that require this behavior should use Create() with a DeliveryServices ClaimsPrincipal. 
        /// </summary>
        public IRequestWrapper Create(WingAccessToken token, DeviceInfo deviceInfo, GatewayState gateway, bool isLaunchRequest)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            var accessPrefs = new AccessPrefsImpl { SpecialFolderRedirectionEnabled = wiConfig.GlobalConfig != null && wiConfig.GlobalConfig.AllowSpecialFolderRedirection };
            // The raw token string takes the place of the claims principal, which is passed as
            // null here.
            var context = new ServicesContextImpl(token.Token, null, allFarmsContext, accessPrefs, deviceInfo);
            context.SetGateway(gateway);

            // Setting pnaRequest makes FindContextForUser also run the HTTP-header
            // access-condition check.
            var userFarmsContext = FindContextForUser(GetTokenSids(token), context, isLaunchRequest, pnaRequest: true);
            if (userFarmsContext == null)
            {
                return null;
            }

            context.UpdateFarmSetsContext(userFarmsContext);

            // Here the passthrough and smart card flags come straight from the token.
            return new RequestWrapper(authConfig, context, userFarmsContext, radeSessionUrl, token.IsPassthrough, token.IsSmartcard);
        }

        public ReadOnlyCollection<IMpsSource> GetLeasingStatusSources()
        {
            // Takes a snapshot of only those all-farms sources that implement IMpsSource.
            return new ReadOnlyCollection<IMpsSource>(allFarmsContext.Farms.OfType<IMpsSource>().ToArray());
        }

        public FarmSetsContext GetAllFarmsContext()
        {
            return allFarmsContext;
        }

        public bool AddSessionLaunchBehaviour(Resource session)
        {
            // A null source name becomes an empty string, so TryGetValue never receives a null
            // key, which would make it throw.
            var name = session.GetNameOfSource() ?? "";
            MPSSourceImpl outputSource;
            // Sessions whose source has no MPSSourceImpl are left unchanged, and the caller gets
            // false.
            if (!nameMpsSourceImplLookup.TryGetValue(name, out outputSource))
            {
                return false;
            }

            // Each step wraps the previous launch. The MPS launch is innermost, then AAP, CPP,
            // connection routing and BCP, with the ICA file override outermost.
            MPSLaunch launch = new MPSLaunchImpl(outputSource, session);
            launch = new AAPLaunch(launch);
            launch = new CPPLaunch(launch, wiConfig.ClientProxyPolicy, this.GlobalConfiguration);
            // Connection Routing must be a layer before AAP tranformations occur.
            var ignoreProvider = new DummyProvider();
            var cclProvider = new ConnectionRoutingLaunchProvider(ignoreProvider, this.GlobalConfiguration, wiConfig.DMZRoutingPolicy);
            launch = cclProvider.GetWrappedLaunch(launch);
            launch = new BCPLaunch(launch);

            var overrideIcaFileTransformer = new OverrideIcaFileTransformer(ignoreProvider);
            launch = overrideIcaFileTransformer.GetWrappedLaunch(launch, session);

            ((Resource)session).SetLaunch(launch);

            return true;
        }

        public RadeService CreateRadeService()
        { 
            // Each call builds a new service with a new request validator over the shared
            // environment, global config and farm configs.
            var rade = new RadeServiceImpl(env, globalConfig, farmConfigs, WingRadeRequestValidatorFactory.CreateValidator());
            return rade;
        }

        /// <summary>
        /// Helper to find the appropriate farm(s) for a user based on their claims.  If the user satisfies 
        /// a mapping then the returned farm set will contain the correct equivalent farms for the user.
        /// </summary>
        private FarmSetsContext FindContextForUser(List<string> userSids, Context wingContext, bool isLaunchRequest, bool pnaRequest = false)
        {            
            // The customization service may be null or disabled. Every customization step below
            // checks isCustomizationsAvailable first.
            var customizationService = CustomizationsManager.GetCurrent();
            // Without advanced configuration, farm sets start as null. Unless customization
            // supplies sets, this leads to the default context.
            var orderedFarmSets = isAdvancedFarmConfiguration ? GetEquivalentFarmSetsForUser(userSids) : null;
            var isCustomizationsAvailable = customizationService != null && customizationService.Enabled;            
            if (isCustomizationsAvailable)
            {
                // Customization is initialized with the user's farm sets before any zone mapping
                // is applied.
                customizationService.InitializeForRequest(wingContext, orderedFarmSets, isLaunchRequest);
                var gateway = wingContext.GetGateway();
                if (gateway != null)
                {
                    CustomizationsManager.SetCurrentGateway(gateway);
                }
            }

            // Zone mapping applies only to launch requests that already have mapped farm sets. The
            // mapped result is also written into the customization context data when input
            // customization is on.
            if (isLaunchRequest && orderedFarmSets != null)
            {
                var zoneMapper = zoneMapperFactory.GetMapper();

                orderedFarmSets = zoneMapper.ApplyZoneMappingToFarmSets(orderedFarmSets);

                if (isCustomizationsAvailable && customizationService.InputCustomizationEnabled)
                {
                    UpdateCustomizationContextData(orderedFarmSets);
                }
            }

            if (pnaRequest)
            {
                // The access-condition check runs only for PNA requests and only when a factory is
                // registered with the service locator.
                var accessConditionProviderFactory = ServiceLocation.GetInstanceOrDefault<IAccessConditionsProviderFactory>();
                if (accessConditionProviderFactory != null)
                {
                    Tracer.WriteVerbose("Verifying Pna Http header based access conditions.");
                    var accessConditionParser = accessConditionProviderFactory.Create();
                    accessConditionParser.ProcessAccessConditions(wingContext);
                }
            }
            if (isCustomizationsAvailable && customizationService.InputCustomizationEnabled)
            {
                // Input customization can replace the farm sets entirely, even when no mappings
                // exist. A null result keeps the current sets.
                var customizedEfs = customizationService.CustomizeInputParameters(wingContext);
                if (customizedEfs != null)
                {
                    orderedFarmSets = customizedEfs;
                }
            }

            // The default is copied because Create may overwrite the returned context's Engine,
            // which would otherwise change the shared default for later requests.
            if (orderedFarmSets == null)
            {
                // When there are no mappings defined or there are no mappings for this user, then we use the merged list of mappings for Everyone.  
                // If no Everyone mappings were defined, then we send them through no farm config.
                return defaultContext.Copy();
            }
            // A new context, with fresh aggregator and transformer chains, is built for every
            // request that has farm sets. An empty list, which arises when no mapping applies to
            // the user, keeps only required sources.
            var result = BuildContext(orderedFarmSets);
            return result;
        }

        private static void UpdateCustomizationContextData(IEnumerable<EquivalentFarmSet> orderedFarmSets)
        {
            // Replaces the current customization context's farm-sets data. The existing Farms are
            // kept, and the equivalent sets are swapped for contract copies of the zone-mapped
            // ones.
            var context = CustomizationContextDataExtensions.GetCurrentContext();
            context.FarmSetsContext = new Obrotro.DeliveryServices.ResourcesCommon.Customization.Contract.FarmSetsContext
            {
                Farms = context.FarmSetsContext.Farms,
                EquivalentFarmSets = orderedFarmSets.Select(efs => efs.ConvertToContract()).ToList(),
            };
        }

        private List<EquivalentFarmSet> GetEquivalentFarmSetsForUser(List<String> userSids)
        {
            // Mappings are tested in configuration order, and their farm sets are concatenated.
            // Everyone mappings always apply. For example, an everyone mapping with set E listed
            // before a matching group mapping with G1 and G2 yields E, G1, G2.
            var farmMappings = userSiteMappings.Where(map => map.Applies(userSids)).SelectMany(itm => itm.EquivalentFarmSets);
            return farmMappings.ToList();
        }

        private static WIConfiguration BuildConfiguration(Dictionary<string, string> settings)
        {
            // Need to preserve backwards compatibility by forcing all configuration data to uppercase keys.
            Dictionary<string, string> configuration = settings.ToDictionary(kv => kv.Key.ToUpperInvariant(), kv => kv.Value.Trim());

            var wiConfig = ConfigurationParser.buildWIConfiguration(configuration);

            // Add configuration not directly supported by wing's configuration dictionary parsing       
            var requestFullIconData = GetFullIconDataValue(settings, "requestFullIconData", FullIconDataType.FULL_ONLY);
            wiConfig.GlobalConfig.RequestFullIconDataByPreference = requestFullIconData;
            wiConfig.GlobalConfig.AsyncEnumerationSupport = GetBoolDataValue(settings, "enhancedEnumeration", false);
            wiConfig.GlobalConfig.AsyncEnumerationAuthenticator = GetStringDataValue(settings, "enhancedEnumerationAuthenticator");
            // A missing or empty value gives 0. A non-numeric value makes int.Parse throw
            // FormatException, which fails construction.
            wiConfig.GlobalConfig.AsyncMaximumEnumerations = GetIntDataValue(settings, "maxConcurrentEnumerations");
            wiConfig.GlobalConfig.AsyncMinimumFarmCount = GetIntDataValue(settings, "minFarmsForConcurrentEnumeration");
            wiConfig.GlobalConfig.TreatDesktopsAsApps = GetBoolDataValue(settings, "treatDesktopsAsApps", false);
            wiConfig.GlobalConfig.VdaLogonDataProviderName = GetStringDataValue(settings, "vdaLogonDataProvider");
            return wiConfig;
        }

        private static WingAuthenticationConfiguration BuildWingAuthConfiguration(WIConfiguration wiConfig, IDictionary<string, string> settings)
        {
            // Kerberos delegation is always copied. The other fields are set only when the auth
            // point has an explicit auth method.
            var wingAuthConfig = new WingAuthenticationConfiguration
            {
                KerberosDelegation = wiConfig.AuthenticationConfiguration.KerberosDelegation
            };

            var wiAuthPoint = wiConfig.AuthenticationConfiguration.getAuthPoint() as WIAuthPoint;

            if (wiAuthPoint != null)
            {
                var explicitAuth = wiAuthPoint.getAuthMethod(WIAuthType.EXPLICIT) as ExplicitAuth;

                if(explicitAuth != null)
                {
                    wingAuthConfig.RestrictDomains = explicitAuth.getDomainsRestricted();

                    // A credential format matching none of the three cases leaves CredentialFormat
                    // at its default.
                    if (CredentialFormat.ALL.Equals(explicitAuth.getCredentialFormat()))
                        wingAuthConfig.CredentialFormat = WingCredentialFormat.All;
                    else if (CredentialFormat.UPN.Equals(explicitAuth.getCredentialFormat()))
                        wingAuthConfig.CredentialFormat = WingCredentialFormat.UPN;
                    else if (CredentialFormat.DOMAIN_USERNAME.Equals(explicitAuth.getCredentialFormat()))
                        wingAuthConfig.CredentialFormat = WingCredentialFormat.DomainUsername;

                    // Missing keys give empty lists rather than null, so readers of these
                    // properties need no null check.
                    wingAuthConfig.LoginDomains = SafeParseStringList("loginDomains", settings) ?? new List<string>();
                    wingAuthConfig.UPNSuffixes = SafeParseStringList("upnSuffixes", settings) ?? new List<string>();
                }
            }

            return wingAuthConfig;
        }

        private static List<string> GetClaimSids(IClaimsPrincipal claimsPrincipal)
        {
            // Gathers the user SID and group SIDs from every SID claim. Duplicates are kept, and
            // the order follows the claims.
            var claimedSids = new List<string>();
            foreach (var claim in claimsPrincipal.Claims)
            {
                if (SecurityIdentifierClaim.IsSecurityIdentifierClaim(claim))
                {
                    var userSid = SecurityIdentifierClaim.User(claim);
                    if (!string.IsNullOrEmpty(userSid))
                    {
                        claimedSids.Add(userSid);
                    }
                    var groupSids = SecurityIdentifierClaim.Groups(claim);
                    if (groupSids != null)
                    {
                        claimedSids.AddRange(groupSids);
                    }
                }
            }

            // An empty result is logged but still returned. Only everyone mappings, or mappings
            // that list no SIDs, can then apply to the user.
            if (claimedSids.Count == 0)
            {
                Tracer.WriteError("Farm-filtering enabled, but no sid claims found in request");
                ResourcesLogger.LogMissingSidsClaimInTokenError();
            }

            return claimedSids;
        }

        private static List<string> GetTokenSids(WingAccessToken token)
        {
            var claimedSids = new List<string>();
            // A token that is not SID-based gives an empty list, which is logged below.
            var token2 = token as WingSIDBasedAccessToken;
            if (token2 == null)
                return claimedSids;

            // Group SIDs are added only when a user SID is present.
            if (!string.IsNullOrEmpty(token2.UserSID))
            {
                claimedSids.Add(token2.UserSID);
                var groupSids = token2.GroupSIDs;
                if (groupSids != null && groupSids.Length > 0)
                {
                    claimedSids.AddRange(groupSids);
                }
            }

            if (claimedSids.Count == 0)
            {
                Tracer.WriteError("[PnaWebRequestWrapperFactory] Farm-filtering enabled, but no sids found in request");
                ResourcesLogger.LogMissingSidsClaimInTokenError();
            }

            return claimedSids;
        }

        private static List<string> SafeParseStringList(string key, IDictionary<string, string> settings)
        {
            // Returns null for a missing key or a null value, and callers supply their own
            // default.
            if(settings.TryGetValue(key, out var value) && value != null)
            {
                return ConfigurationParser.parseStringList(value);
            }
            return null;
        }

        private static FullIconDataType GetFullIconDataValue(IDictionary<string, string> settings, string key, FullIconDataType defaultValue)
        {
            string value;
            if(!settings.TryGetValue(key, out value) || string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }

            // if the user provides an invalid value, then we respond by using the default value
            return Enum.TryParse(value, true, out FullIconDataType iconData) ? iconData : defaultValue;
        }

        /// <summary>
        /// Unlike the other getters, an empty string is returned as is instead of falling back to
        /// the default.
        /// </summary>
        private static string GetStringDataValue(IDictionary<string, string> settings, string key, string defaultValue = null)
        {
            string value;
            if (settings.TryGetValue(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        private static bool GetBoolDataValue(IDictionary<string, string> settings, string key, bool defaultValue = false)
        {
            string value;
            // Missing or empty values give the default. Anything else is interpreted by
            // parseOnOff.
            if (!settings.TryGetValue(key, out value) || string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return ConfigurationParser.parseOnOff(value);
        }

        private static int GetIntDataValue(IDictionary<string, string> settings, string key, int defaultValue = 0)
        {
            string value;
            if (!settings.TryGetValue(key, out value) || string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            return int.Parse(value);
        }

        /// <summary>
        /// Placeholder IProvider.
        /// </summary>
        private class DummyProvider : IProvider
        {
            public void Dispose()
            {
                throw new NotSupportedException();
            }

            public Task<QueryResult> findResourcesAsync(Query query, Context env)
            {
                throw new NotSupportedException();
            }

            public QueryResult findResources(Query query, Context env)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Holds one parsed user-site mapping: whether it targets everyone, the SIDs it requires,
        /// and its farm sets in configuration order.
        /// </summary>
        private class ProcessedUserSiteMapping
        {
            private readonly bool isForEveryone;
            private readonly List<string> sids;
            private readonly List<EquivalentFarmSet> equivalentFarmSets;
            public ProcessedUserSiteMapping(UserSiteMappingElement configurationElement)
            {
                // Everyone mappings store null SIDs. Applies short-circuits on isForEveryone, so
                // the list is never read for them.
                if (configurationElement.IsForEveryone())
                {
                    isForEveryone = true;
                    sids = null;
                }
                else
                {
                    isForEveryone = false;
                    sids = configurationElement.Groups.GetSids().ToList();
                }

                equivalentFarmSets = configurationElement.EquivalentFarmSetsElement.Entries().Select(ToEquivalentFarmSet).ToList();
            }

            /// <summary>
            /// Copies one configured farm set, turning its primary and backup farm references into
            /// plain name lists.
            /// </summary>
            private static EquivalentFarmSet ToEquivalentFarmSet(EquivalentFarmSetElement efs)
            {
                return new EquivalentFarmSet
                {
                    Name = efs.Name,
                    AggregationGroup = efs.AggregationGroup,
                    PrimaryFarms = ToFarmNameList(efs.PrimaryFarmRefsElement),
                    BackupFarms = ToFarmNameList(efs.BackupFarmRefsElement),
                    LoadBalanceMode = efs.LoadBalanceMode,
                    FarmsAreIdentical = efs.Identical
                };
            }

            public List<EquivalentFarmSet> EquivalentFarmSets { get { return this.equivalentFarmSets; } }

            public bool IsForEveryone { get { return this.isForEveryone; } }

            public bool Applies(List<String> userSids)
            {
                // A mapping applies only when the user holds every SID it lists, not just one of
                // them. For example, a mapping listing S1 and S2 matches a user with S1, S2 and
                // S3, but not a user with only S1 and S3. An empty SID list matches every user.
                return isForEveryone ? true : !sids.Except(userSids).Any();
            }
        }
    }
}
