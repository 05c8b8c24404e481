namespace Obrotro.DeliveryServices.Security.ObneZo.Configuration.Settings
{
    using System.Collections.Generic;

    /// <summary>
    /// The session manager settings of a store: how issuer certificates are validated and which
    /// issuers sign session manager tokens.
    /// </summary>
    public class SessionManagerSettings
    {
        /// <summary>
        /// ChainTrust, PeerTrust, PeerOrChainTrust or None.
        /// </summary>
        public string CertificateValidationMode { get; set; }

        public List<TrustedIssuerSettings> TrustedIssuers { get; } = new List<TrustedIssuerSettings>();
    }
}
