using System;
using System.Collections.Generic;
using System.ComponentModel;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// A claim whose value is the gateway cluster name and whose properties carry the request
    /// evidence.
    /// </summary>
    [Localizable(false)]
    public class GatewayClaim : Claim
    {
        /// <summary>
        /// Claim type used to find gateway claims; lookups compare it ordinally, so the text must
        /// stay exactly as it is.
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.accessGateway";
        public static readonly string ValueTypeName = "string";
        /// <summary>
        /// These property keys are read back by GatewayClaimExtensions; renaming one hides the
        /// stored values.
        /// </summary>
        public static readonly string GatewayHeaderProperty = "gatewayHeader";
        public static readonly string GatewayVipHeaderProperty = "gatewayVipHeader";
        public static readonly string XforwardedForProperty = "xForwardedFor";
        public static readonly string RemoteAddressProperty = "remoteAddress";
        public static readonly string GatewayTrustCertRefHeaderProperty = "gatewayTrustCertHeader";

        /// <summary>
        /// Protected so the claim is built only through CreateGatewayClaim, which always fills all
        /// five properties.
        /// </summary>
        protected GatewayClaim(IClaimsPrincipal subject, string issuer, string original, string clusterName, IDictionary<string, string> props) 
            : base(subject, ClaimTypeName, clusterName, ValueTypeName, issuer, original, props)
        {}

        public static Claim CreateGatewayClaim(IClaimsPrincipal subject, string issuer, string original, string clusterName, GatewayEvidence evidence)
        {
            // The cluster name becomes the claim value, so an empty one is refused.
            if (string.IsNullOrEmpty(clusterName))
            {
                throw new ArgumentNullException("clusterName");
            }
            // Without evidence every property is still added but set to null, so readers always
            // find the keys.
            bool gotEvidence = evidence != null;
            var props = new Dictionary<string, string>()
            {
                {GatewayHeaderProperty, gotEvidence?evidence.GatewayHeader:null},
                {GatewayVipHeaderProperty, gotEvidence?evidence.GatewayVipHeader:null},
                {XforwardedForProperty, gotEvidence?evidence.XforwardedForHeader:null},
                {RemoteAddressProperty, gotEvidence?evidence.RemoteServer:null},
                {GatewayTrustCertRefHeaderProperty, gotEvidence?evidence.GatewayTrustCertRefHeader:null},
            };
            return new GatewayClaim(subject, issuer, original, clusterName, props);
        }

        /// <summary>Checks if a given <see cref="Claim" /> is compatible with the <see cref="GatewayClaim" /> contract.</summary>
        /// <param name="claim">The claim to check for its compatibility.</param>
        /// <returns>True/false depending on whether the passed <see cref="Claim"/> is a <see cref="GatewayClaim"/> claim.</returns>
        public static bool IsGatewayClaim(Claim claim)
        {
            // Null check first because the extension method reads ClaimType without one.
            return claim != null && claim.IsGatewayClaim();
        }

        /// <summary>Returns the <see cref="Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway.GatewayEvidence" /> of the given <see cref="Claim" />
        /// if the claim conforms to the <see cref="GatewayClaim" /> contract or <c>null</c> otherwise.</summary>
        /// <param name="claim">The claim to get the evidence from.</param>
        /// <returns>The <see cref="GatewayEvidence" />.</returns>
        public static GatewayEvidence GatewayEvidence(Claim claim)
        {
            // The null checks in these wrappers make them usable on a claim that may be missing,
            // unlike the extension methods.
            if (claim == null)
            {
                return null;
            }
            return claim.GatewayEvidence();
        }

        /// <summary>Gets the gateway header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The gateway header specified in the claim or <c>null</c>.</returns>
        public static string GatewayHeader(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }
            return claim.GatewayHeader();
        }

        /// <summary>Gets the vip gateway header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The vip gateway header specified in the claim or <c>null</c>.</returns>
        public static string GatewayVipHeader(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }
            return claim.GatewayVipHeader();
        }

        /// <summary>Gets the trust certificate reference header specified in a <see cref="GatewayClaim" /> or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param> 
        /// <returns>The trust certificate reference header specified in the claim or <c>null</c>.</returns>
        public static string TrustCertRefHeader(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }
            return claim.GatewayTrustCertRefHeader();
        }

        /// <summary>Returns the X-Forwarded-For header value from a <see cref="Claim" /> claim if the latter was derived
        /// from an X-Forwarded-For header or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param>
        /// <returns>The X-Forwarded-For header value or <c>null</c>.</returns>
        public static string XforwardedFor(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }
            return claim.XforwardedFor();
        }

        /// <summary>Gets the remote address specified in a <see cref="GatewayClaim" />, or <c>null</c>.</summary>
        /// <param name="claim">An instance of <see cref="Claim" />, expected to conform to the gateway claim format.</param>
        /// <returns>The remote address specified in the claim or <c>null</c>.</returns>
        public static string RemoteAddress(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }
            return claim.RemoteAddress();
        }   
    }
}
