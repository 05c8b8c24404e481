/*
 * Decides which configured gateway, if any, a request came through, using the headers and
 * addresses in a GatewayContext. Both public entry points run one private routine. It collects
 * candidate IP addresses and the first X-Obrotro-Via host, then tries a host-plus-certificate
 * match, a host-only match and finally an address-only match, in that order. All match routines
 * share FindMatchingGateways, which keeps configuration order, and build results through the
 * nested GatewayMatch. Only the host-only path can return false; the address path returns true
 * even when nothing matched.
 */
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.FeatureToggle;
using Obrotro.DeliveryServices.ServiceLocator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class GatewayDetector
    {
        public static readonly Tracer tracer = TraceHelper.Tracer;

        private readonly IFeatureToggleState featureToggleState;

        private readonly string serviceName;

        private readonly List<GatewayConfiguration> gateways;

        private readonly string[] gatewayNames;

        /// <summary>
        /// A null list becomes empty, so nothing can match. The list is kept by reference, but
        /// gatewayNames is a snapshot taken here, so gateways added later are matched but not named
        /// in log messages. The toggle service is looked up once and may be null.
        /// </summary>
        public GatewayDetector(List<GatewayConfiguration> gateways, string serviceName)
        {
            this.gateways = gateways ?? new List<GatewayConfiguration>();
            this.gatewayNames = this.gateways.Select(gw => gw.GatewayName).ToArray();
            this.serviceName = serviceName;
            this.featureToggleState = ServiceLocation.GetInstanceOrDefault<IFeatureToggleState>();
        }

        /// <summary>
        /// Returns false only when a Via host is present, no gateway matches it, and
        /// allowAccessViaUnknownGateway is false. A true result can still come with a null state.
        /// </summary>
        public bool TryDetectGateway(
            GatewayContext context, out DetectedGatewayState detectedGatewayState, bool allowAccessViaUnknownGateway = false)
        {
            return this.TryDetectGateway(context, true, allowAccessViaUnknownGateway, out detectedGatewayState);
        }

        /// <summary>
        /// Makes the same decision as TryDetectGateway but never calls GatewayLogger; verbose
        /// tracing still runs.
        /// </summary>
        public bool TryDetectGatewayNoLogging(
            GatewayContext context, out DetectedGatewayState detectedGatewayState, bool allowAccessViaUnknownGateway = false)
        {
            return this.TryDetectGateway(context, false, allowAccessViaUnknownGateway, out detectedGatewayState);
        }

        private bool TryDetectGateway(
            GatewayContext context, bool log, bool allowAccessViaUnknownGateway, out DetectedGatewayState detectedGatewayState)
        {
            tracer.WriteVerbose("Attempting to detect gateway for data:\r\n{0}", context);
            // Addresses are gathered first because the host paths also use them to break ties
            // between gateways that share a host name.
            List<IPAddress> ipAddresses = GetIPAddresses(context);
            var hostname = GetObrotroViaHostname(context);

            // The trust match is only an extra first attempt; when it finds nothing, the host and
            // address paths below still run.
            if (this.IsTrustBasedGatewayDetectionEnabled())
            {
                var obrotroTrustCertificate = GetObrotroTrustCertificate(context);
                if (obrotroTrustCertificate != null)
                {
                    tracer.WriteVerbose("Attempting to detect gateway using X-Obrotro-TrustCertRef");
                    // With no Via host this finds nothing, because MatchesHost never equates a
                    // null host with a non-null name.
                    detectedGatewayState = this.FindGatewayByHostnameAndTrustCertificate(hostname, ipAddresses, obrotroTrustCertificate);
                    if (detectedGatewayState != null)
                    {
                        tracer.WriteVerbose("Success: {0}\r\nDetected:{1}", true, detectedGatewayState);
                        return true;
                    }

                    tracer.WriteVerbose("Failed to detect gateway using X-Obrotro-TrustCertRef");
                }
            }

            if (hostname != null)
            {
                detectedGatewayState = this.FindGatewayByHostname(hostname, ipAddresses);
                // allowAccessViaUnknownGateway forces success but leaves the state null when
                // nothing matched, so callers must check the state too.
                var gatewayDetected = allowAccessViaUnknownGateway || detectedGatewayState != null;
                if (log && !gatewayDetected)
                {
                    GatewayLogger.LogGatewayUntrusted(this.serviceName, context, this.gatewayNames);
                }
                tracer.WriteVerbose("Success: {0}\r\nDetected:{1}", gatewayDetected, detectedGatewayState);

                return gatewayDetected;
            }

            // Reached only when X-Obrotro-Via is missing or has no non-empty entry. The request is
            // then accepted whatever the outcome.
            detectedGatewayState = this.FindGatewayByAddress(ipAddresses);
            if (log && detectedGatewayState == null)
            {
                // A failed address match is logged only when the request claimed a gateway through
                // X-Obrotro-Gateway.
                if (!string.IsNullOrEmpty(context.ObrotroGateway))
                {
                    GatewayLogger.LogGatewayExpectedButNotDetectedWarning(this.serviceName, context, this.gatewayNames);
                }
            }

            tracer.WriteVerbose("Success: true\r\nDetected:{0}", detectedGatewayState);
            return true;
        }

        /// <summary>
        /// Example: gateways A and B both list host h, and the request addresses include B's
        /// address X but not A's. The tie-break picks B, with Hostname h and, if B's host
        /// identifier has no address, Address X. If neither gateway has a matching address, A wins
        /// as first configured.
        /// </summary>
        private DetectedGatewayState FindGatewayByHostname(string hostname, List<IPAddress> addresses)
        {
            var detectedGateways = this.FindMatchingGateways(this.gateways, id => MatchesHost(hostname, id)).ToArray();

            if (detectedGateways.Length == 0)
            {
                return null;
            }
            if (detectedGateways.Length == 1)
            {
                return detectedGateways[0].ToDetectedState();
            }

            var detectedState = detectedGateways
                .Select(
                    match => new
                                 {
                                     match,
                                     matchingAddressIdentifier = match.Gateway.Identifiers.FirstOrDefault(id => MatchesAddress(addresses, id))
                                 })
                .Where(m => m.matchingAddressIdentifier != null)
                .Select(m => m.match.ToDetectedState(m.matchingAddressIdentifier));

            return detectedState.FirstOrDefault() ?? detectedGateways.Select(m => m.ToDetectedState()).FirstOrDefault();
        }

        /// <summary>
        /// Uses the same tie-break as FindGatewayByHostname, but a single identifier must match
        /// both the host and the thumbprint. The thumbprint is copied into the result.
        /// </summary>
        private DetectedGatewayState FindGatewayByHostnameAndTrustCertificate(
            string hostname, List<IPAddress> addresses, string certificateThumbprint)
        {
            var detectedGateways =
                this.FindMatchingGateways(this.gateways, id => MatchesHost(hostname, id) && MatchesCertificate(certificateThumbprint, id)).ToArray();

            if (detectedGateways.Length == 0)
            {
                return null;
            }
            if (detectedGateways.Length == 1)
            {
                return detectedGateways[0].ToDetectedState(certificateThumbprint);
            }

            var detectedState = detectedGateways
                .Select(
                    match => new
                                 {
                                     match,
                                     matchingAddressIdentifier = match.Gateway.Identifiers.FirstOrDefault(id => MatchesAddress(addresses, id))
                                 })
                .Where(m => m.matchingAddressIdentifier != null)
                .Select(m => m.match.ToDetectedState(certificateThumbprint, m.matchingAddressIdentifier));

            return detectedState.FirstOrDefault() ?? detectedGateways[0].ToDetectedState(certificateThumbprint);
        }

        /// <summary>
        /// No tie-break here: the first configured gateway with any identifier whose address is in
        /// the list wins.
        /// </summary>
        private DetectedGatewayState FindGatewayByAddress(List<IPAddress> ipAddresses)
        {
            var detectedState =
                FindMatchingGateways(this.gateways, id => MatchesAddress(ipAddresses, id)).Select(match => match.ToDetectedState())
                                                                                           .FirstOrDefault();

            return detectedState;
        }

        /// <summary>
        /// For each gateway, in list order, finds the first identifier that passes the test and
        /// drops gateways with none. The query is lazy; callers either materialise it with ToArray
        /// or stop at FirstOrDefault, so each gateway is tested at most once per call.
        /// </summary>
        private IEnumerable<GatewayMatch> FindMatchingGateways(IEnumerable<GatewayConfiguration> gatewaysToSearch, Func<GatewayIdentifier, bool> identifierTest)
        {
            var match = gatewaysToSearch
                .Select(gateway => new
                                        {
                                            gateway,
                                            identifier = gateway.Identifiers.FirstOrDefault(identifierTest)
                                        })
                .Where(m => m.identifier != null)
                .Select(m => new GatewayMatch(m.gateway, m.identifier));

            return match;
        }

        /// <summary>
        /// Uses an ordinal, case-insensitive comparison with no trimming, so a Via entry with
        /// surrounding spaces does not match.
        /// </summary>
        private static bool MatchesHost(string hostname, GatewayIdentifier identifier)
        {
            return identifier != null && identifier.Name != null && string.Equals(hostname, identifier.Name, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// IPAddress equality also requires the same address family, so an IPv4 address does not
        /// equal its IPv4-mapped IPv6 form.
        /// </summary>
        private static bool MatchesAddress(List<IPAddress> addresses, GatewayIdentifier identifier)
        {
            return identifier != null && identifier.Address != null && addresses.Contains(identifier.Address);
        }

        /// <summary>
        /// Enabled when no toggle service is registered or the named toggle is on.
        /// </summary>
        private bool IsTrustBasedGatewayDetectionEnabled()
        {
            return this.featureToggleState == null
                || this.featureToggleState.IsEnabled("Obrotro.StoreFront.Roaming.NetScalerConfiguration");
        }

        /// <summary>
        /// An identifier with no thumbprint list never matches.
        /// </summary>
        private static bool MatchesCertificate(string certificateThumbprint, GatewayIdentifier identifier)
        {
            return identifier != null && identifier.CertificateTrustThumbprints != null &&
                   identifier.CertificateTrustThumbprints.Contains(certificateThumbprint, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the first non-empty comma entry, untrimmed. "a,b" gives "a"; ",," gives null,
        /// which sends detection to the address path.
        /// </summary>
        private static string GetObrotroViaHostname(GatewayContext context)
        {
            if (string.IsNullOrEmpty(context.ObrotroVia))
            {
                return null;
            }

            var hostname = context.ObrotroVia
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault();

            return hostname;
        }

        private static string GetObrotroTrustCertificate(GatewayContext context)
        {
            if (string.IsNullOrEmpty(context.ObrotroTrustCertRef))
            {
                return null;
            }

            var certificateThumbprint = context.ObrotroTrustCertRef
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault();

            return certificateThumbprint;
        }

        /// <summary>
        /// Candidates come in this order: each X-Forwarded-For entry, the remote address, then
        /// X-Obrotro-Via-VIP. Order does not affect matching, which only tests membership. Example:
        /// "a, b" splits into "a" and " b", and ParseIPString trims the second.
        /// </summary>
        private static List<IPAddress> GetIPAddresses(GatewayContext context)
        {
            var proxyAddreses = (context.ForwardedFor ?? "")
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var addressStrings = proxyAddreses.Concat(new[] { context.RemoteAddress })
                                              .Concat(
                                                  new[]
                                                      {
                                                          context.ObrotroViaVip, 
                                                      });

            var ip = addressStrings.Select(ParseIPString)
                              .WhereNotNull()
                              .ToList();
            return ip;
        }

        /// <summary>
        /// Returns null for null or whitespace-only input and for text ParseIpAddress cannot parse.
        /// A parse failure is traced with the untrimmed string.
        /// </summary>
        private static IPAddress ParseIPString(string ipString)
        {
            if (string.IsNullOrEmpty(ipString))
            {
                return null;
            }

            var trimmed = ipString.Trim();
            if (string.IsNullOrEmpty(trimmed))
            {
                return null;
            }

            var ipAddress = HostnameUtilities.ParseIpAddress(trimmed);
            if (ipAddress == null)
            {
                tracer.WriteWarning("Failed to parse ip address '{0}'", ipString);
            }

            return ipAddress;
        }

        /// <summary>
        /// Binds a gateway to the identifier that made it match, so results report that
        /// identifier's name and address rather than those of the gateway's other identifiers.
        /// </summary>
        private class GatewayMatch
        {
            private readonly GatewayConfiguration gateway;
            private readonly GatewayIdentifier identifier;

            public GatewayMatch(GatewayConfiguration gateway, GatewayIdentifier identifier)
            {
                if (gateway == null)
                {
                    throw new ArgumentNullException("gateway");
                }
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier");
                }

                this.gateway = gateway;
                this.identifier = identifier;
            }

            public GatewayConfiguration Gateway
            {
                get { return this.gateway; }
            }

            /// <summary>
            /// Name and address come from the matched identifier; each is taken from
            /// secondaryIdentifier only when missing. Example: matched {Name h, Address null} plus
            /// secondary {Address X} gives Hostname h, Address X.
            /// </summary>
            public DetectedGatewayState ToDetectedState(GatewayIdentifier secondaryIdentifier = null)
            {
                return new DetectedGatewayState(
                    this.Gateway.GatewayName,
                    this.identifier.Name ?? (secondaryIdentifier != null ? secondaryIdentifier.Name : null),
                    this.identifier.Address ?? (secondaryIdentifier != null ? secondaryIdentifier.Address : null));
            }

            /// <summary>
            /// Applies the same filling rule and adds a required thumbprint. A string first
            /// argument selects this overload.
            /// </summary>
            public DetectedGatewayState ToDetectedState(string trustCertificateThumbprint, GatewayIdentifier secondaryIdentifier = null)
            {
                if (trustCertificateThumbprint == null)
                {
                    throw new ArgumentNullException("trustCertificateThumbprint");
                }

                return new DetectedGatewayState(
                    this.Gateway.GatewayName,
                    this.identifier.Name ?? (secondaryIdentifier != null ? secondaryIdentifier.Name : null),
                    this.identifier.Address ?? (secondaryIdentifier != null ? secondaryIdentifier.Address : null),
                    trustCertificateThumbprint);
            }
        }
    }
}
