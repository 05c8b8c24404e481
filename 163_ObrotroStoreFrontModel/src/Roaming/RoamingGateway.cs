/*
 * Describes one roaming gateway: its address, logon settings, secure ticket authority URLs, trust
 * certificates and callback URL. Derived flags tell whether it can authenticate users and whether
 * it can route HDX. Gateways uses HdxRoutingCapable to decide whether UsedForHDXOnly logon is
 * allowed. Clone and UpdateFrom copy every settable value into new STA and certificate
 * collections, and two methods turn the gateway into StoreGateway and NetscalerGateway objects,
 * with GetStoreGateway refusing gateways that cannot authenticate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.Roaming
{
    public class RoamingGateway : IConfigObject, ICommonGateway
    {
        public string Id { get; private set; }
        public string Name { get; set; }
        public bool Default { get; set; }
        public Edition Edition { get; set; }
        public GatewayVersion Version { get; set; }
        public GatewayLogonType Logon { get; set; }
        public GatewayLogonType SmartCardFallback { get; set; }
        public Certificates NetScalerTrustCertificates{ get; set; }
        public string NetScalerGatewayMode { get; set; }

        /// <summary>
        /// Path appended to a callback base URL. The CallbackUrl setter looks for it ignoring case.
        /// </summary>
        private const string CallbackPostfix = "ObneZoService/AuthService.asmx";
        private Uri callbackUrl;
        public Uri CallbackUrl
        {
            get
            {
                return callbackUrl;
            }
            set
            {
                // If the value is null, or the value contains the string CallbackPostfix then just save it, it means its has been already set and we dont
                // want to mangle it
                if (value == null || value.AbsoluteUri.ToLower().Contains(CallbackPostfix.ToLower()))
                {
                    callbackUrl = value;
                    return;
                }

                // Attempt to extend the uri so that it contains the correct ObneZoService path and if successful save it
                Uri authUri;
                // TryCreate resolves the postfix against the base the way a relative link is
                // resolved. A base path ending in a slash gets the postfix added after it, while a
                // base path of /a/b keeps /a/ and drops b. If resolving fails, the setter stores
                // nothing and the earlier value stays.
                if (Uri.TryCreate(value, CallbackPostfix, out authUri))
                {
                    callbackUrl = authUri;
                    return;
                }
            }
        }

        public string RWMode { get; set; }
        public string Deployment { get; set; }
        public Uri Location { get; set; }
        public Uri GslbLocation { get; set; }
        public bool SessionReliability { get; set; }
        public bool RequestTicketTwoStas { get; set; }
        public string IpAddress { get; set; }
        public bool StasUseLoadBalancing { get; set; }
        public TimeSpan StasBypassDuration { get; set; }
        /// <summary>
        /// Replaced only through UpdateFrom, which puts a cloned collection in place, so callers
        /// change the STA list's contents rather than the list itself.
        /// </summary>
        public SecureTicketAuthorityUrls SecureTicketAuthorityUrls { get; private set; }

        /// <summary>
        /// Needs an absolute Location and a logon type other than None or UsedForHDXOnly.
        /// </summary>
        public bool AuthenticationCapable
        {
            get { return Location != null && !string.IsNullOrEmpty(Location.AbsoluteUri) && (Logon != GatewayLogonType.None && Logon != GatewayLogonType.UsedForHDXOnly); }
        }

        public bool HdxRoutingCapable
        {
            get
            {
                // Needs at least one STA URL and a Location. Gateways.InsertItem uses this to
                // refuse UsedForHDXOnly logon.
                return SecureTicketAuthorityUrls != null &&
                    SecureTicketAuthorityUrls.Any() &&
                    (Location != null &&
                    !string.IsNullOrEmpty(Location.AbsoluteUri));
            }
        }

        public bool NetScalerImport { get; set; }

        /// <summary>
        /// The STA and certificate collections are created here, so HdxRoutingCapable, UpdateFrom
        /// and the conversion methods read them without null checks.
        /// </summary>
        public RoamingGateway(string id)
        {
            Id = id;
            Edition = Edition.Enterprise;
            Deployment = "Appliance";
            RWMode = "NONE";
            Logon = GatewayLogonType.None;
            SmartCardFallback = GatewayLogonType.None;
            SecureTicketAuthorityUrls = new SecureTicketAuthorityUrls();
            StasBypassDuration = TimeSpan.FromHours(1);
            NetScalerTrustCertificates = new Certificates();
        }

        public RoamingGateway Clone()
        {
            // Id is passed to the constructor because its setter is private. UpdateFrom then
            // copies everything else.
            var c = new RoamingGateway(Id);
            c.UpdateFrom(this);
            return c;
        }

        /// <summary>
        /// Copies every settable value except Id. CallbackUrl passes through its setter again, but
        /// a value that already holds the postfix is stored unchanged. The STA collection is cloned
        /// into a new SecureTicketAuthorityUrls whose entries are the same objects as the source's.
        /// </summary>
        public void UpdateFrom(RoamingGateway source)
        {
            Name = source.Name;
            Logon = source.Logon;
            Location = source.Location;
            CallbackUrl = source.CallbackUrl;
            Default = source.Default;
            Deployment = source.Deployment;
            Edition = source.Edition;
            RWMode = source.RWMode;
            SmartCardFallback = source.SmartCardFallback;
            Version = source.Version;
            RequestTicketTwoStas = source.RequestTicketTwoStas;
            SessionReliability = source.SessionReliability;
            IpAddress = source.IpAddress;
            StasBypassDuration = source.StasBypassDuration;
            StasUseLoadBalancing = source.StasUseLoadBalancing;
            SecureTicketAuthorityUrls = source.SecureTicketAuthorityUrls.Clone();
            NetScalerImport = source.NetScalerImport;
            NetScalerTrustCertificates = source.NetScalerTrustCertificates.Clone();
            NetScalerGatewayMode = source.NetScalerGatewayMode;
            GslbLocation = source.GslbLocation;
        }

        public StoreGateway GetStoreGateway()
        {
            // Throws when Location is missing or the logon is None or UsedForHDXOnly, so callers
            // should check AuthenticationCapable first.
            if (!AuthenticationCapable)
            {
                throw new Exception(string.Format("Gateway {0} does not support authentication", Name));
            }

            // The STA entries are copied into a new List, but the entries themselves are the same
            // objects.
            var storeGateway = new StoreGateway(Id)
            {
                Address = IpAddress,
                Name = Name,
                RequestTicketTwoSTAs = RequestTicketTwoStas,
                SecureTicketAuthorityUrls = new List<SecureTicketAuthorityUrl>(SecureTicketAuthorityUrls),
                SessionReliability = SessionReliability,
                StasBypassDuration = StasBypassDuration,
                StasUseLoadBalancing = StasUseLoadBalancing,
                NetScalerTrustCertificates = NetScalerTrustCertificates.Clone()
            };

            // Location cannot be null here because of the check above. Authority is the host plus
            // any non-default port.
            storeGateway.Hostnames.Add(Location.Authority);
            if (GslbLocation != null) storeGateway.Hostnames.Add(GslbLocation.Authority);

            return storeGateway;
        }

        /// <summary>
        /// Location must be non-null, because its Host is read without a check. No capability check
        /// is made here.
        /// </summary>
        public NetscalerGateway GetAuthenticationGateway()
        {
            var authGateway = new NetscalerGateway(Id);

            // One member for the gateway location and, if there is a GSLB location, one more for it
            authGateway.Members.Add(new Member { Address = IpAddress, Name = Location.Host, NetScalerTrustCertificates = NetScalerTrustCertificates.Clone() });

            if (GslbLocation != null)
            {
                // Both members share IpAddress and each gets its own certificate copy. They differ
                // only by host name, which, unlike Authority, leaves out the port.
                authGateway.Members.Add(new Member { Address = IpAddress, Name = GslbLocation.Host, NetScalerTrustCertificates = NetScalerTrustCertificates.Clone() });
            }

            if (CallbackUrl != null)
            {
                // The endpoint id is "Callback" followed directly by the gateway id; for example,
                // id gw1 gives "Callbackgw1".
                authGateway.NetscalerEndpoints.Add(new NetscalerEndpoint(string.Format("Callback{0}", Id))
                {
                    WebServiceUri = CallbackUrl
                });
            }
            return authGateway;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
