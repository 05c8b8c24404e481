/*
 * Works out which configured gateway, if any, a web request came through, and turns that into a
 * GatewayState for the caller. The constructor converts the configured gateways once into
 * identifier lists of addresses and host names. A shared detector matches those lists against the
 * request's headers and remote address. When token consistency is required and not waived, the
 * same detector runs on the gateway evidence stored in the token claims, and both detections must
 * agree. The detected gateway is then looked up in configuration by name. A TraceStatus object
 * collects each step and is written as one verbose trace.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects
{
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.GatewayIdentification;
    using Obrotro.DeliveryServices.ResourcesCommon.Models;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.Web.Route;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;

    using com.obrotro.wing.core;

    using Obrotro.DeliveryServices.CoreUtilities;

    public class GatewayRequestHandler
    {
        public static readonly Tracer Tracer = Obrotro.DeliveryServices.GatewayIdentification.TraceHelper.Tracer;

        /// <summary>
        /// Kept alongside the converted list because ToGatewayState needs the original entries
        /// (address, hosts and ports, Sta group), which it finds by name.
        /// </summary>
        private readonly GatewaysConfiguration gatewaysConfiguration;

        /// <summary>
        /// Built once in the constructor. Both the detector and the trace output read this list, so
        /// later changes to the configuration's gateway collection are not picked up.
        /// </summary>
        private readonly List<GatewayConfiguration> gateways;

        private readonly GatewayDetector gatewayDetector;
        
        public GatewayRequestHandler(GatewaysConfiguration gatewaysConfiguration)
        {
            if (gatewaysConfiguration == null)
            {
                throw new ArgumentNullException(nameof(gatewaysConfiguration));
            }

            this.gatewaysConfiguration = gatewaysConfiguration;
            this.gateways = ToGatewayData(gatewaysConfiguration);
            // The store name falls back to "?" when routing gives none.
            this.gatewayDetector = new GatewayDetector(this.gateways, GetStoreName());
        }

        /// <summary>
        /// Get the gateway value for the request.
        /// </summary>
        /// <param name="httpContext">HttpContextBase - provides the request</param>
        /// <param name="obneZoConsumer">obneZoConsumer - provides the claims</param>
        /// <param name="ignoreTokenStrictModeCheck"> Option for SSON with DA where token strict mode should be ignored.</param>
        /// <param name="gatewayState">Wing state: flag indicating if the rade request was made via a gateway</param>
        /// <param name="allowAccessViaUnknownGateway">
        ///     When true then access via unknown gateway is allowed (resulting in non-null returned GatewayState
        ///     where GatewayState.Address is not set).
        /// </param>
        /// <returns>True if we successfully determined that the request is consistent with the token, false otherwise.</returns>
        public bool TryGetGatewayStateFromRequest(
            HttpContextBase httpContext,
            IObneZoConsumer obneZoConsumer,
            bool ignoreTokenStrictModeCheck,
            out GatewayState gatewayState,
            bool allowAccessViaUnknownGateway = false)
        {
            Tracer.WriteVerbose("Detecting gateway from request.");

            if (httpContext == null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }

            // Request headers and the remote address are gathered into one context that both
            // detection and tracing use.
            var requestContext = RequestGatewayContextCreator.CreateGatewayContext(httpContext.Request);

            // The check runs only when configuration requires it and the caller has not waived it.
            // For example, RequireTokenConsistency true with ignoreTokenStrictModeCheck true gives
            // false.
            bool performTokenStrictModeCheck = !ignoreTokenStrictModeCheck && this.gatewaysConfiguration.RequireTokenConsistency;

            var traceStatus = new TraceStatus
            {
                RequestContext = requestContext,
                PerformConsistencyCheck = performTokenStrictModeCheck,
                Gateways = GetGatewayNames(),
            };

            DetectedGatewayState detectedGatewayState;
            bool statusSuccess = TryGetGatewayStateFromRequestInternal(requestContext, obneZoConsumer, performTokenStrictModeCheck, allowAccessViaUnknownGateway, traceStatus, out detectedGatewayState);
            traceStatus.ResultStatus = statusSuccess;
            Tracer.WriteVerbose("{0}", traceStatus);
            // On failure the out value is null. Callers must check the return value, because a
            // null state with a true return means no gateway rather than failure.
            if (!statusSuccess)
            {
                gatewayState = null;
                return false;
            }

            // A null state on success means the request was detected as not coming through any
            // gateway.
            if (detectedGatewayState == null)
            {
                Tracer.WriteInformation("No gateway detected");
            }
            else
            {
                Tracer.WriteInformation("Detected gateway: '{0}'", detectedGatewayState.GatewayName);
            }

            // The result can still be null if the detected name has no configuration entry; the
            // method still returns true in that case.
            gatewayState = ToGatewayState(detectedGatewayState);
            return true;
        }

        private GatewayState ToGatewayState(DetectedGatewayState detectedGatewayState)
        {
            if (detectedGatewayState == null)
            {
                return null;
            }

            var gatewayName = detectedGatewayState.GatewayName;
            // string.Equals here is ordinal and case-sensitive, and the first entry with the name
            // wins if names repeat.
            var gatewayConfig = this.gatewaysConfiguration.Gateways.FirstOrDefault(gw => gatewayName.Equals(gw.Name));

            if (gatewayConfig == null)
            {
                Tracer.WriteError("Gateway configuration should have entry for name '{0}'", gatewayName);
                return null;
            }

            // An address detected from the request takes precedence; the configured address is
            // used only when none was detected.
            var address = detectedGatewayState.Address != null
                ? detectedGatewayState.Address.ToString()
                : gatewayConfig.Address;

            // Picks the host-and-port entry whose host matches the detected host name, ignoring
            // case, so detected "GW1" matches configured "gw1". Otherwise it takes the first
            // entry, or null when the list is empty.
            var hap = gatewayConfig.HostsAndPorts.FirstOrDefault(hp => hp.Host.Equals(detectedGatewayState.Hostname, StringComparison.OrdinalIgnoreCase))
                ?? gatewayConfig.HostsAndPorts.FirstOrDefault();

            return new GatewayState
            {
                Name = gatewayName,
                Address = address,
                EnableSessionReliability = gatewayConfig.EnableSessionReliability,
                SSLProxyHost = hap,
                StaClient = WingStaClientUtilities.GetWingStaClient(gatewayConfig.StaGroup),
                UseTwoTickets = gatewayConfig.UseTwoTickets,
            };
        }

        /// <summary>
        /// Steps in order: detect from the request and stop on failure; succeed at once if no check
        /// is needed; fail if a gateway header arrived but no gateway was detected; then detect
        /// from the token claims and require both results to agree.
        /// </summary>
        private bool TryGetGatewayStateFromRequestInternal(GatewayContext requestContext, IObneZoConsumer obneZoConsumer, bool performTokenStrictModeCheck, bool allowAccessViaUnknownGateway, TraceStatus traceStatus, out DetectedGatewayState detectedGatewayState)
        {
            // Determine what gateway the request came through (if any).
            var requestDetectionSucceeded = this.gatewayDetector.TryDetectGateway(requestContext, out detectedGatewayState, allowAccessViaUnknownGateway);
            traceStatus.RequestDetectedGateway = detectedGatewayState;
            if (!requestDetectionSucceeded)
            {
                return false;
            }

            if (!performTokenStrictModeCheck)
            {
                return true;
            }

            // If we didn't detect a request via gateway (requestGateway == null) + if obrotro to is passed in the header
            // then we know that we should have detected a gateway.
            if (detectedGatewayState == null && !string.IsNullOrEmpty(requestContext.ObrotroGateway))
            {
                return false;
            }

            // Also ensure that the token was issued through the gateway that we detect with the request.
            var tokenContext = CreateContextFromClaims(obneZoConsumer.ClaimsPrincipal);
            traceStatus.TokenContext = tokenContext;

            // Stays null when the token carries no gateway evidence. A null here agrees only with
            // a request that was also detected as not coming through a gateway.
            DetectedGatewayState tokenGateway = null;
            bool tokenIdentificationFailed = false;

            if (tokenContext != null)
            {
                // The token pass uses the non-logging variant of detection. Its failure is
                // reported through LogTokenClaimsInconsistent below instead.
                tokenIdentificationFailed = !this.gatewayDetector.TryDetectGatewayNoLogging(tokenContext, out tokenGateway, allowAccessViaUnknownGateway);
            }
            traceStatus.TokenDetectedGateway = tokenGateway;

            if (tokenIdentificationFailed)
            {
                LogTokenClaimsInconsistent(requestContext, tokenContext);
                return false;
            }

            // When tokenGateway is null, then the token was issued directly on the external address.
            if (!this.GatewaysConsistent(detectedGatewayState, tokenGateway))
            {
                LogTokenClaimsInconsistent(requestContext, tokenContext);
                return false;
            }

            return true;
        }

        private static List<GatewayConfiguration> ToGatewayData(GatewaysConfiguration gatewaysConfiguration)
        {
            return gatewaysConfiguration.Gateways.Select(ToGatewayData).ToList();
        }

        private static GatewayConfiguration ToGatewayData(com.obrotro.wi.config.GatewayConfiguration gatewaysConfiguration)
        {
            // At most one entry, since the list starts from the single configured address.
            var addresses = new[] { gatewaysConfiguration.Address }.SelectIgnoringNulls(HostnameUtilities.ParseIpAddress).ToList();
            // Distinct uses the default case-sensitive comparer, so "GW1" and "gw1" count as two
            // names and force the multi-identifier branch.
            var names = gatewaysConfiguration.HostsAndPorts.Select(hp => hp.Host).Distinct().ToList();

            GatewayIdentifier[] identifiers;
            if (names.Count == 1 && addresses.Count == 1)
            {
                identifiers = new[]
                {
                    new GatewayIdentifier
                    {
                        Name = names.First(),
                        Address = addresses.First(),
                        CertificateTrustThumbprints = gatewaysConfiguration.CertificateTrustThumbprints,
                    },
                };
            }
            else
            {
                identifiers = addresses.Select(address => new GatewayIdentifier { Address = address, CertificateTrustThumbprints = gatewaysConfiguration.CertificateTrustThumbprints })
                .Concat(names.Select(name => new GatewayIdentifier { Name = name, CertificateTrustThumbprints = gatewaysConfiguration.CertificateTrustThumbprints }))
                .ToArray();
            }
            return new GatewayConfiguration(gatewaysConfiguration.Name, identifiers);
        }

        /// <summary>
        /// Reads only the first access-gateway claim. When it yields no evidence the method returns
        /// null, which the caller treats as a token issued without a gateway.
        /// </summary>
        private static GatewayContext CreateContextFromClaims(IClaimsPrincipal claimsPrincipal)
        {
            var claims = claimsPrincipal.Claims;
            var gatewaysClaim = Claim.FindClaims(claims, "uri:obrotro.deliveryservices.claim.accessGateway").FirstOrDefault();
            var gatewayEvidence = GatewayClaim.GatewayEvidence(gatewaysClaim);
            if (gatewayEvidence == null)
            {
                Tracer.WriteVerbose("Token contains no gateway claims");
                return null;
            }

            return new GatewayContext
            {
                ObrotroVia = gatewayEvidence.GatewayHeader,
                ObrotroViaVip = gatewayEvidence.GatewayVipHeader,
                ForwardedFor = gatewayEvidence.XforwardedForHeader,
                RemoteAddress = gatewayEvidence.RemoteServer,
                ObrotroTrustCertRef = gatewayEvidence.GatewayTrustCertRefHeader,
            };
        }

        /// <summary>
        /// Both null means both were detected as not coming through a gateway, and counts as
        /// consistent; exactly one null is a mismatch. Otherwise name, host name and address must
        /// all be equal. They are checked in that order, and only the first difference is traced.
        /// </summary>
        private bool GatewaysConsistent(DetectedGatewayState requestGateway, DetectedGatewayState tokenGateway)
        {
            if (requestGateway == null && tokenGateway == null)
            {
                return true;
            }

            if (requestGateway == null || tokenGateway == null)
            {
                return false;
            }

            // The static object.Equals copes with nulls, so two null values count as equal here
            // and for host name and address below.
            if (!Equals(requestGateway.GatewayName, tokenGateway.GatewayName))
            {
                Tracer.WriteError("Detected gateway mismatch on name: '{0}' and '{1}'", requestGateway.GatewayName, tokenGateway.GatewayName);
                return false;
            }

            if (!Equals(requestGateway.Hostname, tokenGateway.Hostname))
            {
                Tracer.WriteError("Detected gateway mismatch on hostname: {0} and {1}", requestGateway.Hostname, tokenGateway.Hostname);
                return false;
            }

            if (!Equals(requestGateway.Address, tokenGateway.Address))
            {
                Tracer.WriteError("Detected gateway mismatch on address: {0} and {1}", requestGateway.Address, tokenGateway.Address);
                return false;
            }

            return true;
        }

        private void LogTokenClaimsInconsistent(GatewayContext requestContext, GatewayContext tokenContext)
        {
            var gateways = this.GetGatewayNames();
            ResourcesLogger.LogTokenClaimsInconsistent(GetStoreName(), gateways, requestContext, tokenContext);
        }

        private static string GetStoreName()
        {
            return RoutingHelper.GetServiceName() ?? "?";
        }

        /// <summary>
        /// Returns an empty array when the list is null or empty. A gateway without a name is shown
        /// as "?".
        /// </summary>
        private string[] GetGatewayNames()
        {
            if (this.gateways.IsNullOrEmpty())
            {
                return new string[0];
            }

            return this.gateways.Select(gw => gw.GatewayName ?? "?").ToArray();
        }

        /// <summary>
        /// Collects the inputs and intermediate results of one detection so they can be written as
        /// a single trace entry.
        /// </summary>
        private class TraceStatus
        {
            public string[] Gateways { get; set; }

            public bool? PerformConsistencyCheck { get; set; }

            public GatewayContext RequestContext { get; set; }

            public DetectedGatewayState RequestDetectedGateway { get; set; }

            public GatewayContext TokenContext { get; set; }

            public DetectedGatewayState TokenDetectedGateway { get; set; }

            public bool ResultStatus { get; set; }

            public override string ToString()
            {
                // The strings below are built only when verbose tracing is on; otherwise a short
                // placeholder is returned.
                if (!Tracer.TraceVerbose)
                {
                    return "Verbose Tracing is off";
                }

                var result = $"Gateway found: '{GetGatewayString(this.RequestDetectedGateway)}', status code: '{this.ResultStatus}'.\r\n";

                string requestStr = $"Request data: \r\n{GetContextString(this.RequestContext)}\r\n\tPerformConsistencyCheck={this.PerformConsistencyCheck}\r\n\tIdentified Gateway={GetGatewayString(this.RequestDetectedGateway)}\r\n";

                string tokenStr = $"Token data: \r\n{GetContextString(this.TokenContext)}\r\n\tIdentified Gateway={GetGatewayString(this.TokenDetectedGateway)}";

                string configurationStr = $"Configuration data:\r\n\tRequireTokenConsistency={this.PerformConsistencyCheck}\r\n\tGateways:\r\n\t{this.Gateways.ToArrayString(",")}";

                return result + requestStr + tokenStr + configurationStr;
            }

            private string GetGatewayString(DetectedGatewayState gatewayState)
            {
                return gatewayState != null ? gatewayState.GatewayName : "(none)";
            }

            private string GetContextString(GatewayContext context)
            {
                // A missing context prints as an empty GatewayContext, so the trace layout stays
                // the same.
                return (context ?? new GatewayContext()).ToString();
            }
        }
    }
}
