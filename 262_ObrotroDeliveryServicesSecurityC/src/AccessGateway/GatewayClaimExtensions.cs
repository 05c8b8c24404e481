using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    public static class GatewayClaimExtensions
    {
        /// <summary>Checks if a given <see cref="Claim" /> is compatible with the <see cref="GatewayClaim" /> contract.</summary>
        /// <param name="claim">The claim to check for its compatibility.</param>
        /// <returns>True/false depending on whether the passed <see cref="Claim"/> is a <see cref="GatewayClaim"/> claim.</returns>
        public static bool IsGatewayClaim(this Claim claim)
        {
            // Ordinal comparison: a differently cased type is not a gateway claim.
            return string.CompareOrdinal(claim.ClaimType, GatewayClaim.ClaimTypeName) == 0;
        }
        /// <summary>Returns the cluster name specified in a <see cref="GatewayClaim" />, or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param>
        /// <returns>The cluster name specified in the claim or <c>null</c>.</returns>
        public static string ClusterName(this Claim claim)
        {
            // Returns null for any other claim type instead of its value.
            return claim.IsGatewayClaim() ? claim.Value : null;
        }

        private static string GetClaimProperty(this Claim claim, string propertyName)
        {
            // Only the property name is checked; a null claim throws from IsGatewayClaim.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }
            // Any non-gateway claim or missing key returns null; a key that is present but holds
            // null also yields null.
            if (!claim.IsGatewayClaim() || claim.Properties == null || !claim.Properties.ContainsKey(propertyName))
            {
                return null;
            }
            return claim.Properties[propertyName];
        }

        /// <summary>Returns the <see cref="Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway.GatewayEvidence" /> of the given <see cref="Claim" />
        /// if the claim conforms to the <see cref="GatewayClaim" /> contract or <c>null</c> otherwise.</summary>
        /// <param name="claim">The claim to get the evidence from.</param>
        /// <returns>The <see cref="GatewayEvidence" />.</returns>
        public static GatewayEvidence GatewayEvidence(this Claim claim)
        {
            // Values read from the claim may be null, unlike a fresh GatewayEvidence whose fields
            // start empty.
            if (!claim.IsGatewayClaim())
            {
                return null;
            }
            // Each property read repeats the gateway type check; this is harmless but means five
            // lookups.
            var evidence = new GatewayEvidence(){
                GatewayHeader = claim.GatewayHeader(),
                GatewayVipHeader = claim.GatewayVipHeader(),
                RemoteServer = claim.RemoteAddress(),
                XforwardedForHeader = claim.XforwardedFor(),
                GatewayTrustCertRefHeader = claim.GatewayTrustCertRefHeader(),
            };
            return evidence;
        }
        /// <summary>Gets the gateway header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The gateway header specified in the claim or <c>null</c>.</returns>
        public static string GatewayHeader(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.GatewayHeaderProperty);
        }
        /// <summary>Gets the vip gateway header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The vip gateway header specified in the claim or <c>null</c>.</returns>
        public static string GatewayVipHeader(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.GatewayVipHeaderProperty);
        }

        /// <summary>Gets the client certificate validation result header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The gateway client cert hash reference header specified in the claim or <c>null</c>.</returns>
        public static string GatewayTrustCertRefHeader(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.GatewayTrustCertRefHeaderProperty);
        }

        /// <summary>Returns the X-Forwarded-For header value from a <see cref="Claim" /> claim if the latter was derived
        /// from an X-Forwarded-For header or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param>
        /// <returns>The X-Forwarded-For header value or <c>null</c>.</returns>
        public static string XforwardedFor(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.XforwardedForProperty);
        }

        /// <summary>Gets the remote address specified in a <see cref="GatewayClaim" />, or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param>
        /// <returns>The remote address specified in the claim or <c>null</c>.</returns>
        public static string RemoteAddress(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.RemoteAddressProperty);
        }

        /// <summary>
        /// Gets a list of <see cref="GatewayClaim" /> instances found in a claims principal.
        /// </summary>
        /// <param name="claimsPrincipal">Claims principal instance to get the gateway claims from.</param>
        /// <returns>The list of <see cref="GatewayClaim" /> instances.</returns>
        public static List<Claim> GatewayClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // Returns all matching claims in order; FirstGatewayClaim takes the first of the same
            // list.
            return Claim.FindClaims(claimsPrincipal.Claims, GatewayClaim.ClaimTypeName);
        }

        /// <summary>
        /// Gets the first gateway claim in a claims principal or <c>null</c>.
        /// </summary>
        /// <param name="claimsPrincipal"></param>
        /// <returns>The first gateway claim or <c>null</c>.</returns>
        public static Claim FirstGatewayClaim(this IClaimsPrincipal claimsPrincipal)
        {
            return Claim.FindClaims(claimsPrincipal.Claims, GatewayClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
