/*
 * Carries the five header and address strings that a gateway claim records. Equality and hashing
 * work on the values of all five fields, so two evidence objects that hold the same strings
 * compare equal and hash alike.
 */
using System;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    public class GatewayEvidence
    {
        public GatewayEvidence()
        {
            // A new instance starts with all five fields as empty strings, not null.
            // GatewayClaimExtensions.GatewayEvidence fills fields from claim properties that can
            // be null, so evidence read back from a claim can differ from a fresh instance.
            GatewayVipHeader = GatewayTrustCertRefHeader = GatewayHeader = RemoteServer = XforwardedForHeader = 
                string.Empty;
        }
        
        public string XforwardedForHeader { get; set; }
        
        public string RemoteServer { get; set; }
        
        public string GatewayHeader { get; set; }
        
        public string GatewayVipHeader { get; set; }

        public string GatewayTrustCertRefHeader { get; set; }

        public override bool Equals(object other)
        {
            var evidence = other as GatewayEvidence;
            // Null, or any object that is not a GatewayEvidence, is never equal.
            if (evidence == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Object.Equals treats two nulls as equal and compares strings ordinally, field by
            // field.
            return Object.Equals(evidence.GatewayHeader, GatewayHeader)
                && Object.Equals(evidence.GatewayVipHeader, GatewayVipHeader)
                && Object.Equals(evidence.RemoteServer, RemoteServer)
                && Object.Equals(evidence.XforwardedForHeader, XforwardedForHeader)
                && Object.Equals(evidence.GatewayTrustCertRefHeader, GatewayTrustCertRefHeader)
                ;
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-by-397 chain wrap on overflow instead of throwing. Null
            // fields add 0, which agrees with Equals treating two nulls as equal.
            unchecked
            {
                var hashCode = (GatewayHeader != null ? GatewayHeader.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (GatewayVipHeader != null ? GatewayVipHeader.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (RemoteServer != null ? RemoteServer.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (XforwardedForHeader != null ? XforwardedForHeader.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (GatewayTrustCertRefHeader != null ? GatewayTrustCertRefHeader.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
