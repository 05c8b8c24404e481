/*
 * Builds launch information for a published resource. Launch first checks that the requested
 * client type is in the resource's supported set, then takes one of two paths by access method.
 * The streamed path fills a new StreamedAppLaunchInfo; the remote path fills the caller's
 * LaunchOverride and converts it to an AppLaunchInfo. Both paths ask the source's FarmFacade for
 * an address first, then take a launch reference and, on the remote path, a ticket, either from
 * the address response or from further FarmFacade calls. Transaction failures from those calls
 * become domain exceptions, and issued tickets are stored in the session and operation ticket
 * caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Private.Logging;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using InternalAPI.MPSSourceApi;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Launches one resource from one source. The instance holds only the source and resource given
    /// at construction, so all per-launch state travels in the Context, the parameter dictionary
    /// and AppLaunchParams.
    /// </summary>
    public class MPSLaunchImpl : MPSLaunch, Behavior
    {
        /// <summary>
        /// Ticket type requested from the farm when the remote path must fetch a logon ticket
        /// itself rather than take one from the address response.
        /// </summary>
        private const string TicketTypeCtxLogon = "CtxLogon";

        public static readonly Char DomainFieldTicketId = '\\';
        
        /// <summary>
        /// Supplies global and farm configuration, the name used to look up the access token in the
        /// Context, and the FarmFacade that performs every address, launch reference and ticket
        /// transaction.
        /// </summary>
        private readonly MPSSourceImpl _mpsSource;
        private readonly Resource _resource;

        public MPSLaunchImpl(MPSSourceImpl mpsSource, Resource resource)
        {
            _mpsSource = mpsSource;
            _resource = resource;
        }

        /// <summary>
        /// Rejects a client type the resource does not list before any transaction happens.
        /// STREAMING and REMOTE are the only access methods handled; any other value ends in
        /// ArgumentException.
        /// </summary>
        public CommonAppLaunchInfo Launch(Dictionary<Object, Object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            var supportedAccessClientTypes = _resource.GetAccessClientTypes();

            if (!supportedAccessClientTypes.Contains(appLaunchParams.LaunchClientType))
            {
                var resourceId = _resource.GetId();
                throw new UnsupportedResourceOperationException("Cannot launch resource using ClientType " + appLaunchParams.LaunchClientType, resourceId, null);
            }
            var appAccessMethod = appLaunchParams.LaunchClientType.AppAccessMethod;
            if (Equals(appAccessMethod, AppAccessMethod.STREAMING))
            {
                return LaunchStreamed(env, appLaunchParams);
            }
            if (Equals(appAccessMethod, AppAccessMethod.REMOTE))
            {
                return LaunchRemoted(parameters, env, appLaunchParams);
            }
            throw new ArgumentException("Unsupported AppAccessMethod: " + appAccessMethod);
        }

        /// <summary>
        /// Streamed launch: copies resource metadata, adjusts the license type, resolves a URI
        /// address, then requires a ticket tag and a launch reference. A missing tag or reference
        /// aborts with SourceIOException.
        /// </summary>
        private StreamedAppLaunchInfo LaunchStreamed(Context env, AppLaunchParams appLaunchParams)
        {
            StreamedAppLaunchInfo streamedAppLaunchInfo = new StreamedAppLaunchInfo
                {
                    Id = _resource.GetId(),
                    InternalName = _resource.GetIdAtSource(),
                    FriendlyName = _resource.GetDisplayName(),
                    ExtraCmdLine = _resource.GetRadeExtraCmdLine(),
                    RunSaferLevel = _resource.GetRadeRunSaferLevel(),
                    PublisherName = _resource.GetPublisherName(),
                    InitialApp = _resource.GetRadeInitialApp(),
                    ShowDesktopViewer = _mpsSource.GlobalConfig.ShowDesktopViewer,
                    HasClientHostedApps = _resource.GetHasClientHostedApps(),
                    UseConnectionBar = _resource.GetUseConnectionBar(),
                    UseRTWIMode = _resource.GetUseRTWIMode(),
                };
            var licenseType = _resource.GetRadeLicenseType();
            // When the client cannot launch offline, offline license types are mapped to their
            // online forms: OFFLINE becomes ONLINE and OFFLINE_STREAMING becomes ONLINE_STREAMING.
            // Any other type passes through unchanged.
            if (!appLaunchParams.SupportOfflineStreamingLaunch)
            {
                if (Equals(licenseType, StreamingLicenseType.OFFLINE))
                {
                    licenseType = StreamingLicenseType.ONLINE;
                }
                else if (Equals(licenseType, StreamingLicenseType.OFFLINE_STREAMING))
                {
                    licenseType = StreamingLicenseType.ONLINE_STREAMING;
                }
            }
            streamedAppLaunchInfo.LicenseType = licenseType;

            var accessToken = env.getAccessToken(_mpsSource.Name);
            // The token is placed on the LaunchOverride before the address request, because that
            // same override object is passed to GetAddress.
            appLaunchParams.LaunchOverride.AccessToken = accessToken;
            // The streamed request never uses the alternate address and always asks for URI
            // addressing. It passes no host, session, prelaunch, tenant or zone values; only
            // cookies whose target is "next" are sent.
            var addressInfoAndMPSService = GetAddress(env, _resource.GetIdAtSource(), env.ClientDeviceInfo.DeviceId, env.ClientDeviceInfo.ClientName, false, MPSAddressingType.URI, _resource.GetDisplayName(), null, null, null, FilterCookies(_resource.GetClientCookies()), appLaunchParams.LaunchClientType, appLaunchParams.LaunchRetryKey, appLaunchParams.LaunchOverride, null, null, null, null, null);
            var addressInfo = addressInfoAndMPSService.AddressInfo;
            streamedAppLaunchInfo.PackageLocation = addressInfo.ServerAddress.Host;
            
            // Combines the source name and ticket tag. For example, source "FarmA" with tag "T1"
            // gives "WIFarm:FarmA,T1". The tag is only checked for emptiness after this line, so
            // an empty tag still yields a routing string just before the throw.
            streamedAppLaunchInfo.Routing = "WIFarm:" + _resource.GetNameOfSource() + "," + addressInfo.TicketTag;


            //validate ticketTag
            var ticketTag = addressInfo.TicketTag;
            if (String.IsNullOrEmpty(ticketTag))
            {
                WingPrivateLogger.LogTicketingNotSupported(_mpsSource.FarmConfig.Name);
                throw new SourceIOException("Ticketing not supported");
            }
            var launchReference = addressInfoAndMPSService.LaunchReference;

            //if launchReference not arrived from DDC get launch reference via RADE service
            if (launchReference == null)
            {
                var radeTicketTimeToLive = _mpsSource.FarmConfig.RadeTicketTimeToLive;
                launchReference = GetLaunchRef(env, LaunchType.RadeLaunchType, ticketTag, radeTicketTimeToLive, true, addressInfoAndMPSService.MPSService, null);
                if (launchReference == null)
                {
                    WingPrivateLogger.LogLaunchReferencesNotSupported(_mpsSource.FarmConfig.Name);
                    throw new SourceIOException("RADE launch references not supported");
                }
            }

            streamedAppLaunchInfo.LaunchTicket = launchReference;
            
            //Populate user's name, domain if supported by the access token
            var radeAccountIdentity = AccessTokenConverter.getRadeAccountIdentity(env.getAccessToken(_mpsSource.Name));
            // Tokens that carry no RADE account identity leave UserName, Domain and DomainType
            // unset.
            if (radeAccountIdentity != null)
            {
                streamedAppLaunchInfo.UserName = radeAccountIdentity.getAccount();
                streamedAppLaunchInfo.Domain = radeAccountIdentity.getAuthority();
                streamedAppLaunchInfo.DomainType = radeAccountIdentity.getAuthorityType();
            }

            return streamedAppLaunchInfo;
        }

        /// <summary>
        /// Remote launch: fills the caller's LaunchOverride from global config and the resource,
        /// resolves an address, then decides whether to get a launch reference and which access
        /// token or ticket the client receives.
        /// </summary>
        private AppLaunchInfo LaunchRemoted(Dictionary<Object, Object> parameters, Context env, AppLaunchParams appLaunchParams)
        {
            var launchOverride = appLaunchParams.LaunchOverride;

            // With the override on, the client name from the device info is sent; with it off,
            // IncludeClientName is cleared. The off case also forces a launch reference request
            // further down.
            if (_mpsSource.GlobalConfig.OverrideIcaClientname)
            {
                launchOverride.ClientName = env.ClientDeviceInfo.ClientName;
                launchOverride.IncludeClientName = true;
            } 
            else
            {
                launchOverride.IncludeClientName = false;
            }
            var accessToken = env.getAccessToken(_mpsSource.Name);
            launchOverride.AccessToken = accessToken;
            launchOverride.OverlayCredentialsWithTicket = _mpsSource.GlobalConfig.OverlayAutologonCredsWithTicket;
            var audioQuality = _resource.GetAudioQuality();
            // Optional resource settings are copied only when present, so a null leaves whatever
            // value the override already held.
            if (audioQuality != null)
            {
                launchOverride.AudioQuality = audioQuality;
            }
            var colorDepth = _resource.GetColorDepth();
            if (colorDepth != null)
            {
                launchOverride.ColorDepth = colorDepth;
            }
            var appDisplaySize = _resource.GetDisplaySize();
            if (appDisplaySize != null)
            {
                launchOverride.PublishedDisplaySize = appDisplaySize;
                launchOverride.DisplaySize = appDisplaySize;
            }
            var encryptionLevel = _resource.GetEncryptionLevel();
            if (encryptionLevel != null)
            {
                launchOverride.EncryptionLevel = encryptionLevel;
            }
            launchOverride.Id = _resource.GetId();
            launchOverride.InternalName = _resource.GetIdAtSource();
            launchOverride.FriendlyName = _resource.GetDisplayName();
            launchOverride.CommandLine = _resource.GetCommandLineArgument();
            launchOverride.PublisherName = _resource.GetPublisherName();
            launchOverride.NameOfSource = _resource.GetNameOfSource();
            launchOverride.SSLEnabled = _resource.GetSslEnabled();
            launchOverride.SSLConnectionMode = _mpsSource.GlobalConfig.RequestClientSSLMode;
            launchOverride.ShowDesktopViewer = _mpsSource.GlobalConfig.ShowDesktopViewer;
            launchOverride.HasClientHostedApps = _resource.GetHasClientHostedApps();
            launchOverride.UseRTWIMode = _resource.GetUseRTWIMode();
            launchOverride.UseConnectionBar = _resource.GetUseConnectionBar();
            var isDesktop = _resource.GetAppIsDesktop();
            launchOverride.IsDesktop = isDesktop;
            launchOverride.IsDesktopRestartAllowed = _resource.GetDesktopCanPowerOff();
            // The enabled check comes after the override fields are written, so the caller's
            // LaunchOverride has already been modified when this throws.
            if (!_resource.GetEnabled())
            {
                WingPrivateLogger.LogDisabledAppLaunchAttempt(_resource.GetIdAtSource());
                throw new SourceIOException("User tried to launch a disabled application and was not caught.");
            }

            //normal login
            bool? useAlternate = null;
            MPSAddressingType addressType = null;
            // Parameter values may supply the alternate-address flag and the addressing type. When
            // the dictionary is null or yields no addressing type, the global address resolution
            // type is used, and a missing flag later counts as false.
            if (parameters != null)
            {
                useAlternate = (bool?)parameters.GetOrDefault(MPSLaunchConst.USE_ALTERNATE);
                addressType = (MPSAddressingType)parameters.GetOrDefault(MPSLaunchConst.ADDRESS_TYPE);
            }
            if (addressType == null)
            {
                addressType = _mpsSource.GlobalConfig.MPSAddressResolutionType;
            }

            // The elapsed time recorded below covers the address transaction and the override
            // conversion.
            var start = SystemTime.Now;
            var addressInfoAndMPSService = GetAddress(env, _resource.GetIdAtSource(), env.ClientDeviceInfo.DeviceId, env.ClientDeviceInfo.ClientName, useAlternate ?? false, addressType, _resource.GetDisplayName(), _resource.GetHostId(), _resource.GetHostIdType(), _resource.GetSessionId(), FilterCookies(_resource.GetClientCookies()), appLaunchParams.LaunchClientType, appLaunchParams.LaunchRetryKey, launchOverride, appLaunchParams.IsPrelaunch, appLaunchParams.DisableAutoLogoff, appLaunchParams.TenantId, appLaunchParams.AnonymousUserId, _mpsSource.GetAppZonesFromCache(_resource.GetIdAtSource()));
            var appLaunchInfo = launchOverride.convertToAppLaunchInfo();

            var sessionSharingKey = addressInfoAndMPSService.SessionSharingKey;
            if (sessionSharingKey != null)
            {
                appLaunchInfo.SessionSharingKey = sessionSharingKey;
            }
            var addressInfo = addressInfoAndMPSService.AddressInfo;
            var mpsService = addressInfoAndMPSService.MPSService;
            appLaunchInfo.NameResolutionDuration = (long)(SystemTime.Now - start).TotalMilliseconds;
            appLaunchInfo.ServerAddress = addressInfo.ServerAddress;
            appLaunchInfo.SSLAddress = addressInfo.SSLRelayAddress;
            // CGP is marked enabled exactly when the address response includes a CGP address.
            appLaunchInfo.CGPEnabled = addressInfo.CGPAddress != null;
            appLaunchInfo.CGPAddress = addressInfo.CGPAddress;
            appLaunchInfo.InternalServerAddress = addressInfo.ServerAddress.Address;
            appLaunchInfo.WebSocketPort = addressInfo.WebSocketPort;
            appLaunchInfo.ZoneUid = addressInfo.ZoneUid;
            appLaunchInfo.ZoneName = addressInfo.ZoneName;
            appLaunchInfo.VdaAuthInfo = addressInfo.VdaAuthInfo;
            appLaunchInfo.RendezvousEnabled = addressInfo.RendezvousEnabled;
            appLaunchInfo.UdpAddressPreference = addressInfo.UDPAddressPreference;
            appLaunchInfo.UdpServerAddress = addressInfo.ServerUDPAddress;
            appLaunchInfo.UdpCGPAddress = addressInfo.CGPUDPAddress;
            appLaunchInfo.UdpDTLSAddress = addressInfo.DTLSUDPAddress;
            appLaunchInfo.UdpWebSocketAddress = addressInfo.WebSocketUDPAddress;
            string launchReference = null;
            var requireLaunchReference = _mpsSource.GlobalConfig.RequireLaunchReference;
            var overrideIcaClientname = _mpsSource.GlobalConfig.OverrideIcaClientname;
            var ticketTag = addressInfo.TicketTag;
            var supportsTicketTag = !String.IsNullOrEmpty(ticketTag);
            var useTicketing = _mpsSource.FarmConfig.UseTicketing;
            var supportsTicketing = CheckCanUseTicketing(accessToken);
            // Ticketing is in effect only when the farm enables it, the address response carries a
            // non-empty tag and the token reports UsesTicketing. For example, UseTicketing true
            // with an empty tag gives false.
            var hasTicketing = useTicketing && supportsTicketTag && supportsTicketing;
            // A reference is sought when the config requires one, when the client name is not
            // overridden, or for a desktop without ticketing. For example, requireLaunchReference
            // false, override true, desktop true and hasTicketing false gives true; the same
            // values for a non-desktop give false.
            var getLaunchRef = requireLaunchReference || !overrideIcaClientname || (isDesktop && !hasTicketing);
            if (getLaunchRef)
            {
                // Check if the launch reference was returned first
                launchReference = addressInfoAndMPSService.LaunchReference;
                // If not returned, try to get it from the service
                if (launchReference == null && supportsTicketTag)
                {

                    var ticketTimeToLive = _mpsSource.FarmConfig.TicketTimeToLive;
                    // Guest tokens request the reference without sending an identity.
                    var sendIdentity = !(env.getAccessToken(_mpsSource.Name) is GuestToken);
                    launchReference = GetLaunchRef(env, LaunchType.IcaLaunchType, ticketTag, ticketTimeToLive, sendIdentity, mpsService, sessionSharingKey);
                }
                if (launchReference != null)
                {
                    appLaunchInfo.LaunchReference = launchReference;
                }
            }
            // getLaunchRef is always true when a reference is required, so this check sees the
            // outcome of that lookup. It throws when neither the address response nor the service
            // produced one.
            if (requireLaunchReference)
            {
                // Launch reference is required, so check if it exists
                if (appLaunchInfo.LaunchReference == null)
                {
                    WingPrivateLogger.LogLaunchReferencesNotSupported(_mpsSource.FarmConfig.Name);
                    throw new SourceIOException("Unable to obtain launch reference");
                }
            }
            if (useTicketing)
            {
                // A ticket returned with the address response is used as is, and is cached only
                // when a ticket tag exists to key it.
                var ticket = addressInfoAndMPSService.Ticket;
                if (ticket != null)
                {
                    appLaunchInfo.AccessToken = ticket;
                    if (supportsTicketTag)
                    {
                        RecordTicket(env, accessToken, ticketTag, ticket, _mpsSource.FarmConfig.TicketTimeToLive);
                    }
                }
                else
                {
                    // With ticketing on but no ticket and no tag, the launch cannot proceed.
                    if (!supportsTicketTag)
                    {
                        WingPrivateLogger.LogLaunchReferencesNotSupported(_mpsSource.FarmConfig.Name);
                        throw new SourceIOException("Ticketing not supported");
                    }
                    if (ticket == null && supportsTicketing)
                    {
                        // The ticket is fetched with the launch reference obtained above, which
                        // may be null, then cached under the tag with the same lifetime. Its
                        // request time is recorded separately from name resolution.
                        var ticketRequestTime = SystemTime.Now;
                        var ticketTimeToLive = _mpsSource.FarmConfig.TicketTimeToLive;

                        // Add additional timeout for RADE
                        if (Equals(appLaunchParams.PrimaryClientType, ClientType.RADE))
                        {
                            // RADE primary clients get the two lifetimes added together. For
                            // example, 2 minutes plus 3 minutes gives a 5 minute ticket.
                            ticketTimeToLive += _mpsSource.FarmConfig.RadeTicketTimeToLive;
                        }

                        ticket = GetTicket(env, TicketTypeCtxLogon, addressInfo.TicketTag, ticketTimeToLive, launchReference, mpsService);
                        RecordTicket(env, accessToken, ticketTag, ticket, ticketTimeToLive);
                        appLaunchInfo.TicketRequestDuration = (long)(SystemTime.Now - ticketRequestTime).TotalMilliseconds;
                        appLaunchInfo.AccessToken = ticket;
                    }
                    else
                    {
                        // Reached when a tag exists but the token does not use ticketing; the
                        // client then receives the original access token.
                        appLaunchInfo.AccessToken = accessToken;
                    }
                }
            }
            else
            {
                appLaunchInfo.AccessToken = accessToken;
            }

            // App Protection parameters
            appLaunchInfo.AppProtectionScreenCapture = addressInfoAndMPSService.AppProtectionScreenCapture;
            appLaunchInfo.AppProtectionKeyLogging = addressInfoAndMPSService.AppProtectionKeyLogging;
            // Set without condition; the two app protection values come straight from the address
            // response.
            appLaunchInfo.IsProtected = true;

            return appLaunchInfo;
        }

        /// <summary>
        /// Records the ticket to relevant session and operation ticket caches.
        /// </summary>
        private void RecordTicket(Context env, AccessToken accessToken, string ticketTag, MPSAuthTicket ticket, TimeSpan ttl)
        {
            var farmName = _mpsSource.FarmConfig.Name;
            var ticketCacheForSession = TicketCacheUtilities.GetTicketCacheForSession(env.UserEnvironment, farmName, accessToken);
            // Either cache may be null, in which case that store is skipped. Only the session
            // cache is given the time to live.
            ticketCacheForSession?.storeTicket(ticketTag, ticket.TicketValue, farmName, ttl);
            var ticketCacheForOperation = TicketCacheUtilities.GetTicketCacheForOperation(env);
            ticketCacheForOperation?.storeTicket(ticketTag, ticket.TicketValue, farmName);
        }

        private static bool CheckCanUseTicketing(AccessToken accessToken)
        {
            // Only tokens that implement SupportsTicketing and report UsesTicketing qualify; any
            // other token type, or null, yields false.
            return accessToken is SupportsTicketing && ((SupportsTicketing)accessToken).UsesTicketing;
        }

        /// <summary>
        /// Filters the provided cookies.  All cookies with target equal to "next" (case insensitive) are
        /// converted to name/value pairs and returned.
        /// </summary>
        private static NameValuePair[] FilterCookies(IEnumerable<ClientCookie> cookies)
        {
            // A null input yields null rather than an empty array, and no matching cookies yields
            // an empty array.
            if (cookies == null)
            {
                return null;
            }
            return cookies
                .Where(t => Strings.EqualsIgnoreCase("next", t.Target))
                .Select(t => new NameValuePair(t.Name, t.Value))
                .ToArray();
        }

        /// <summary>
        /// Requires an access token before calling the facade. Transaction failures are mapped in a
        /// fixed order: the three known error ids first, then the desktop-unavailable table, then
        /// the access status converter, and finally a generic SourceIOException. For example,
        /// ErrorId "ConnectionRefused" matches none of the literals and becomes a
        /// DesktopUnavailableException of type CONNECTION_REFUSED.
        /// </summary>
        private AddressInfoSSKAndMPSService GetAddress(Context env, string appName, string deviceId, string clientName, bool alternate, MPSAddressingType requestedAddressType, string friendlyName, string hostId, string hostIdType, string sessionId, NameValuePair[] cookies, ClientType clientType, string retryKey, LaunchOverride launchOverride, bool? isPrelaunch, bool? disableAutoLogoff, Guid? tenantId, string anonymousUserId, List<string> zoneIds)
        {
            var accessToken = env.getAccessToken(_mpsSource.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException("Access token required for address transaction", _mpsSource.Name, _mpsSource, null);
            }
            try
            {
                return _mpsSource.FarmFacade.GetAddress(env, appName, deviceId, clientName, alternate, requestedAddressType, friendlyName, hostId, hostIdType, sessionId, cookies, clientType, retryKey, launchOverride, isPrelaunch, disableAutoLogoff, tenantId, anonymousUserId, zoneIds);
            }
            catch (TransactionStatusException tse)
            {
                if ("UnsupportedClientType".Equals(tse.ErrorId))
                {
                    throw new UnsupportedResourceOperationException("UnsupportedClientType", appName, tse);
                }
                if ("Disallowed".Equals(tse.ErrorId))
                {
                    throw new PolicyException(PolicyException.LaunchDisallowed, appName, tse);
                }
                if ("ActiveSessionLimitReached".Equals(tse.ErrorId))
                {
                    throw new SessionLimitExceededException(tse);
                }
                var desktopUnavailableException = ConvertToDesktopException(tse);
                if (desktopUnavailableException != null)
                {
                    throw desktopUnavailableException;
                }
                System.Exception accessTokenException = AccessStatusConverter.convertToException(tse, "Access token exception in address transaction", accessToken, _mpsSource.Name, _mpsSource, _mpsSource);
                throw accessTokenException ?? new SourceIOException(tse);
            }
        }

        /// <summary>
        /// Error ids from address transactions that become DesktopUnavailableException. The static
        /// constructor fills it once, and two ids share NO_AVAILABLE_WORKSTATION.
        /// </summary>
        private static readonly Dictionary<string, DesktopUnavailableErrorType> ERROR_TYPE_MAP = new Dictionary<string, DesktopUnavailableErrorType>();
        static MPSLaunchImpl()
        {
            ERROR_TYPE_MAP["NoAvailableWorkstation"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["CharlotteMFServerOverloaded"] = DesktopUnavailableErrorType.NO_AVAILABLE_WORKSTATION;
            ERROR_TYPE_MAP["ConnectionRefused"] = DesktopUnavailableErrorType.CONNECTION_REFUSED;
            ERROR_TYPE_MAP["WorkstationInMaintenance"] = DesktopUnavailableErrorType.WORKSTATION_IN_MAINTENANCE;
        }

        /// <summary>
        /// When sendIdentity is false, a null token is passed to the facade, so a missing token is
        /// only an error when identity is sent. Failures are wrapped directly in SourceIOException,
        /// without the access status conversion used for address and ticket transactions.
        /// </summary>
        private string GetLaunchRef(Context ctxt, LaunchType launchType, string ticketTag, TimeSpan timeToLive, bool sendIdentity, MPSService mpsService, string sessionSharingKey)
        {
            try
            {
                AccessToken accessToken = null;
                if (sendIdentity)
                {
                    accessToken = ctxt.getAccessToken(_mpsSource.Name);
                    if (accessToken == null)
                    {
                        throw new AccessTokenRequiredException("Access token required for launch reference transaction", _mpsSource.Name, _mpsSource, null);
                    }
                }
                var deviceId = ctxt.ClientDeviceInfo.DeviceId;
                return _mpsSource.FarmFacade.GetLaunchRef(ctxt, launchType.Name, ticketTag, timeToLive, deviceId, accessToken, mpsService, sessionSharingKey);
            }
            catch (TransactionStatusException tse)
            {
                throw new SourceIOException(tse);
            }
        }

        /// <summary>
        /// Specified parameters used when requesting a launch reference.
        /// </summary>
        private class LaunchType
        {
            private LaunchType(string name)
            {
                Name = name;
            }
            public string Name { get; private set; }

            /// <summary>
            /// Only these two instances exist because the constructor is private. Their Name is the
            /// launch type string sent to the facade.
            /// </summary>
            public static readonly LaunchType IcaLaunchType = new LaunchType("ICA");
            public static readonly LaunchType RadeLaunchType = new LaunchType("RADE");
        }

        /// <summary>
        /// Needs an access token like GetAddress. A failed transaction is converted by the access
        /// status converter when it can be, and otherwise wrapped in SourceIOException.
        /// </summary>
        private MPSAuthTicket GetTicket(Context env, string ticketType, string ticketTag, TimeSpan timeToLive, string launchReference, MPSService mpsService)
        {
            var accessToken = env.getAccessToken(_mpsSource.Name);
            if (accessToken == null)
            {
                throw new AccessTokenRequiredException("Access token required for ticket transaction", _mpsSource.Name, _mpsSource, null);
            }
            try
            {
                return _mpsSource.FarmFacade.GetTicket(env, accessToken, ticketType, ticketTag, timeToLive, launchReference, mpsService);
            }
            catch (TransactionStatusException tse)
            {
                System.Exception accessException = AccessStatusConverter.convertToException(tse, "Access token exception in ticket transaction", accessToken, _mpsSource.Name, _mpsSource, _mpsSource);
                throw accessException ?? new SourceIOException(tse);
            }
        }
        
        
        private static DesktopUnavailableException ConvertToDesktopException(TransactionStatusException tse)
        {
            var type = ERROR_TYPE_MAP.GetOrDefault(tse.ErrorId);
            // When the error id has no mapped type, null is returned and GetAddress moves on to
            // the access status conversion.
            return type != null ? new DesktopUnavailableException(type, tse) : null;
        }
    }
}
