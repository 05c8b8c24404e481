/*
 * Supplies the WING engine's per-user context. It holds one access token, optional gateway access
 * conditions, a swappable farm-set context, device info, preferences and three caches. A token is
 * handed out only for source names that match a farm in the current farm-set context. Operation
 * and screen caches belong to each instance, while the session cache sits in the user-environment
 * adaptor and is shared by copies. Copy produces an independent context whose caches start with
 * the same entries.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Principal;
using System.Threading;

using com.obrotro.authentication.tokens;
using com.obrotro.wing;
using com.obrotro.wing.core;
using com.obrotro.wing.types;

using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Security.Claims;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.WING.Helpers;

using AccessGateway = Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;

namespace Obrotro.DeliveryServices.ResourcesCommon.WingWeb.WingAdaptors
{
    public class ServicesContextImpl : Context
    {
        /// <summary>
        /// Set from the same token as accessToken and never reassigned, so both fields always hold
        /// the same token.
        /// </summary>
        private readonly AccessToken defaultAccessToken;

        private readonly AccessToken accessToken;

        /// <summary>
        /// Not readonly, so UpdateFarmSetsContext can replace it while the context is in use.
        /// </summary>
        private FarmSetsContext farmSetsContext;

        /// <summary>
        /// The chained constructor runs first and sets ClaimsPrincipal to null, and this body then
        /// restores it. Only contexts built from a claims principal keep one.
        /// </summary>
        public ServicesContextImpl(WingAuthenticationConfiguration authConfig, IClaimsPrincipal claimsPrincipal, FarmSetsContext farmSetsContext, AccessPrefs accessPrefs, DeviceInfo deviceInfo)
            : this(ExtractAccessToken(claimsPrincipal, authConfig), ExtractAccessConditions(claimsPrincipal), farmSetsContext, accessPrefs, deviceInfo)
        {
            this.ClaimsPrincipal = claimsPrincipal;
        }

        public ServicesContextImpl(AccessToken accessToken, AccessConditions accessConditions, FarmSetsContext farmSetsContext, AccessPrefs accessPrefs, DeviceInfo deviceInfo)
        {
            this.farmSetsContext = farmSetsContext;
            this.accessToken = accessToken;
            this.ClientDeviceInfo = deviceInfo;
            this.AccessPrefs = accessPrefs;
            this.OperationCache = new ConcurrentDictionary<string, object>();
            this.ScreenCache = new ConcurrentDictionary<string, object>();
            this.UserEnvironment = new ServicesUserEnvironmentAdaptor();
            this.defaultAccessToken = accessToken;
            // Name and authority default to empty strings when the token carries no account
            // identity, so UserIdentity is never null.
            var principal = string.Empty;
            var authority = string.Empty;
            if (accessToken.AccountIdentity != null)
            {
                principal = accessToken.AccountIdentity.getAccount(string.Empty);
                authority = accessToken.AccountIdentity.getAuthority(string.Empty);
            }

            this.UserIdentity = new GenericIdentity(principal, authority);
            this.AccessConditions = accessConditions;

            // for wing, this doesn't get used so we can null it out to avoid deserialisation of it
            this.ClaimsPrincipal = null;
        }

        public GenericIdentity UserIdentity { get; private set; }

        public IClaimsPrincipal ClaimsPrincipal { get; private set; }

        public AccessConditions AccessConditions { get; set; }

        public DeviceInfo ClientDeviceInfo { get; set; }

        public AccessPrefs AccessPrefs { get; private set; }

        public UserEnvironmentAdaptor UserEnvironment { get; private set; }

        public ConcurrentDictionary<string, object> OperationCache { get; private set; }

        public ConcurrentDictionary<string, object> ScreenCache { get; private set; }

        public string ScopeInfo { get; set; }

        public void UpdateFarmSetsContext(FarmSetsContext value)
        {
            // Interlocked.Exchange swaps the reference atomically, so concurrent readers see
            // either the old farm-set context or the new one, never a partial write.
            Interlocked.Exchange(ref this.farmSetsContext, value);
        }

        public AccessToken getDefaultAccessToken()
        {
            return this.defaultAccessToken;
        }

        public AccessToken getAccessToken(string sourceName)
        {
            // FarmSetsContext returns all the sources (and thus farms and backups)
            // DBRA prefixes it's farms with "u." so sourceName is typically not the
            // actual farmName.
            var hasSource = this.farmSetsContext.Farms.Any(f => f != null && f.Name == sourceName);
            // For example, with farms named "FarmA" and "FarmB", "FarmB" gets the token and
            // "FarmC" gets null. Null farm entries are skipped rather than compared.
            var accessToken = hasSource ? this.accessToken : null;
            return accessToken;
        }

        public string GetAggregationGroup(string sourceName)
        {
            return this.farmSetsContext.GetAggregationGroup(sourceName);
        }

        public bool IsBackupFarm(string sourceName)
        {
            return this.farmSetsContext.IsBackupFarm(sourceName);
        }

        /// <summary>
        /// OPERATION and SCREEN map to this instance's dictionaries, and SESSION maps to the
        /// adaptor's session cache. Any other value throws ArgumentException.
        /// </summary>
        public ConcurrentDictionary<string, object> getCache(CacheType type)
        {
            if (CacheType.OPERATION == type)
            {
                return this.OperationCache;
            }

            if (CacheType.SCREEN == type)
            {
                return this.ScreenCache;
            }

            if (CacheType.SESSION == type)
            {
                return this.UserEnvironment.getSessionCache();
            }

            throw new ArgumentException("Unknown cache type: " + type);
        }

        public Context Copy()
        {
            // The copy is built through the token constructor, so its ClaimsPrincipal is null. Its
            // caches are new dictionaries with the same entries, and its UserEnvironment copy
            // shares the session cache. UserIdentity replaces the identity that constructor
            // creates, and the farm-set context and token are shared with the original.
            ServicesContextImpl copy = new ServicesContextImpl(this.accessToken, this.AccessConditions, this.farmSetsContext, this.AccessPrefs, this.Copy(this.ClientDeviceInfo))
            {
                OperationCache = this.Copy(this.OperationCache), ScopeInfo = this.ScopeInfo,
                ScreenCache = this.Copy(this.ScreenCache),
                UserEnvironment = this.UserEnvironment == null ? null : this.UserEnvironment.Copy(),
                UserIdentity = this.UserIdentity
            };
            return copy;
        }

        private DeviceInfo Copy(DeviceInfo deviceInfo)
        {
            return deviceInfo != null ? deviceInfo.Copy() : null;
        }

        private ConcurrentDictionary<TKey, TValue> Copy<TKey, TValue>(ConcurrentDictionary<TKey, TValue> value)
        {
            // The ConcurrentDictionary copy constructor copies the entries, so later adds or
            // removes don't cross between copies, but the value objects themselves are shared.
            return value != null ? new ConcurrentDictionary<TKey, TValue>(value) : null;
        }

        /// <summary>
        /// Returns null unless a GatewaysConfiguration is registered with RequireTokenConsistency
        /// set. When it is, only the first claim carrying access info is used.
        /// </summary>
        private static AccessConditions ExtractAccessConditions(IClaimsPrincipal principal)
        {
            AccessConditions accessConditions = null;
            var gatewaysConfiguration = ServiceLocation.GetInstanceOrDefault<GatewaysConfiguration>();
            if (gatewaysConfiguration != null && gatewaysConfiguration.RequireTokenConsistency)
            {
                accessConditions = principal.Claims.Where(AccessGateway.HasAccessInfoClaim.HasAccessInfo).Select(GetAccessConditions).FirstOrDefault();
            }

            return accessConditions;
        }

        private static AccessConditions GetAccessConditions(Claim claim)
        {
            var sessionId = AccessGateway.HasAccessInfoClaim.SessionId(claim);
            var conditions = AccessGateway.HasAccessInfoClaim.Conditions(claim);
            var farmName = AccessGateway.HasAccessInfoClaim.FarmName(claim);
            var farmId = AccessGateway.HasAccessInfoClaim.FarmId(claim);
            // The conditions sequence is materialised with ToList, and null stays null.
            return new AccessConditions(sessionId, conditions == null ? null : conditions.ToList(), farmName, farmId);
        }

        private static AccessToken ExtractAccessToken(IClaimsPrincipal claimsPrincipal, WingAuthenticationConfiguration authConfiguration)
        {
            // Only the Token of the converter's result is kept.
            return WING.AccessTokenConverter.GetAccessToken(claimsPrincipal, authConfiguration).Token;
        }
    }
}
