/*
 * Turns one configured farm into a resource source for the delivery services: it answers resource
 * queries, token checks, password changes, subscription-state and health requests by forwarding to
 * an MPSFarmFacade that it builds and owns. A resource query is first inspected for the resource
 * types it asks of this farm. It then gathers displayable app, desktop and document resources, an
 * optional session-control resource and reconnectable session resources, and finally filters the
 * combined list with the query itself. App lists are cached per access token in a cache held by
 * the Context, and each list is enriched with details from detailsCache and icons from iconsCache
 * before use. Reconnectable sessions are looked up in a 60-second per-token cache, then in a
 * per-screen cache, and only then asked of the farm. Dispose nulls the facade, after which members
 * that call Alive throw InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Web;
using System.Threading.Tasks;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using com.obrotro.wing.core.HealthStatus;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.util;
using PublicAPI.Utilities;

using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using Private.Logging;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Most interface members follow one shape: call Alive to reject use after disposal, then
    /// forward to farmFacade. The query members add caching and resource building on top. Many
    /// query paths exist as a synchronous method and an async twin that follow the same steps, so a
    /// change to one usually needs the same change in the other.
    /// </summary>
    public class MPSSourceImpl : IMpsSource, ISource, IProvider, IDisposable, PasswordChanger, AccessTokenValidator, AccountFormatConverter, IdentityInfoRequester, IMPSWorkflow, IFarmHealthMonitor
    {
        // ReSharper disable InconsistentNaming
        private static readonly Tracer Tracer = WingTraceHelper.Tracer;
        /// <summary>
        /// Lifetime of each per-token entry in timedAppSessionCache. The constructor passes it to
        /// TimedAppSessionCache and writes it to the launch trace once.
        /// </summary>
        private static readonly TimeSpan AppSessionCacheValidityPeriod = TimeSpan.FromSeconds(60);
        // ReSharper restore InconsistentNaming

        private readonly MPSFarmConfig farmConfig;
        private readonly GlobalConfiguration globalConfig;
        /// <summary>
        /// Not readonly because Dispose sets it to null. IsAlive treats null as disposed, so this
        /// field doubles as the disposal flag.
        /// </summary>
        private MPSFarmFacade farmFacade;
        
        /// <summary>
        /// Holds app details by app name, with a sequence number as the second key part. Reads pass
        /// the app's SequenceNum and writes store under the SequenceNum of the returned details,
        /// while GetAppZonesFromCache reads by name alone through TryGetWithoutTag.
        /// </summary>
        private readonly IValidityCache<string, int, App> detailsCache;
        /// <summary>
        /// Icon data keyed by full icon hash rather than app name, so apps that share an image
        /// share one entry. It is filled by ProcessImages and read by GetAppsRequiringImages, and
        /// it is shared by every user of this source.
        /// </summary>
        private readonly ConcurrentDictionary<string, ImageData> iconsCache;
        /// <summary>
        /// Reconnectable-session results keyed by access token. It outlives a single screen, unlike
        /// the SessionCache held in Context.ScreenCache, and it is emptied for a token whenever a
        /// generic session query arrives.
        /// </summary>
        private readonly TimedAppSessionCache timedAppSessionCache;
        /// <summary>
        /// Chooses which of the Context's caches GetAppsCache uses to hold the per-user app lists.
        /// </summary>
        private readonly CacheType appCacheType;

        /// <summary>
        /// Optional host filter, called with the farm name and a server host name. When it is null,
        /// every server is allowed.
        /// </summary>
        public Filter FilterFunc { get; set; }

        // should only be called when farmFacade is initialised
        private bool IsAllowed(MPSService mpsService)
        {
            if (FilterFunc == null) return true;
            var result = FilterFunc(farmConfig.Name, mpsService.ConnectionConfig.GetHostName());
            return result;
        }

        // ReSharper disable InconsistentNaming
        public MPSSourceImpl(MPSFarmConfig farmConfig, GlobalConfiguration globalConfig, StaticEnvironmentAdaptor env, CacheType appCacheType)
        // ReSharper restore InconsistentNaming
        {
            // All four arguments are checked before any field is set or the facade is created, so
            // a null argument throws before anything that would need disposing exists.
            if (farmConfig == null) throw new ArgumentNullException("farmConfig");
            if (globalConfig == null) throw new ArgumentNullException("globalConfig");
            if (appCacheType == null) throw new ArgumentNullException("appCacheType");
            if (env == null) throw new ArgumentNullException("env");

            this.farmConfig = farmConfig;
            this.globalConfig = globalConfig;
            this.appCacheType = appCacheType;
            // A copy of the configured client types. GetCacheValidityKey checks it for RADE, which
            // makes that part of the key fixed for the life of this instance.
            ClientTypeList = new List<ClientType>(globalConfig.ClientTypes);

            // The facade receives the same configuration and environment, plus IsAllowed, so it
            // can filter servers through FilterFunc.
            farmFacade = new MPSFarmFacade(farmConfig, globalConfig, env, IsAllowed);
            detailsCache = new SynchronizedValidityCache<string, int, App>();
            iconsCache = new ConcurrentDictionary<string, ImageData>();
            timedAppSessionCache = new TimedAppSessionCache(AppSessionCacheValidityPeriod);
            WingTraceHelper.LaunchTracer.WriteInformation("TimedAppSessionCache has a validity period of {0}", AppSessionCacheValidityPeriod);
        }

        /// <summary>
        /// These internal accessors run Alive first, so callers outside the class get
        /// InvalidOperationException after Dispose. The class's own methods mostly read the fields
        /// directly.
        /// </summary>
        internal GlobalConfiguration GlobalConfig
        {
            get
            {
                Alive();
                return globalConfig;
            }
        }

        /// <summary>
        /// Goes through the FarmFacade property, so reading it after Dispose throws
        /// InvalidOperationException rather than hitting a null facade.
        /// </summary>
        public com.obrotro.wing.util.leasing.LeasingStatusTracker<MPSService> LeasingStatusTracker => FarmFacade.LeasingStatusTracker;

        public com.obrotro.wi.types.LeasingStatus LeasingStatus => FarmFacade.LeasingStatus;

        internal MPSFarmConfig FarmConfig
        {
            get
            {
                Alive();
                return farmConfig;
            }
        }

        internal MPSFarmFacade FarmFacade
        {
            get
            {
                Alive();
                return farmFacade;
            }
        }

        /// <summary>
        /// Not guarded by Alive. It reads only configuration and is used for exception sources,
        /// cache namespaces and trace text.
        /// </summary>
        public string Name => farmConfig.Name;

        public bool RequiresAuthentication => true;

        public bool IsRequired => false;

        /// <summary>
        /// Returns host names from the configured connections in configuration order. FilterFunc is
        /// not applied here, so filtered-out servers are still listed.
        /// </summary>
        public List<string> GetServers()
        {
            Alive();

            return farmConfig.Connections.Select(delegate(MPSConnectionConfig c)
            {
                return c.GetHostName();
            }).ToList();
        }

        /// <summary>
        /// Safe to call repeatedly: after the first call farmFacade is null and later calls do
        /// nothing. Every Alive-guarded member throws from then on.
        /// </summary>
        public void Dispose()
        {
            if (farmFacade != null)
            {
                farmFacade.Dispose();
                farmFacade = null;
            }
        }

        internal List<ClientType> ClientTypeList { get; private set; }

        /// <summary>
        /// The token-check and account members below all share one pattern: an Alive guard, then a
        /// direct call to the facade whose result or exception is passed through unchanged.
        /// </summary>
        public AccessTokenValidity checkAccessTokenWithExpiry(AccessToken accessToken)
        {
            Alive();

            return farmFacade.CheckAccessTokenWithExpiry(accessToken);
        }

        public async Task<AccessTokenValidity> checkAccessTokenWithExpiryAsync(AccessToken accessToken)
        {
            Alive();

            return await farmFacade.CheckAccessTokenWithExpiryAsync(accessToken);
        }

        public Dictionary<AccountInformation, FullAccountInfo> getFullAccountInfo(IEnumerable<AccountInformation> accountInfos)
        {
            Alive();
            return farmFacade.GetFullAccountInfo(accountInfos);
        }

        public AccessTokenValidity checkAccessTokenWithAccountInfo(SIDBasedToken accessToken)
        {
            Alive();

            return farmFacade.CheckAccessTokenWithAccountInfo(accessToken);
        }

        public async Task<AccessTokenValidity> checkAccessTokenWithAccountInfoAsync(SIDBasedToken accessToken)
        {
            Alive();

            return await farmFacade.CheckAccessTokenWithAccountInfoAsync(accessToken);
        }

        /// <summary>
        /// Asks the facade to fill identity details into the token. The result value is only
        /// inspected for success; an unsuccessful validation becomes
        /// SourceIOException("UserNotFound"), and success returns nothing.
        /// </summary>
        public async Task fillInUserIdentityInfo(SIDBasedToken token)
        {
            Alive();

            var accessTokenValidity = await farmFacade.GetFillInUserIdentityInfo(token);
            if (!accessTokenValidity.ValidationResult.IsSuccess)
            {
                throw new SourceIOException("UserNotFound");
            }
        }

        public ChangePasswordResult changePassword(AccessToken token, string oldPassword, string newPassword)
        {
            Alive();

            return farmFacade.ChangePassword(token, oldPassword, newPassword);
        }

        /// <summary>
        /// Uses the FarmFacade property instead of the field, so the disposal check still happens
        /// even without an explicit Alive call.
        /// </summary>
        public bool GetWorkflowSupported()
        {
            return FarmFacade.IsWorkflowSupported();
        }

        /// <summary>
        /// The null-token check comes before any farm access, so a missing token gives
        /// AccessTokenRequiredException even on a disposed instance. The facade is always called
        /// with null as its second argument.
        /// </summary>
        public List<SubscriptionState> GetSubscriptionStates(AccessToken accessToken)
        {
            if (accessToken == null) throw new AccessTokenRequiredException("Access token required for subscription event transaction", Name, this);
            
            try
            {
                return FarmFacade.GetSubscriptionStates(accessToken, null);
            }
            catch (TransactionStatusException ex)
            {
                // The error id "OperationNotPermitted" is the one case turned into a plain
                // SourceIOException that keeps the original as its inner exception.
                if (ex.ErrorId == "OperationNotPermitted")
                {
                    throw new SourceIOException("Source does not permit this operation", ex);
                }
                else
                {
                    AccessTokenException atEx = AccessStatusConverter.convertToException(ex, "Access token exception in subscription status", accessToken, Name, this, this);
                    // convertToException returns null for statuses it does not treat as token
                    // problems. The ?? then wraps the original TransactionStatusException in
                    // SourceIOException, so a TransactionStatusException never leaves this method
                    // as is.
                    throw atEx ?? (Exception)new SourceIOException(ex);
                }
            }
        }

        /// <summary>
        /// Synchronous query entry point. It checks the token, inspects the query, collects
        /// unfiltered resources into allResources through the private overload, then applies
        /// query.filter. The returned status comes only from the session lookup.
        /// </summary>
        public QueryResult findResources(Query query, Context env)
        {
            Alive();

            // Special case: We don't know about this user.
            if (env.getAccessToken(farmConfig.Name) == null)
            {
                // Returned before QueryInspectionInfo runs, so a user without a token for this
                // farm costs no farm call and no cache access.
                return QueryResult.notApplicable();
            }

            var allResources = new List<Resource>();

            var queryStatus = QueryStatus.NOT_APPLICABLE;

            //
            // various types of query, be it enumerate or find one resource or a limited number of resources
            // performance for each according to different client in this scenario
            //  2: FindResource(@resourceId=Obrotro.MPS.Document/${appname})
            //  3: Find Resource(@resourceId=Obrotro.MPS.Desktop/${appname})
            //  4: Find Resource(@resourceId=Obrotro.MPS.Application/${appname}@resourceId=Obrotro.MPS.Session/*)
            // 54: Find Resource(@resourceId=Obrotro.MPS.Application)
            //100: Find Resource(@resourceId=Obrotro.MPS.Document)
            //202: Find Resource(@resourceId=Obrotro.MPS.Desktop)
            //  5: Enum Resource(@type=[Obrotro.Folder, Obrotro.MPS.Application, Obrotro.MPS.CurrentSessions, Obrotro.MPS.Desktop, Obrotro.MPS.Document, Obrotro.MPS.Session])
            //412: Enum Resource(application)
            //346: Enum Resource(content)
            //
            var queryInfo = QueryInspectionInfo.inspectQuery(query, farmConfig.Name);
            // When the inspection yields no resource types for this farm, nothing is fetched, the
            // status stays NOT_APPLICABLE, and the filter below runs over an empty list.
            if (queryInfo.getResourceTypesToRequest().Count > 0)
            {
                // The overload appends to allResources in place and returns only the session
                // status. Displayable and session-control lookups add resources but never change
                // the status.
                queryStatus = findResources(allResources, env, queryInfo);
            }

            //
            // unfortunately delivery services will not detect filter is applied in MPSSource and setFiltered
            // so MPS does the filter for delivery service though it might cause performance issue
            // the good practise is set queryStatus to queryStatus.filter = true
            // see xenapplib/src/main/java/com/obrotro/wing2/resource/Query.java#filter for details
            //
            var resources = query.filter(allResources);

            // Records a timing mark tagged with the farm name after filtering, for both the sync
            // and async paths.
            PerfTimer.record("MPSSource.findResources(Done - " + farmConfig.Name + ")");

            // Logs the filtered count against the unfiltered count. For example, "Found 3 (out of
            // 40)" means query.filter dropped 37 resources built from the farm.
            WingTraceHelper.LaunchTracer.WriteInformation("Found {0} (out of {1}) resources for {2}", resources.Count, allResources.Count, query);

            return new QueryResult(resources, queryStatus);
        }

        /// <summary>
        /// Async twin of findResources with the same token check, inspection, filtering and status
        /// rules. Only the farm lookups are awaited.
        /// </summary>
        public async Task<QueryResult> findResourcesAsync(Query query, Context env)
        {
            Alive();

            // Special case: We don't know about this user.
            if (env.getAccessToken(farmConfig.Name) == null)
            {
                return QueryResult.notApplicable();
            }

            var allResources = new List<Resource>();

            var queryStatus = QueryStatus.NOT_APPLICABLE;

            //
            // various types of query, be it enumerate or find one resource or a limited number of resources
            // performance for each according to different client in this scenario
            //  2: FindResource(@resourceId=Obrotro.MPS.Document/${appname})
            //  3: Find Resource(@resourceId=Obrotro.MPS.Desktop/${appname})
            //  4: Find Resource(@resourceId=Obrotro.MPS.Application/${appname}@resourceId=Obrotro.MPS.Session/*)
            // 54: Find Resource(@resourceId=Obrotro.MPS.Application)
            //100: Find Resource(@resourceId=Obrotro.MPS.Document)
            //202: Find Resource(@resourceId=Obrotro.MPS.Desktop)
            //  5: Enum Resource(@type=[Obrotro.Folder, Obrotro.MPS.Application, Obrotro.MPS.CurrentSessions, Obrotro.MPS.Desktop, Obrotro.MPS.Document, Obrotro.MPS.Session])
            //412: Enum Resource(application)
            //346: Enum Resource(content)
            //
            var queryInfo = QueryInspectionInfo.inspectQuery(query, farmConfig.Name);
            if (queryInfo.getResourceTypesToRequest().Count > 0)
            {
                queryStatus = await findResourcesAsync(allResources, env, queryInfo);
            }

            //
            // unfortunately delivery services will not detect filter is applied in MPSSource and setFiltered
            // so MPS does the filter for delivery service though it might cause performance issue
            // the good practise is set queryStatus to queryStatus.filter = true
            // see xenapplib/src/main/java/com/obrotro/wing2/resource/Query.java#filter for details
            //
            var resources = query.filter(allResources);

            PerfTimer.record("MPSSource.findResources(Done - " + farmConfig.Name + ")");

            WingTraceHelper.LaunchTracer.WriteInformation("Found {0} (out of {1}) resources for {2}", resources.Count, allResources.Count, query);

            return new QueryResult(resources, queryStatus);
        }

        /// <summary>
        /// Chooses sub-lookups from the requested type names. For example, a request for
        /// {"Obrotro.MPS.Application", "Obrotro.MPS.Session"} runs the displayable lookup and the
        /// session lookup but adds no session-control resource. Resources land in allResources in
        /// that order: displayable, then session control, then sessions.
        /// </summary>
        private QueryStatus findResources(List<Resource> allResources, Context env, QueryInspectionInfo queryInfo)
        {
            var converter = new ResourceConverter(this, env.GetAggregationGroup(Name));
            var resourceTypesToRequest = queryInfo.getResourceTypesToRequest();

            // Any one of these four types needs the whole published app list, because folders,
            // apps, desktops and documents are all built from it.
            var needDisplayableResources =
                resourceTypesToRequest.Contains("Obrotro.Folder")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Application")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Desktop")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Document");
            if (needDisplayableResources)
            {
                // The full requested type set travels with the app list into
                // BuildAppAndDocResources, together with the farm config and the
                // TreatDesktopsAsApps setting.
                findDisplayableResources(allResources, env, converter, queryInfo.getResourceTypesToRequest());
            }

            if (resourceTypesToRequest.Contains("Obrotro.MPS.CurrentSessions"))
            {
                // Adds exactly one resource built by the converter. No farm call or token check is
                // made for it.
                FindSessionControlResource(allResources, converter);
            }

            // Stays NOT_APPLICABLE unless sessions were requested, because only the session lookup
            // reports a status.
            var queryStatus = QueryStatus.NOT_APPLICABLE;
            if (resourceTypesToRequest.Contains("Obrotro.MPS.Session"))
            {
                queryStatus = findSessionResources(allResources, env, converter, queryInfo);
            }

            return queryStatus;
        }

        /// <summary>
        /// Async twin of the private findResources. The session-control resource is still built
        /// synchronously because it needs no farm call.
        /// </summary>
        private async Task<QueryStatus> findResourcesAsync(List<Resource> allResources, Context env, QueryInspectionInfo queryInfo)
        {
            var converter = new ResourceConverter(this, env.GetAggregationGroup(Name));
            var resourceTypesToRequest = queryInfo.getResourceTypesToRequest();

            var needDisplayableResources =
                resourceTypesToRequest.Contains("Obrotro.Folder")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Application")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Desktop")
                || resourceTypesToRequest.Contains("Obrotro.MPS.Document");
            if (needDisplayableResources)
            {
                await findDisplayableResourcesAsync(allResources, env, converter, queryInfo.getResourceTypesToRequest());
            }

            if (resourceTypesToRequest.Contains("Obrotro.MPS.CurrentSessions"))
            {
                FindSessionControlResource(allResources, converter);
            }

            var queryStatus = QueryStatus.NOT_APPLICABLE;
            if (resourceTypesToRequest.Contains("Obrotro.MPS.Session"))
            {
                queryStatus = await findSessionResourcesAsync(allResources, env, converter, queryInfo);
            }

            return queryStatus;
        }

        /// <summary>
        /// Gets the user's app list, which may come from the per-user cache or from the farm, and
        /// appends the resources the converter builds from it.
        /// </summary>
        private void findDisplayableResources(List<Resource> allResources, Context env, ResourceConverter converter, HashSet<string> desiredResourceTypes)
        {
            var appItems = findPublishedItems(env);

            var resources = converter.BuildAppAndDocResources(farmConfig, appItems, env, desiredResourceTypes, globalConfig.TreatDesktopsAsApps);
            allResources.AddRange(resources);
        }

        private async Task findDisplayableResourcesAsync(List<Resource> allResources, Context env, ResourceConverter converter, HashSet<string> desiredResourceTypes)
        {
            var appItems = await findPublishedItemsAsync(env);

            var resources = converter.BuildAppAndDocResources(farmConfig, appItems, env, desiredResourceTypes, globalConfig.TreatDesktopsAsApps);
            allResources.AddRange(resources);
        }

        /// <summary>
        /// Static because it only wraps the converter call. The resulting resource does not depend
        /// on this instance's state.
        /// </summary>
        private static void FindSessionControlResource(List<Resource> allResources, ResourceConverter converter)
        {
            allResources.Add(converter.BuildSessionControlResource());
        }

        /// <summary>
        /// Builds session resources from findReconnectApps. Building them may also fetch the
        /// published app list, since each session is matched to its published app.
        /// </summary>
        private QueryStatus findSessionResources(List<Resource> allResources, Context env, ResourceConverter converter, QueryInspectionInfo queryInfo)
        {
            if (queryInfo.IsGenericSessionQuery)
            {
                // This is a generic request for reconnectable sessions.  This is typically requested at application load time.

                WingTraceHelper.LaunchTracer.WriteInformation("findResources: initial request for reconnectable sessions, clear timed session cache");
                // Evicting the token's timed entry means the next lookup skips the 60-second
                // cache. It then falls through to the per-screen SessionCache and, on a miss
                // there, to the farm.
                timedAppSessionCache.remove(env.getAccessToken(farmConfig.Name));
            }

            // The returned AppSet carries both the session apps and a status. The apps become
            // resources here and the status is compared below.
            AppSet appSet = findReconnectApps(env, queryInfo);
            var sessionResources = BuildSessionResources(env, appSet.Apps, converter, farmConfig);
            allResources.AddRange(sessionResources);

            var queryStatus = QueryStatus.NOT_APPLICABLE;
            // NOT_APPLICABLE is kept unless the AppSet's status outranks it, so a lower-precedence
            // status from the farm is reported as NOT_APPLICABLE.
            if (appSet.Status.isHigherPrecedenceThan(queryStatus))
            {
                queryStatus = appSet.Status;
            }

            return queryStatus;
        }

        /// <summary>
        /// Async twin of findSessionResources with the same eviction on generic queries and the
        /// same status precedence rule.
        /// </summary>
        private async Task<QueryStatus> findSessionResourcesAsync(List<Resource> allResources, Context env, ResourceConverter converter, QueryInspectionInfo queryInfo)
        {
            if (queryInfo.IsGenericSessionQuery)
            {
                // This is a generic request for reconnectable sessions.  This is typically requested at application load time.

                WingTraceHelper.LaunchTracer.WriteInformation("findResources: initial request for reconnectable sessions, clear timed session cache");
                timedAppSessionCache.remove(env.getAccessToken(farmConfig.Name));
            }

            AppSet rawSessions = await findReconnectAppsAsync(env, queryInfo);
            var sessionResources = await BuildSessionResourcesAsync(env, rawSessions.Apps, converter, farmConfig);
            allResources.AddRange(sessionResources);

            var queryStatus = QueryStatus.NOT_APPLICABLE;
            if (rawSessions.Status.isHigherPrecedenceThan(queryStatus))
            {
                queryStatus = rawSessions.Status;
            }

            return queryStatus;
        }

        /// <summary>
        /// Three-level lookup: the timed per-token cache, then the per-screen SessionCache, then
        /// the farm. getSessions takes the ShouldRequestAllSessions flag, and a null return is
        /// treated as a miss, so results for the two flag values are cached separately.
        /// </summary>
        private AppSet findReconnectApps(Context env, QueryInspectionInfo queryInfo)
        {
            AppSet result;

            if (timedAppSessionCache != null)
            {
                // The access token itself is the key, so a different token for the same user
                // misses this cache.
                var timedSession = timedAppSessionCache.get(env.getAccessToken(farmConfig.Name));
                if (timedSession != null)
                {
                    result = timedSession.getSessions(queryInfo.ShouldRequestAllSessions);
                    if (result != null)
                    {
                        WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in TimedSessionCache", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                        return result;
                    }
                }
            }

            // Created on first use inside Context.ScreenCache under this farm's namespace. Its
            // lifetime follows the screen cache, not the 60-second period.
            var sessionCache = GetAppSessionCache(env);
            result = sessionCache.getSessions(queryInfo.ShouldRequestAllSessions);
            if (result != null)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in AppSessionCache", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                return result;
            }

            AccessToken accessToken = env.getAccessToken(farmConfig.Name);
            // The token is required only once both caches have missed, so cached results can be
            // returned before this check is reached.
            if (accessToken is null) throw new AccessTokenRequiredException("Access token required to reconnect applications", farmConfig.Name, this);

            try
            {
                // Transaction failures are translated the same way as in GetSubscriptionStates: a
                // token-related exception when convertToException recognises the status, otherwise
                // SourceIOException.
                result = farmFacade.GetReconnectApps(env, accessToken, queryInfo);
            }
            catch (TransactionStatusException ex)
            {
                Exception convertedException = AccessStatusConverter.convertToException(ex, "Access token exception in reconnect transaction", accessToken, farmConfig.Name, this, this);
                throw convertedException ?? (Exception)new SourceIOException(ex);
            }

            WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} adding to session caches", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
            // Every farm result goes into the per-screen cache under the current flag, even when
            // it contains no sessions.
            sessionCache.setSessions(result, queryInfo.ShouldRequestAllSessions);

            // Only non-empty results go into the timed cache. An empty answer is therefore reused
            // within a screen but not across screens. Each put stores a new SessionCache holding
            // only this flag's result.
            if (timedAppSessionCache != null && result.Apps.Count > 0)
            {
                var timedSession = new SessionCache();
                timedSession.setSessions(result, queryInfo.ShouldRequestAllSessions);
                timedAppSessionCache.put(env.getAccessToken(farmConfig.Name), timedSession);
            }

            return result;
        }

        /// <summary>
        /// Async twin of findReconnectApps with the same cache order, token check, exception
        /// translation and caching rules.
        /// </summary>
        private async Task<AppSet> findReconnectAppsAsync(Context env, QueryInspectionInfo queryInfo)
        {
            AppSet result;

            if (timedAppSessionCache != null)
            {
                var timedSession = timedAppSessionCache.get(env.getAccessToken(farmConfig.Name));
                if (timedSession != null)
                {
                    result = timedSession.getSessions(queryInfo.ShouldRequestAllSessions);
                    if (result != null)
                    {
                        WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in TimedSessionCache", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                        return result;
                    }
                }
            }

            var sessionCache = GetAppSessionCache(env);
            result = sessionCache.getSessions(queryInfo.ShouldRequestAllSessions);
            if (result != null)
            {
                WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} found in AppSessionCache", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
                return result;
            }

            AccessToken accessToken = env.getAccessToken(farmConfig.Name);
            if (accessToken is null) throw new AccessTokenRequiredException("Access token required to reconnect applications", farmConfig.Name, this);

            try
            {
                result = await farmFacade.GetReconnectAppsAsync(env, accessToken, queryInfo);
            }
            catch (TransactionStatusException ex)
            {
                Exception convertedException = AccessStatusConverter.convertToException(ex, "Access token exception in reconnect transaction", accessToken, farmConfig.Name, this, this);
                throw convertedException ?? (Exception)new SourceIOException(ex);
            }

            WingTraceHelper.LaunchTracer.WriteInformation("findReconnectApps for user {0} at {1} wantActive={2} adding to session caches", GetDebugUserkey(env), GetDebugTime(), queryInfo.ShouldRequestAllSessions);
            sessionCache.setSessions(result, queryInfo.ShouldRequestAllSessions);

            if (timedAppSessionCache != null && result.Apps.Count > 0)
            {
                var timedSession = new SessionCache();
                timedSession.setSessions(result, queryInfo.ShouldRequestAllSessions);
                timedAppSessionCache.put(env.getAccessToken(farmConfig.Name), timedSession);
            }

            return result;
        }

        /// <summary>
        /// Builds the validity tag for the cached app list from the client address (honouring
        /// TrustClientSuppliedAddresses), the client name, and whether RADE is among the client
        /// types. For example, address A with client name N and no RADE gives "A,N,not-rade". A
        /// change in any part makes GetOrAdd see a different tag for the same token.
        /// </summary>
        private string GetCacheValidityKey(Context env)
        {
            var clientDeviceInfo = env.ClientDeviceInfo;

            //Key has officially ip address, client name and platform(rade/pna)
            string key = string.Format("{0},{1},{2}", clientDeviceInfo.getAddress(globalConfig.TrustClientSuppliedAddresses),
                    clientDeviceInfo.ClientName, ClientTypeList.Contains(ClientType.RADE) ? "rade" : "not-rade");
            return key;
        }

        /// <summary>
        /// Mutates and returns the same list. Apps with no icon first try iconsCache by their full
        /// icon hash; the remaining misses are fetched in one farm call, deduplicated by hash;
        /// finally any app still lacking enough image data gets placeholder images.
        /// </summary>
        private List<App> fillInAppIcons(List<App> apps)
        {
            var appsWhichNeedImages = GetAppsRequiringImages(apps);
            if (appsWhichNeedImages.Any())
            {
                Dictionary<string, string> appNameToImageHashLookup;
                var requestAppNames = FindAppsNeedingImages(appsWhichNeedImages, out appNameToImageHashLookup);
                try
                {
                    // One transaction covers all distinct hashes. On failure the error is traced
                    // and rethrown as SourceIOException, so neither ProcessImages nor
                    // FillInMissingImages runs, but apps already filled from iconsCache keep their
                    // updates.
                    var appNameToImageLookup = farmFacade.FindPublishedItemIcons(requestAppNames);
                    ProcessImages(appsWhichNeedImages, requestAppNames, appNameToImageLookup, appNameToImageHashLookup);
                }
                catch (TransactionStatusException ex)
                {
                    const string message = "failure requesting icons for applications";
                    Tracer.WriteError("MPSSource: {0}", message);
                    throw new SourceIOException(message, ex);
                }
            }

            // Runs even when nothing was fetched, because apps filled from the cache or left with
            // no data may still fail AppHasSufficientImageData.
            FillInMissingImages(apps);

            return apps;
        }

        /// <summary>
        /// Async twin of fillInAppIcons. Only the farm icon request is awaited; the cache lookups
        /// and image processing stay synchronous.
        /// </summary>
        private async Task<List<App>> fillInAppIconsAsync(List<App> apps)
        {
            var appsWhichNeedImages = GetAppsRequiringImages(apps);
            if (appsWhichNeedImages.Any())
            {
                Dictionary<string, string> appNameToImageHashLookup;
                var requestAppNames = FindAppsNeedingImages(appsWhichNeedImages, out appNameToImageHashLookup);
                try
                {
                    var appNameToImageLookup = await farmFacade.FindPublishedItemIconsAsync(requestAppNames);
                    ProcessImages(appsWhichNeedImages, requestAppNames, appNameToImageLookup, appNameToImageHashLookup);
                }
                catch (TransactionStatusException ex)
                {
                    const string message = "failure requesting icons for applications";
                    Tracer.WriteError("MPSSource: {0}", message);
                    throw new SourceIOException(message, ex);
                }
            }

            FillInMissingImages(apps);

            return apps;
        }

        /// <summary>
        /// Gives every app that fails AppHasSufficientImageData the MissingImage placeholder.
        /// Existing IconData is kept, and the full icon data and its hash are replaced only when
        /// FullIconData is null. The two trace lines split these apps by whether full icon data was
        /// already present.
        /// </summary>
        private void FillInMissingImages(IEnumerable<App> apps)
        {
            var appsWithMissingImageData = apps.Where(app => !AppHasSufficientImageData(app)).ToList();
            if (appsWithMissingImageData.Any() && Tracer.TraceInfo)
            {
                Tracer.WriteInformation("MPSSource: The following apps had did not have sufficient image data so have a placeholder image substituted: {0}", appsWithMissingImageData.Where(app => app.FullIconData == null).ToArrayString(","));
                Tracer.WriteInformation("MPSSource: The following apps had did not suitable PNA image data so have a placeholder image substituted for PNA access only: {0}", appsWithMissingImageData.Where(app => app.FullIconData != null).ToArrayString(","));
            }

            foreach (var app in appsWithMissingImageData)
            {
                // If not RADE and not full icon data then we can only fill in the IconData.
                // This should be okay since MPSOutProc clients won't try to ask for the full
                // icon data with a hash that doesn't exist.
                // If this full-icon-data is requested later on for that hash it'll return
                // MissingImage.FullIconData.
                app.IconData = app.IconData ?? ImageData.MissingImage.IconData;
                if (app.FullIconData == null)
                {
                    app.FullIconData = ImageData.MissingImage.FullIconData;
                    app.FullIconHash = ImageData.MissingImage.FullIconHash;
                }
            }
        }

        /// <summary>
        /// Any Icon or non-empty IconData is enough on its own. Full icon data alone counts only
        /// when the preference is not FULL_AND_MULTI_IMAGE. For example, an app with only
        /// FullIconData passes under any other preference but fails under FULL_AND_MULTI_IMAGE.
        /// </summary>
        public bool AppHasSufficientImageData(App app)
        {
            var requestFullIconDataByPreference = globalConfig.RequestFullIconDataByPreference == FullIconDataType.FULL_AND_MULTI_IMAGE;

            var hasIconData = app.Icon != null || !CollectionUtils.IsNullOrEmpty(app.IconData);
            var hasFullIconData = app.FullIconData != null;

            var everythingOkay = hasIconData || (!requestFullIconDataByPreference && hasFullIconData);

            return everythingOkay;
        }

        /// <summary>
        /// Selects apps without Icon or IconData. A cache hit updates the app in place and leaves
        /// it out of the result; a miss is returned for fetching. An app without a FullIconHash
        /// aborts the whole call with SourceIOException, because the hash is the cache key.
        /// </summary>
        private List<App> GetAppsRequiringImages(IEnumerable<App> apps)
        {
            var result = new List<App>();
            var appsRequiringImages = apps.Where(app => !HasIconData(app)).ToList();
            foreach (var app in appsRequiringImages)
            {
                var key = app.FullIconHash;
                if (key == null)
                {
                    var message = "The icons for app " + app.AppName + " are missing and no icon hash is available";
                    Tracer.WriteError("MPSSource: {0}", message);
                    throw new SourceIOException(message);
                }

                ImageData imageData;
                if (iconsCache.TryGetValue(key, out imageData))
                {
                    UpdateAppFromImageData(app, imageData);
                }
                else
                {
                    result.Add(app);
                }
            }

            return result;
        }

        /// <summary>
        /// Deduplicates requests by hash and keeps the first app name in each group. For example,
        /// apps A (hash h1), B (h1) and C (h2) give the lookup {A: h1, C: h2} and the request ["A",
        /// "C"], so B gets its image through the shared hash later.
        /// </summary>
        private string[] FindAppsNeedingImages(List<App> appsWhichNeedImages, out Dictionary<string, string> appNameToImageHashLookup)
        {
            var appsWithoutImageHash = appsWhichNeedImages.Where(app => app.FullIconHash == null).ToList();
            if (appsWithoutImageHash.Any())
            {
                var appNames = string.Join(", ", appsWithoutImageHash.Select(app => app.AppName).ToArray());
                var message = string.Format("Trying to retrieve full-icon-data for apps without image hash: [{0}]", appNames);
                Tracer.WriteError("MPSSource: {0}", message);
                throw new SourceIOException(message);
            }

            appNameToImageHashLookup = appsWhichNeedImages
                .GroupBy(app => app.FullIconHash) // Create groups of apps with the same image hash to eliminate any duplicate requests
                .Select(group => group.First())   // Then pick out just the first app in each group
                .ToDictionary(app => app.AppName, app => app.FullIconHash);

            var appsToRequestImagesFor = appNameToImageHashLookup.Keys.ToArray();
            return appsToRequestImagesFor;
        }

        /// <summary>
        /// Traced example with the request ["A", "C"] and the lookup {A: h1, C: h2}. The reply
        /// gives A data carrying hash h9 and C data with no hash. C's data is cached under its
        /// requested hash h2 and A's under h9, and h1 is mapped to h9. A and B (h1) then resolve to
        /// h9's data and C to h2's. An app whose name is missing from the reply finds nothing and
        /// gets MissingImage.
        /// </summary>
        private void ProcessImages(List<App> appsWhichNeedImages, string[] requestAppNames, Dictionary<string, ImageData> appNameToImageLookup, Dictionary<string, string> appNameToImageHashLookup)
        {
            // Ordinal comparison of requested names against returned names. The missing ones are
            // only logged here; they receive MissingImage in the final loop.
            var appsMissingImage = requestAppNames.Except(appNameToImageLookup.Keys, StringComparer.Ordinal).ToArray();
            if (appsMissingImage.Any())
            {
                Tracer.WriteWarning("failed to find image data, using special MissingImage for the following apps: {0}", appsMissingImage.ToArrayString(","));
            }

            // Entries without a returned hash are stored under the hash that was requested for
            // that app name, so the apps in this batch still resolve to them.
            var tempIconsCache = appNameToImageLookup
                .Where(entry => entry.Value.FullIconHash == null)           // Add any entries we were unable to look up an image hash for temporarily so that all apps on this page can have an icon
                .ToDictionary(entry => appNameToImageHashLookup[entry.Key], // So they get cached with the actual image hash that the transaction told us they require
                              entry => entry.Value);

            appNameToImageLookup
                .Where(entry => entry.Value.FullIconHash != null)           // but separate those we can look up an image hash for so we can use that to populate the cache for future transactions
                .ForEach(entry => tempIconsCache[entry.Value.FullIconHash] = entry.Value);

            // The shared cache is updated only after the whole batch is prepared, using the same
            // hash keys as tempIconsCache.
            iconsCache.AddAll(tempIconsCache); // Update the persistent cache once all the newly retrieved icon data has been prepared

            // Also update our local temp cache so we don't have to reference the MPSSource cache too much
            // Convert our temp cache into a lookup from appName to fullIconHash accounting for any missing entries
            var appNameToFullImageHashLookup = appNameToImageLookup
                .Where(entry => entry.Value.FullIconHash != null)
                .ToDictionary(entry => appNameToImageHashLookup[entry.Key], entry => entry.Value.FullIconHash);

            foreach (var app in appsWhichNeedImages) // For each app get the image hash it used else assume it was the one we sent and get that from the loaded cache
            {
                // Maps the app's requested hash to the hash the farm returned, or keeps the
                // requested hash when there is no mapping. A key absent from tempIconsCache yields
                // null, which UpdateAppFromImageData replaces with MissingImage.
                var key = appNameToFullImageHashLookup.GetOrDefault(app.FullIconHash, app.FullIconHash);
                var imageData = tempIconsCache.GetOrDefault(key);
                UpdateAppFromImageData(app, imageData);
            }
        }

        /// <summary>
        /// Apps whose details are cached under their name and SequenceNum get them at once; the
        /// rest are fetched in one farm call. Apps with no returned details are dropped from the
        /// result. Cached apps come first in the output, so its order can differ from the input.
        /// </summary>
        private List<App> retrieveDetailsForApps(List<App> allApps)
        {
            var validApps = new List<App>();
            var missingDetailsApps = new List<App>();

            foreach (var app in allApps)
            {
                var details = detailsCache[app.AppName, app.SequenceNum];
                if (details != null)
                {
                    app.setDetails(details);
                    validApps.Add(app);
                }
                else
                {
                    missingDetailsApps.Add(app);
                }
            }

            if (missingDetailsApps.Count > 0)
            {
                // Bulk retrieve the icons to reduce transaction overhead.
                Dictionary<string, App> allDetails;
                try
                {
                    allDetails = farmFacade.FindPublishedItemDetails(missingDetailsApps.Select(app => app.AppName).ToArray());
                }
                catch (TransactionStatusException ex)
                {
                    // A failure of the bulk details call ends the whole enumeration, and none of
                    // the fetched details are cached.
                    throw new SourceIOException("failure requesting icons for applications", ex);
                }

                var invalidApps = new List<App>();
                foreach (var app in missingDetailsApps)
                {
                    var details = allDetails.GetOrDefault(app.AppName);
                    // Could happen if full icon request failed.
                    if (details == null)
                    {
                        invalidApps.Add(app);
                    }
                    else
                    {
                        app.setDetails(details);
                        validApps.Add(app);
                        // Stored under the SequenceNum of the returned details, not the app's own.
                        // A later lookup hits only if the app list reports that same number.
                        detailsCache[app.AppName, details.SequenceNum] = details;
                    }
                }

                if (invalidApps.Count > 0)
                {
                    Tracer.WriteVerbose("Failed to find details for appNames: {0}", invalidApps.Select(app => app.AppName).ToArrayString(","));
                    // Reports dropped and total counts. For example, 2 apps without details out of
                    // 40 listed are logged as a partial enumeration of 2 of 40.
                    WingPrivateLogger.LogPartialEnumeration(invalidApps.Count, allApps.Count);
                }
            }
            return validApps;
        }

        /// <summary>
        /// Async twin of retrieveDetailsForApps. It drops and logs apps without details the same
        /// way but writes no verbose trace of their names.
        /// </summary>
        private async Task<List<App>> retrieveDetailsForAppsAsync(List<App> allApps)
        {
            var validApps = new List<App>();
            var missingDetailsApps = new List<App>();

            foreach (var app in allApps)
            {
                var details = detailsCache[app.AppName, app.SequenceNum];
                if (details != null)
                {
                    app.setDetails(details);
                    validApps.Add(app);
                }
                else
                {
                    missingDetailsApps.Add(app);
                }
            }

            if (missingDetailsApps.Count > 0)
            {
                // Bulk retrieve the icons to reduce transaction overhead.
                Dictionary<string, App> allDetails;
                try
                {
                    allDetails = await farmFacade.FindPublishedItemDetailsAsync(missingDetailsApps.Select(app => app.AppName).ToArray());
                }
                catch (TransactionStatusException ex)
                {
                    throw new SourceIOException("failure requesting icons for applications", ex);
                }

                var invalidApps = new List<App>();
                foreach (var app in missingDetailsApps)
                {
                    var details = allDetails.GetOrDefault(app.AppName);
                    // Could happen if full icon request failed.
                    if (details == null)
                    {
                        invalidApps.Add(app);
                    }
                    else
                    {
                        app.setDetails(details);
                        validApps.Add(app);
                        detailsCache[app.AppName, details.SequenceNum] = details;
                    }
                }

                if (invalidApps.Count > 0)
                {
                    WingPrivateLogger.LogPartialEnumeration(invalidApps.Count, allApps.Count);
                }
            }
            return validApps;
        }

        /// <summary>
        /// Requires a token for this farm. The app list is cached per token in the AppsCache for
        /// this farm, with the client key from GetCacheValidityKey as the tag. foundInCache is set
        /// to false only when the factory runs, and it feeds nothing but the trace line.
        /// </summary>
        private List<App> findPublishedItems(Context env)
        {
            var accessToken = env.getAccessToken(farmConfig.Name);
            
            if (accessToken is null)
            {
                throw new AccessTokenRequiredException("ApplistTransaction needs an access token", Name, this);
            }

            string cacheValidityKey = GetCacheValidityKey(env);
            var appsCache = GetAppsCache(env);
            var foundInCache = true;

            // The factory runs the whole farm pipeline: list, details, then icons. Its exceptions
            // pass out of GetOrAdd to the caller.
            var apps = ((SynchronizedValidityCache<AccessToken, object, List<App>>)appsCache).GetOrAdd(accessToken, cacheValidityKey, () =>
                {
                    foundInCache = false;
                    return RetrievePublishedItems(env, accessToken);
                });

            Tracer.WriteVerbose("FindPublishedItems with cache key:{0} usedCachedValue:{1}", cacheValidityKey, foundInCache);

            return apps;
        }

        private async Task<List<App>> findPublishedItemsAsync(Context env)
        {
            var accessToken = env.getAccessToken(farmConfig.Name);

            if (accessToken is null)
            {
                throw new AccessTokenRequiredException("ApplistTransaction needs an access token", Name, this);
            }

            string cacheValidityKey = GetCacheValidityKey(env);
            var appsCache = GetAppsCache(env);
            var foundInCache = true;

            // Here the factory returns a task from RetrievePublishedItemsAsync. The awaited result
            // is the app list, and foundInCache still flips only when the factory is invoked.
            var apps = await ((SynchronizedValidityCache<AccessToken, object, List<App>>)appsCache).GetOrAdd(accessToken, cacheValidityKey, () =>
            {
                foundInCache = false;
                return RetrievePublishedItemsAsync(env, accessToken);
            });

            Tracer.WriteVerbose("FindPublishedItems with cache key:{0} usedCachedValue:{1}", cacheValidityKey, foundInCache);

            return apps;
        }

        /// <summary>
        /// Pipeline for a cache miss. It fetches the app list without details, translating
        /// transaction failures as elsewhere, then adds details, which may drop apps, and then
        /// icons. The returned list is what findPublishedItems caches.
        /// </summary>
        private List<App> RetrievePublishedItems(Context env, AccessToken accessToken)
        {
            Tracer.WriteVerbose("RetrievePublishedItems for {0}", accessToken != null ? accessToken.ShortUserName : "??");
            List<App> allApps;

            try
            {
                allApps = farmFacade.FindPublishedItemsNoDetails(env.ClientDeviceInfo, accessToken, env.AccessConditions, env.ScopeInfo);
            }
            catch (TransactionStatusException ex)
            {
                AccessTokenException converted = AccessStatusConverter.convertToException(ex, "Access token problem in ApplistTransaction", accessToken, Name, this, this);
                throw converted ?? (Exception)new SourceIOException(ex);
            }

            // Details are added before icons, so apps dropped for lacking details never trigger
            // icon requests.
            var details = retrieveDetailsForApps(allApps);

            var appItems = fillInAppIcons(details);

            return appItems;
        }

        /// <summary>
        /// Async twin of RetrievePublishedItems, without the verbose trace at the start.
        /// </summary>
        private async Task<List<App>> RetrievePublishedItemsAsync(Context env, AccessToken accessToken)
        {
            List<App> allApps;

            try
            {
                allApps = await farmFacade.FindPublishedItemsNoDetailsAsync(env.ClientDeviceInfo, accessToken, env.AccessConditions, env.ScopeInfo);
            }
            catch (TransactionStatusException ex)
            {
                AccessTokenException converted = AccessStatusConverter.convertToException(ex, "Access token problem in ApplistTransaction", accessToken, Name, this, this);
                throw converted ?? (Exception)new SourceIOException(ex);
            }

            var details = await retrieveDetailsForAppsAsync(allApps);

            var appItems = await fillInAppIconsAsync(details);

            return appItems;
        }

        /// <summary>
        /// A null image becomes MissingImage. IconData and FullIconData are always overwritten,
        /// even with null, but the app keeps its own FullIconHash when the image data has none.
        /// </summary>
        private static void UpdateAppFromImageData(App app, ImageData imageData)
        {
            if (imageData == null)
            {
                imageData = ImageData.MissingImage;
            }
            app.IconData = imageData.IconData;
            app.FullIconData = imageData.FullIconData;
            if (imageData.FullIconHash != null)
            {
                app.FullIconHash = imageData.FullIconHash;
            }
        }

        /// <summary>
        /// Narrower than AppHasSufficientImageData: full icon data does not count here, so apps
        /// with only full data are still sent for icon lookup.
        /// </summary>
        private static bool HasIconData(App app)
        {
            return app.Icon != null || (app.IconData != null && app.IconData.Count > 0);
        }

        /// <summary>
        /// Null or empty session lists return before the app list is fetched. Each session is
        /// matched to the first published app with an exactly equal AppName (case-sensitive).
        /// Sessions with no match are logged and omitted from the result.
        /// </summary>
        private IEnumerable<Resource> BuildSessionResources(Context userEnv, List<App> sessionApps, ResourceConverter converter, MPSFarmConfig farmConfig)
        {

            var resources = new List<Resource>();
            if (sessionApps.IsNullOrEmpty())
            {
                return resources;
            }

            // May hit the per-user app cache filled by an earlier displayable lookup in the same
            // query, or may trigger the full farm pipeline.
            var allApps = findPublishedItems(userEnv);

            foreach (var sessionApp in sessionApps)
            {
                var app = allApps.FirstOrDefault(item => sessionApp.AppName.Equals(item.AppName));
                if (app != null)
                {
                    var resource = converter.BuildSessionResource(sessionApp, app, allApps, farmConfig, globalConfig.TreatDesktopsAsApps);
                    resources.Add(resource);
                }
                else
                {
                    LogSessionWithNoApp(userEnv, sessionApp);
                }
            }

            return resources;
        }

        /// <summary>
        /// Async twin of BuildSessionResources with the same empty-list shortcut, matching rule and
        /// logging of unmatched sessions.
        /// </summary>
        private async Task<IEnumerable<Resource>> BuildSessionResourcesAsync(Context userEnv, List<App> sessionApps, ResourceConverter converter, MPSFarmConfig farmConfig)
        {

            var resources = new List<Resource>();
            if (sessionApps.IsNullOrEmpty())
            {
                return resources;
            }

            var allApps = await findPublishedItemsAsync(userEnv);

            foreach (var sessionApp in sessionApps)
            {
                var app = allApps.FirstOrDefault(item => sessionApp.AppName.Equals(item.AppName));
                if (app != null)
                {
                    var resource = converter.BuildSessionResource(sessionApp, app, allApps, farmConfig, globalConfig.TreatDesktopsAsApps);
                    resources.Add(resource);
                }
                else
                {
                    LogSessionWithNoApp(userEnv, sessionApp);
                }
            }

            return resources;
        }

        private void LogSessionWithNoApp(Context userEnv, App sessionApp)
        {
            // Audit 575 session with no app for user
            var hostString = string.Format("{0}: {1}: {2}: {3}", sessionApp.PublisherName, sessionApp.HostIdType, sessionApp.HostId, sessionApp.SessionId);
            // For example, publisher P, host id type T, host id H and session S give "P: T: H: S".
            // The user name is logged as "<unknown>" unless verbose launch tracing is on.
            WingPrivateLogger.LogSessionWithNoAppMessage(GetDebugUsername(userEnv), sessionApp.AppName, hostString);
        }

        /// <summary>
        /// Explicit interface implementations, so these two values can only be read through
        /// IFarmHealthMonitor. Both come straight from global configuration.
        /// </summary>
        bool IFarmHealthMonitor.Enabled => globalConfig.BackgroundHealthCheckPollingEnabled;

        TimeSpan IFarmHealthMonitor.PollingPeriod => globalConfig.BackgroundHealthCheckPollingPeriod;

        /// <summary>
        /// Asks the facade for a fresh status, passing the AdvancedHealthCheck setting.
        /// GetCachedHealthStatus below returns whatever status the facade currently holds without
        /// querying.
        /// </summary>
        public async Task<FarmHealthStatus> FindCurrentHealthStatusAsync()
        {
            var currentHealthStatus = await farmFacade.FindCurrentHealthStatusAsync(globalConfig.AdvancedHealthCheck);
            return currentHealthStatus;
        }

        public FarmHealthStatus GetCachedHealthStatus()
        {
            var cachedHealthStatus = farmFacade.GetCachedHealthStatus();
            return cachedHealthStatus;
        }

        #region Private Methods

        /// <summary>
        /// Prefix for this farm's entries in shared Context caches. For a farm named F1 the app
        /// cache key is "Obrotro.MPSSource.F1.UserAppCache", so two farms using the same Context
        /// cache never share entries.
        /// </summary>
        private string GetCacheNamespace()
        {
            return "Obrotro.MPSSource." + farmConfig.Name;
        }

        /// <summary>
        /// Gets or creates the AppsCache under this farm's key in the cache chosen by appCacheType.
        /// </summary>
        private AppsCache GetAppsCache(Context env)
        {
            var cache = env.getCache(appCacheType);
            var appCacheKey = GetCacheNamespace() + ".UserAppCache";

            var appsCache = (AppsCache)cache.GetOrAdd(appCacheKey, _ => new AppsCache());

            return appsCache;
        }

        /// <summary>
        /// Session results are cached in Context.ScreenCache, unlike app lists, which use the cache
        /// chosen by appCacheType.
        /// </summary>
        private SessionCache GetAppSessionCache(Context env)
        {
            var cache = env.ScreenCache;
            var sessionCacheKey = GetCacheNamespace() + ".UserAppSessionCache";

            var sessionCache = (SessionCache)cache.GetOrAdd(sessionCacheKey, _ => new SessionCache());
            return sessionCache;
        }

        private bool IsAlive()
        {
            return farmFacade != null;
        }

        /// <summary>
        /// Guard used by the public entry points. It throws InvalidOperationException once Dispose
        /// has nulled farmFacade.
        /// </summary>
        private void Alive()
        {
            if (!IsAlive())
            {
                throw new InvalidOperationException("MPSSourceImpl object used after disposal");
            }
        }

        private static string GetDebugTime()
        {
            // Returns an empty string unless verbose launch tracing is on, so the clock is read
            // only when needed. The output looks like "14:03:07.250".
            return WingTraceHelper.LaunchTracer.TraceVerbose ? SystemTime.Now.ToString("HH:mm:ss.fff") : "";
        }

        /// <summary>
        /// Also reads the token only under verbose tracing. A missing token leaves
        /// "&lt;unknown&gt;".
        /// </summary>
        private string GetDebugUsername(Context env)
        {
            // The user name is only looked up when verbose tracing is on.
            var username = "<unknown>";
            if (WingTraceHelper.LaunchTracer.TraceVerbose)
            {
                var accessToken = env.getAccessToken(farmConfig.Name);
                if (accessToken != null)
                {
                    username = accessToken.UserIdentity;
                }
            }
            return username;
        }

        private string GetDebugUserkey(Context env)
        {
            // The user key is built only under verbose tracing. When makeUserKey returns null, the
            // text "<null>" is logged instead.
            if (!WingTraceHelper.LaunchTracer.TraceVerbose) { return "<unknown>"; }

            var userKey = UserKey.makeUserKey(env.getAccessToken(farmConfig.Name));
            return userKey != null ? userKey.ToString() : "<null>";
        }

        /// <summary>
        /// Gives the per-user app cache its own type so GetAppsCache can store and retrieve it by
        /// key. Its behaviour comes entirely from the base cache.
        /// </summary>
        private class AppsCache : WeakSynchronizedValidityCache<AccessToken, object, List<App>>
        {
        }

        #endregion Private Methods

        /// <summary>
        /// Reads detailsCache by name, ignoring the sequence tag. An app that is not cached gives a
        /// new empty list; a cached app's ZoneIds list is returned as stored, which can be null,
        /// while the trace shows "[]" for it.
        /// </summary>
        public List<string> GetAppZonesFromCache(string appName)
        {
            var app = detailsCache.TryGetWithoutTag(appName);
            WingTraceHelper.LaunchTracer.WriteInformation("GetAppZonesFromCache: Reading the zone information for {0} from {1}, and getting {2}",
                    appName, Name, app == null || app.ZoneIds.IsNullOrEmpty() ? "[]" : app.ZoneIds.ToArrayString(","));
            return app != null ? app.ZoneIds : new List<string>();
        }
    }
}
