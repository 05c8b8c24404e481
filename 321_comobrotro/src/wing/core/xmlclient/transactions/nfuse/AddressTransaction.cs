/*
 * Requests the address of a published application or of an existing session from the broker, and
 * exposes what comes back. A caller sets the input properties (the name to resolve, client
 * details, launch overrides and logon data) and then runs TransactImpl. TransactImpl builds a
 * TRequestAddress, sends it as a single message under the launch override's access token, and
 * parses the TResponseAddress into the properties with private setters. Building the request first
 * runs capability discovery on MPSService, before any code reads MPSService.Capabilities. Parsing
 * passes error ids to the inherited error handlers, then fills in the server address, the optional
 * SSL relay, CGP and UDP addresses, and the ticket.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using com.obrotro.authentication;
using com.obrotro.authentication.tokens;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.transactions;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.core.xmlclient.util;
using com.obrotro.wing.types;
using com.obrotro.wing.util;
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WingImpl.Adaptors;
using NFuseProtocol;
using Obrotro.DeliveryServices.Authentication.CredentialSecurity;
using Private.Logging;

namespace com.obrotro.wing.core.xmlclient.transactions.nfuse {
    /// <summary>
    /// A transaction used to retrieve the address of an application or content. 
    /// </summary>
    /// <version>%I%, %G%</version>
    /// <since>XenApp/RalveVan 4.0</since>
    public class AddressTransaction : NFuseAccessConditionTransaction {
        private readonly IFeatureToggleState featureToggleState;

        /// <summary>
        /// Retry delay reported when a retry-required response carries no positive hint of its own.
        /// For example, a hint of 0 or -1 becomes 5, while 12 stays 12.
        /// </summary>
        private const int defaultRetryDelayHint = 5;

        /// <summary>
        /// Sent as the addresstype of the request's ServerAddress element; the constructor fixes it
        /// for the life of the instance.
        /// </summary>
        private readonly string addressType;

        /// <summary>
        /// Creates a new AddressTransaction with the given NFuse protocol handler based on which Unity address
        /// type is being requested.
        /// </summary>
        /// <param name="ioConfig">the config to talk to the XML broker with</param>
        /// <param name="mpsService">the service source to use</param>
        /// <param name="requestedAddressType">the requested address type</param>
        /// <since>XenApp/RalveVan 4.0</since>
        public AddressTransaction(IOConfig ioConfig, MPSService mpsService, String requestedAddressType) : base(ioConfig, mpsService) {
            this.addressType = requestedAddressType;
            this.featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
        }
        
        /// <summary>
        /// Must be set before TransactImpl runs: its AccessToken is read there without a null
        /// check, and ParseResponse reads it again for the ticket identity and for some error
        /// paths.
        /// </summary>
        public LaunchOverride LaunchOverride { private get; set; }

        public string DeviceId { private get; set; }
        
        /// <summary>
        /// Required, because BuildRequest throws InternalException when it is null. It becomes the
        /// application name, or the InName of a session name when HostId, HostIdType and SessionId
        /// are all set.
        /// </summary>
        public string NameToResolve { private get; set; }

        /// <summary>
        /// Read only on the workstation-unavailable error path, to name the resource; NameToResolve
        /// is used when it is null.
        /// </summary>
        public string ResourceFriendlyName { private get; set; }

        public string ClientName { private get; set; }
        
        public bool UseAlternateAddress { private get; set; }
        
        public bool IsNoLoadBias { private get; set; }
        
        /// <summary>
        /// Sent only together with ClientAddressType; if either one is null, neither is sent.
        /// </summary>
        public string ClientAddress { private get; set; }

        public string ClientAddressType { private get; set; }
        
        public NameValuePair[] ClientCookies { private get; set; }

        public ClientType ClientType { private get; set; }

        /// <summary>
        /// HostId, HostIdType and SessionId together switch GetName to a session name; if any of
        /// them is null, the request names an application instead.
        /// </summary>
        public string HostId { private get; set; }

        public string HostIdType { private get; set; }

        public string SessionId { private get; set; }

        public string RetryKey { private get; set; }
        
        /// <summary>
        /// Nullable so that an unset value differs from false. The anonymous-actions element is
        /// sent only when this or DisableAutoLogoff has a value, and each is written with
        /// bool.ToString, so as True or False.
        /// </summary>
        public bool? IsPrelaunch { private get; set; }

        public bool? DisableAutoLogoff { private get; set; }

        /// <summary>
        /// Setting this or AnonymousUserId makes BuildRequest send anonymous credentials in place
        /// of any credentials taken from the access token.
        /// </summary>
        public Guid? TenantId { private get; set; }

        public string AnonymousUserId { private get; set; }
        
        /// <summary>
        /// Sent as client zone elements only when the zone preference toggle is on, or when no
        /// toggle service could be resolved.
        /// </summary>
        public string[] ClientZoneNames { private get; set; }

        /// <summary>
        /// When set, BuildRequest adds remote credentials built from it, and ParseResponse builds
        /// the ticket from its Ticket instead of the response's ticket.
        /// </summary>
        public EncryptedVdaLogonData EncryptedVdaLogonData { private get; set; }

        /// <summary>
        /// Properties with private setters from here on are written only by ParseResponse and
        /// SetUdpAddress, so they are meaningful only after TransactImpl returns.
        /// </summary>
        public string SessionSharingKey { get; private set; }

        public string ServerAddress { get; private set; }

        public XMLAddressType ServerAddressType { get; private set; }

        /// <summary>
        /// Cleared to null on every parse and set again only when the response has an SSL relay
        /// element; its type keeps any earlier value.
        /// </summary>
        public string SslRelayAddress { get; private set; }

        public XMLAddressType SslRelayAddressType { get; private set; }

        public string TicketTag { get; private set; }

        public string CgpAddress { get; private set; }

        public XMLAddressType CgpAddressType { get; private set; }

        public string LaunchReference { get; private set; }

        /// <summary>
        /// Stays null unless the response carried a non-empty ticket or EncryptedVdaLogonData was
        /// set.
        /// </summary>
        public MPSAuthTicket Ticket { get; private set; }

        public string ZoneUid { get; private set; }

        public string ZoneName { get; private set; }

        public bool RendezvousEnabled { get; private set; }

        public string VdaAuthInfo { get; private set; }

        public bool AppProtectionScreenCaptureRequired { get; private set; }

        public bool AppProtectionKeyLoggingRequired { get; private set; }

        /// <summary>
        /// An input, despite sitting among the results. When the app-protection toggle is on, true
        /// adds a capability entry to the request's session context.
        /// </summary>
        public bool AppProtectionCapable { get; set; }

        /// <summary>
        /// The port to use for Web Sockets connections.
        /// Only used if WebSocketsRequest was sent and an adequate Receiver version is present
        /// </summary>
        public string WebSocketPort { get; private set; }

        /// <summary>
        /// This value indicating which address to use when using connecting to HDX over UDP.
        /// </summary>
        public XMLUdpAddressPreference UdpAddressPreference { get; private set; }

        /// <summary>
        /// The UDP addresses are filled only when the UDP preference is UseUdp or
        /// UdpWithFallbackToTcp, and each one only if the response has that entry.
        /// </summary>
        public string UdpIcaServerAddress { get; private set; }
        public XMLAddressType UdpIcaServerAddressType { get; private set; }
        
        public string UdpCgpServerAddress { get; private set; }
        public XMLAddressType UdpCgpServerAddressType { get; private set; }

        public string UdpHtmlServerAddress { get; private set; }
        public XMLAddressType UdpHtmlServerAddressType { get; private set; }

        public string UdpDtlsServerAddress { get; private set; }
        public XMLAddressType UdpDtlsServerAddressType { get; private set; }

        /// <summary>
        /// The steps run in this order: the access-token check, then building the request, sending
        /// it with the same token, and parsing the single response.
        /// </summary>
        public override void TransactImpl() {
            AOLogEventSource.Tracer.EntryTrace("Address Transact");

            CheckIntegratedAuthCapability(LaunchOverride.AccessToken);
            
            var request = BuildRequest();
            var response = SendAndReceiveSingleNFuseMessage<TRequestAddress, TResponseAddress>(request, LaunchOverride.AccessToken);
            ParseResponse(response);
        }

        private TRequestAddress BuildRequest() {
            // We need to discover if common credentials
            // is supported before we can create the NFuse request.
            CapabilitiesDiscoverer.discoverCapabilities(MPSService, ioConfig, null, null);
            
            // The request is filled field by field below. Later steps can overwrite earlier ones,
            // as the anonymous credentials do.
            var request = new TRequestAddress();

            // Checked only after capability discovery has run, so discovery still happens for a
            // request that then fails here.
            if (NameToResolve == null)
            {
                throw new InternalException(InternalException.ErrorId_InternalError);
            }

            request.Name = GetName();
            request.ClientType = ToStringOrNull(ClientType);
            if (ClientAddress != null && ClientAddressType != null) {
                request.ClientAddress = new TClientAddress {
                    addresstype = ClientAddressType,
                    ClientAddress = ClientAddress
                };
            }
            // The server address element is always sent and carries the requested address type,
            // whatever the other inputs are.
            request.ServerAddress = new TServerAddress {
                addresstype = addressType
            };
            // Each name/value pair becomes one cookie element; a null array leaves ClientCookie
            // unset.
            if (ClientCookies != null) {
                request.ClientCookie = CollectionUtils.ConvertArray(ClientCookies, cc => new TClientCookie {
                    name = cc.Name,
                    ClientCookie = cc.Value,
                });
            }

            // GetFlags returns null rather than an empty array when no flag applies.
            request.Flags = GetFlags();
            AccessToken accessToken = LaunchOverride.AccessToken;
            // A null token or a guest token sends no credentials here. SIDs are included only when
            // QueryServiceRequiresSids asks for them.
            if (accessToken != null && !(accessToken is GuestToken))
            {
                bool requiresSids = QueryServiceRequiresSids(accessToken);
                request.Credentials = AccessTokenConverter.accessTokenToNFuseCredentials(accessToken, requiresSids, ScopeGuid);
            }
            request.RetryKey = RetryKey;
            request.DeviceId = DeviceId;
            request.ClientName = ClientName;
            // The converter's result may be null, which the app-protection step below handles by
            // creating a context.
            request.SessionContext = AccessConditionsConverter.accessConditionsToNFuseSessionContext(AccessConditions);
            var featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
            // The capability entry is added only when a toggle service exists, the named toggle is
            // on and AppProtectionCapable is true.
            if (featureToggleState != null && featureToggleState.IsEnabled("Obrotro.StoreFront.AppProtectionPolicy.Control") && AppProtectionCapable)
            {
                if (request.SessionContext == null)
                {
                    request.SessionContext = new TSessionContext();
                }

                var appProtectionCapable = new TSessionContextEntry
                {
                    name = "Obrotro-AppProtection-Capable", SessionContextEntry = "True"
                };
                // Arrays have a fixed size, so existing entries are copied to a list, extended and
                // copied back. For example, two entries become three, with the capability entry
                // last.
                if (request.SessionContext.SessionContextEntry != null)
                {
                    var sessionContextEntries = request.SessionContext.SessionContextEntry.ToList();
                    sessionContextEntries.Add(appProtectionCapable);
                    request.SessionContext.SessionContextEntry = sessionContextEntries.ToArray();
                }
                else
                {
                    request.SessionContext.SessionContextEntry = new []{appProtectionCapable};
                }
            }

            // Needs the SESSION_SHARING capability, an ICA_30 client type and a launch override
            // whose token has an account identity. The domain and user name come from that
            // identity.
            if (IsSessionSharingSupported()) {
                var sessionSettings = new TSessionSettings {
                    DomainName = accessToken.AccountIdentity.getAuthority(),
                    UserName = accessToken.AccountIdentity.getAccount(),
                    FarmName = ToStringOrNull(LaunchOverride.PublisherName),
                    ColorDepth = ToStringOrNull(LaunchOverride.ColorDepth),
                    EncryptionLevel = ToStringOrNull(LaunchOverride.EncryptionLevel),
                    AudioQuality = ToStringOrNull(LaunchOverride.AudioQuality),
                    DisplaySize = ToStringOrNull(LaunchOverride.DisplaySize),
                    SpecialFolderRedirection = ICAConstants.boolToIcaConstant(LaunchOverride.SpecialFolderRedirectionEnabled, null),
                    VirtualCOMPortEmulation = ICAConstants.boolToIcaConstant(LaunchOverride.VirtualCOMPortEnabled, null),
                    COMPortMapping = ICAConstants.boolToIcaConstant(LaunchOverride.COMPortMappingEnabled, null),
                    ClientPrinterPortMapping = ICAConstants.boolToIcaConstant(LaunchOverride.ClientPrinterPortMapping, null),
                    ClientPrinterSpooling = ICAConstants.boolToIcaConstant(LaunchOverride.ClientPrinterSpooling, null),
                    TWIDisableSessionSharing = ICAConstants.boolToIcaConstant(this.LaunchOverride.TWIDisableSessionSharing, null),
                    EnableSessionSharing = ICAConstants.boolToIcaConstant(this.LaunchOverride.EnableSessionSharing, null),
                };

                request.SessionSettings = sessionSettings;
            }
            
            // Remote credentials carry the encrypted password, user, domain and ticket hash. The
            // algorithm version is the CredentialSecurity version in use, cast to int.
            if (EncryptedVdaLogonData != null) {
                request.RemoteRequest = new TRemoteRequest {
                    RemoteCredentials = new TRemoteCredentials {
                        RemoteDomain = new TRemoteDomain {
                            RemoteDomain = EncryptedVdaLogonData.AccountInfo.Domain,
                            type = EncryptedVdaLogonData.AccountInfo.DomainType
                        },
                        RemoteEncryptedPassword = new TRemoteEncryptedPassword {
                            algVersion = (int)CredentialSecurity.VersionToUse,
                            encoding = EncryptedVdaLogonData.EncryptedDataEncoding,
                            RemoteEncryptedPassword = EncryptedVdaLogonData.EncryptedData
                        },
                        RemoteUserName = EncryptedVdaLogonData.AccountInfo.Username,
                        RemoteTicketHash = EncryptedVdaLogonData.TicketHash,
                        type = EncryptedVdaLogonData.LogonDataType
                    }
                };
            }

            // Each value is sent only if it is set; the other one stays null inside the element.
            if (DisableAutoLogoff != null || IsPrelaunch != null) {
                request.AnonymousActions = new TAnonymousActions {
                    DisableAutoLogoff = DisableAutoLogoff == null ? null : DisableAutoLogoff.ToString(),
                    PreLaunch = IsPrelaunch == null ? null : IsPrelaunch.ToString(),
                };
            }

            // Replaces any credentials set from the access token above. A TenantId is written in
            // the Guid's default string form.
            if (TenantId != null || AnonymousUserId != null) {
                request.Credentials = new TCredentials {
                    AnonymousUser = "Anonymous",
                    TenantId = TenantId == null ? null : TenantId.ToString(),
                    AnonymousUserId = AnonymousUserId
                };
            }

            // A missing toggle service counts as enabled here, unlike the app-protection check,
            // which requires the service.
            if (featureToggleState == null || featureToggleState.IsEnabled("Obrotro.DeliveryServices.ZonePreference"))
            {
                if (ClientZoneNames != null)
                {
                    request.ClientZone = ClientZoneNames.Select(name => new TClientZone { ZoneName = name }).ToArray();
                }
            }

            // Logs the application name or, for a session request, the session id, because GetName
            // fills only one of the two.
            AOLogEventSource.Tracer.AddressRequest(ObrotroServer, request.Name.AppName ?? request.Name.SessionName.SessionId, request.RetryKey);
            return request;
        }

        /// <summary>
        /// For example, with HostId, HostIdType and SessionId "5" set, this returns a SessionName
        /// with InName equal to NameToResolve. With SessionId null, the same inputs return AppName
        /// equal to NameToResolve.
        /// </summary>
        private TName GetName() {
            if (HostId != null && HostIdType != null && SessionId != null) {
                THostId hostId = new THostId {
                    type = HostIdType, 
                    HostId = HostId
                };
                TSessionName sessionName = new TSessionName {
                    InName = NameToResolve,
                    HostId = hostId,
                    SessionId = SessionId
                };
                return new TName {
                    SessionName = sessionName
                };
            } else {
                return new TName {
                    AppName = NameToResolve
                };
            }
        }

        /// <summary>
        /// For example, UseAlternateAddress true, IsNoLoadBias false and ACCEPT_IPV6 present give
        /// [alt-addr, multi-addr]. When none applies, the result is null.
        /// </summary>
        private string[] GetFlags() {
            var flags = new List<string>();
            if (UseAlternateAddress) {
                flags.Add("alt-addr");
            }
            if (IsNoLoadBias) {
                flags.Add("no-load-bias");
            }
            if (MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6)) {
                flags.Add("multi-addr");
            }
            return flags.Count == 0 ? null : flags.ToArray();
        }

        /// <summary>
        /// Error ids are passed to one of three error handlers according to their value, and the
        /// response fields are read after that.
        /// </summary>
        private void ParseResponse(TResponseAddress addressResponse) {
            if (addressResponse.ErrorId != null) {
                if (addressResponse.ErrorId.Equals("retry-required")) {
                    Dictionary<string,object> errorValues = new Dictionary<string,object>();
                    // The delay, reason and retry key are passed to the error handler in a
                    // dictionary. For example, RetryDelayHint 0 gives 5.
                    int retry = defaultRetryDelayHint;
                    if (addressResponse.RetryDelayHint > 0) {
                        retry = addressResponse.RetryDelayHint;
                    }
                    errorValues["RetryDelayHint"] = retry;
                    errorValues["RetryReason"] = addressResponse.RetryReason;
                    errorValues["RetryKey"] = addressResponse.RetryKey;

                    AOLogEventSource.Tracer.AddressRetryResponse(addressResponse.RetryReason, addressResponse.RetryKey, retry, ObrotroServer);
                    
                    HandleResponseError(addressResponse, errorValues);
                } else if (addressResponse.ErrorId.Equals("no-available-workstation") || addressResponse.ErrorId.Equals("connection-refused") || 
                           addressResponse.ErrorId.Equals("workstation-in-maintenance")) {
                    // These three ids send the user identity and a display name to the handler,
                    // using the friendly name when one is set.
                    string displayedResourceName = ResourceFriendlyName ?? NameToResolve;
                    handleResponseError(addressResponse, LaunchOverride.AccessToken.UserIdentity, displayedResourceName);
                } else {
                    handleResponseError(addressResponse);
                }
            }

            // The ticket from EncryptedVdaLogonData wins over the response's ticket. A token
            // without an account identity gets an anonymous client identity.
            if (!string.IsNullOrEmpty(addressResponse.Ticket) || EncryptedVdaLogonData != null) {
                AccountIdentity accountIdentity = LaunchOverride.AccessToken.AccountIdentity ?? new AccountIdentity("Client", "Anonymous", null);
                Ticket = new MPSAuthTicket(EncryptedVdaLogonData != null ? EncryptedVdaLogonData.Ticket : addressResponse.Ticket, accountIdentity);
            }
            
            LaunchReference = addressResponse.LaunchRef;

            SslRelayAddress = null;
            var sslRelayAddress = addressResponse.SSLRelayAddress;
            if (sslRelayAddress != null) {
                SslRelayAddress = sslRelayAddress.SSLRelayAddress;
                SslRelayAddressType = XMLAddressType.parse(sslRelayAddress.addresstype);
            }

            // UDP is considered only when the response has a UDP element and the HDX-over-UDP
            // feature is enabled; otherwise the preference is UseTcp.
            UdpAddressPreference = addressResponse.UDPAddress != null && HdxOverUdpUtilities.IsFeatureEnabled() ? XMLUdpAddressPreference.Parse(addressResponse.UDPAddress.preference) : XMLUdpAddressPreference.UseTcp;
            
            // Throws when the response has no server address, so the assignments below always get
            // an entry.
            var svrAddress = ChooseServerAddress(addressResponse.ServerAddress);
            
            ServerAddress = svrAddress.ServerAddress;
            ServerAddressType = XMLAddressType.parse(svrAddress.addresstype);

            // Parse can return null for a value it does not recognise. That value is logged and
            // replaced with UseTcp before the check below reads it.
            if (UdpAddressPreference == null) {
                WingPrivateLogger.LogUnrecognisedUdpAddressPreference(ObrotroServer, addressResponse.UDPAddress == null ? "(missing)" : addressResponse.UDPAddress.preference);
                UdpAddressPreference = XMLUdpAddressPreference.UseTcp;
            }

            // Only these two preferences read the UDP addresses. A UDP element is present here,
            // because the null case was mapped to UseTcp above.
            if (UdpAddressPreference == XMLUdpAddressPreference.UseUdp || UdpAddressPreference == XMLUdpAddressPreference.UdpWithFallbackToTcp) {
                SetUdpAddress(addressResponse.UDPAddress);
            }

            TicketTag = addressResponse.TicketTag;
            
            // Without a CGP element, CgpAddress and its type keep any earlier values.
            if (addressResponse.CGPAddress != null) {
                CgpAddress = addressResponse.CGPAddress.CGPAddress;
                CgpAddressType = XMLAddressType.parse(addressResponse.CGPAddress.addresstype);
            }

            SessionSharingKey = addressResponse.SessionSharingKey;
            WebSocketPort = addressResponse.WebSocketPort;
            ZoneUid = addressResponse.ZoneUid;
            ZoneName = addressResponse.ZoneName;
            RendezvousEnabled = addressResponse.RendezvousEnabled;
            VdaAuthInfo = addressResponse.VdaAuthInfo;
            AppProtectionKeyLoggingRequired = addressResponse.AppProtectionKeyLoggingRequired;
            AppProtectionScreenCaptureRequired = addressResponse.AppProtectionScreenCaptureRequired;

            AOLogEventSource.Tracer.AddressResponse(ServerAddress, SessionSharingKey, ZoneName, TicketTag, LaunchReference, ObrotroServer);
        }

        /// <summary>
        /// CGP, DTLS, HTML and ICA entries are handled the same way. An unsupported protocol is
        /// only logged, while an address type outside SupportedUdpAddressType throws. The address
        /// and type are stored before that check, so they stay set even when it throws.
        /// </summary>
        private void SetUdpAddress(TUDPAddress udpAddress) {
          
            var gotUdpAddress = false;
            if (udpAddress.CGP != null) {
                if (!IsAddressProtocolSupported(udpAddress.CGP.protocol)) {
                    string unsupportedCGPAddresses = string.Format("{0}({1})", udpAddress.CGP.CGP, udpAddress.CGP.protocol);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedCGPAddresses);
                }
                
                UdpCgpServerAddress = udpAddress.CGP.CGP;
                UdpCgpServerAddressType = XMLAddressType.parse(udpAddress.CGP.addresstype);
                if (!SupportedUdpAddressType(UdpCgpServerAddressType)) {
                    string unsupportedCGPAddresses = string.Format("{0}({1})", udpAddress.CGP.CGP, udpAddress.CGP.addresstype);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedCGPAddresses);
                    throw new InternalException("Unsupported UDP CGP Address provided in AddressTransaction");
                }
                gotUdpAddress = true;
            }

            if (udpAddress.DTLS != null) {
                if (!IsAddressProtocolSupported(udpAddress.DTLS.protocol)) {
                    string unsupportedDTLSAddresses = string.Format("{0}({1})", udpAddress.DTLS.DTLS, udpAddress.DTLS.protocol);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedDTLSAddresses);
                }
                
                UdpDtlsServerAddress = udpAddress.DTLS.DTLS;
                UdpDtlsServerAddressType = XMLAddressType.parse(udpAddress.DTLS.addresstype);
                if (!SupportedUdpAddressType(UdpDtlsServerAddressType)) {
                    string unsupportedDTLSAddresses = string.Format("{0}({1})", udpAddress.DTLS.DTLS, udpAddress.DTLS.addresstype);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedDTLSAddresses);
                    throw new InternalException("Unsupported UDP DTLS Address provided in AddressTransaction");
                }
                gotUdpAddress = true;
            }

            if (udpAddress.HTML != null) {
                if (!IsAddressProtocolSupported(udpAddress.HTML.protocol)) {
                    string unsupportedDTLSAddresses = string.Format("{0}({1})", udpAddress.HTML.HTML, udpAddress.HTML.protocol);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedDTLSAddresses);
                }
                
                UdpHtmlServerAddress = udpAddress.HTML.HTML;
                UdpHtmlServerAddressType = XMLAddressType.parse(udpAddress.HTML.addresstype);
                if (!SupportedUdpAddressType(UdpHtmlServerAddressType)) {
                    string unsupportedDTLSAddresses = string.Format("{0}({1})", udpAddress.HTML.HTML, udpAddress.HTML.addresstype);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedDTLSAddresses);
                    throw new InternalException("Unsupported UDP HTML Address provided in AddressTransaction");
                }
                gotUdpAddress = true;
            }

            if (udpAddress.ICA != null) {
                if (!IsAddressProtocolSupported(udpAddress.ICA.protocol)) {
                    string unsupportedICAAddresses = string.Format("{0}({1})", udpAddress.ICA.ICA, udpAddress.ICA.protocol);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedICAAddresses);
                }
                
                UdpIcaServerAddress = udpAddress.ICA.ICA;
                UdpIcaServerAddressType = XMLAddressType.parse(udpAddress.ICA.addresstype);
                if (!SupportedUdpAddressType(UdpIcaServerAddressType)) {
                    string unsupportedICAAddresses = string.Format("{0}({1})", udpAddress.ICA.ICA, udpAddress.ICA.addresstype);
                    WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedICAAddresses);
                    throw new InternalException("Unsupported UDP ICA Address provided in AddressTransaction");
                }
                gotUdpAddress = true;
            }
            
            // Under UseUdp, a response with no UDP entry at all is an error; under
            // UdpWithFallbackToTcp, the method returns with no UDP address set.
            if (!gotUdpAddress && UdpAddressPreference == XMLUdpAddressPreference.UseUdp) {
                WingPrivateLogger.LogNoUdpAddressReturned(ObrotroServer, udpAddress.preference);
                throw new InternalException("No UDPAddress provided in AddressTransaction");
            }
        }

        /// <summary>
        /// Compares ToString forms, so a null type gives a null string that matches nothing and is
        /// rejected. Only DNS, DNS_PORT, IPv4, IPv4_PORT and PORT pass.
        /// </summary>
        private bool SupportedUdpAddressType(XMLAddressType xmlAddressType) {
            string udpAddressType = xmlAddressType == null ? null : xmlAddressType.ToString();
            return udpAddressType == XMLAddressType.DNS.ToString() || udpAddressType == XMLAddressType.DNS_PORT.ToString() || udpAddressType == XMLAddressType.IPv4.ToString() || udpAddressType == XMLAddressType.IPv4_PORT.ToString() || udpAddressType == XMLAddressType.PORT.ToString();
        }
        
        /// <summary>
        /// Always returns the first entry; extra entries and unsupported protocols only cause
        /// logging. For example, [ipv6, ipv4] without ACCEPT_IPV6 returns the ipv6 entry, after
        /// logging both the multiple-address and the unsupported-address messages.
        /// </summary>
        private TServerAddress ChooseServerAddress(TServerAddress[] xmlServerAddressResponse) {
            if (xmlServerAddressResponse == null || xmlServerAddressResponse.Length == 0) {
                WingPrivateLogger.LogNoServerAddressReturned(ObrotroServer);
                throw new InternalException("No ServerAddress provided in AddressTransaction");
            }

            var result = xmlServerAddressResponse[0];

            // Two Cases
            // 1) Client is Hydra Client, and we shouldn't possibly get multiple server addresses
            // 2) Client is IPv4/IPv6 client and V1/V2 Client or new Receiver
            // In case (1) ignore 2nd (and 3rd) address to retain same behavior as XenApp5
            // in case (2) use the first address and recommend to check if there's an IPv6 address
            if (xmlServerAddressResponse.Length > 1) {
                WingTraceHelper.Tracer.WriteWarning("RequestAddress returned more than one server address");
                // The multiple-address message is logged only when the service lacks ACCEPT_IPV6;
                // the trace warning above is written in either case.
                if (!MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6)) {
                    WingPrivateLogger.LogMoreThanOneServerAddressReturned(ObrotroServer);
                }
            }
            // All unsupported entries are joined with spaces into one log message, each shown as
            // address(protocol).
            if (xmlServerAddressResponse.Any(a => !IsAddressSupported(a))) {
                var unsupportedCGPAddresses = xmlServerAddressResponse.Where(a => !IsAddressSupported(a)).Select(a => string.Format("{0}({1})", a.ServerAddress, a.protocol));
                string unsupportedServerAddresses = string.Join(" ", unsupportedCGPAddresses);
                WingPrivateLogger.LogUnsupportedAddressesReturned(ObrotroServer, unsupportedServerAddresses);
            }

            return result;
        }

        private bool IsAddressSupported(TServerAddress addr) {
            return IsAddressProtocolSupported(addr.protocol);
        }

        /// <summary>
        /// A null or empty protocol counts as ipv4. "ipv6" passes only with ACCEPT_IPV6, and any
        /// other value fails.
        /// </summary>
        private bool IsAddressProtocolSupported(string protocol) {
            bool ipV6ClientSupport = MPSService.Capabilities.Contains(MPSServiceCapabilityType.ACCEPT_IPV6);
            bool isAddressV4 = string.IsNullOrEmpty(protocol) || protocol == "ipv4";
            bool isAddressV6 = protocol == "ipv6";

            return isAddressV4 || (isAddressV6 && ipV6ClientSupport);
        }
        
        private bool IsSessionSharingSupported() {
            // All four conditions must hold; they are checked in order, so LaunchOverride is
            // tested for null before its token is read.
            bool result = MPSService.Capabilities.Contains(MPSServiceCapabilityType.SESSION_SHARING) &&
                          ClientType.ICA_30.Equals(ClientType) &&
                          this.LaunchOverride != null && 
                          this.LaunchOverride.AccessToken.AccountIdentity != null;
            return result;
        }

        /// <summary>
        /// Lets optional enum and object inputs stay null in the request instead of becoming empty
        /// strings.
        /// </summary>
        private string ToStringOrNull(object obj)
        {
            if (obj != null)
            {
                return obj.ToString();
            }

            return null;
        }
    }
}
