/*
 * Carries a SAML 1.1 token's principal, validity window, audience and parties, and turns itself
 * into the compressed Base64 string that Assertion.XmlFromToken and ParseSerializedToken read
 * back.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    using System;
    
    using Obrotro.DeliveryServices.Framework.Settings;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public class Token : TokenBase
    {
        /// <summary>
        /// Starts the validity window at the current UTC time; the other constructor keeps a start
        /// read from a parsed assertion.
        /// </summary>
        public Token( string owner, IClaimsPrincipal principal, DateTime expiry, string serviceUrl, string reqTokenTemplate,
                     IRelyingParty relyingParty, ITrustedIssuer issuer )
            : base( owner, principal, CoreUtilities.SystemTime.Now.ToUniversalTime(), expiry, serviceUrl, reqTokenTemplate, relyingParty, issuer )
        {
        }

        public Token( string owner, IClaimsPrincipal principal, DateTime start, DateTime expiry, string serviceUrl, string reqTokenTemplate,
                     IRelyingParty relyingParty, ITrustedIssuer issuer )
            : base( owner, principal, start, expiry, serviceUrl, reqTokenTemplate, relyingParty, issuer )
        {
        }

        /// <summary>
        /// Valid only while a principal is present and the current time lies between Start and
        /// Expiry, allowing for clock skew.
        /// </summary>
        public override bool IsValid()
        {
            return this.Principal != null &&
                   CoreUtilities.SystemTime.Now.IsInRangeAllowingForClockSkew( this.Start, this.Expiry );
        }

        public override string Serialize()
        {
            // Builds the signed assertion, then compresses and Base64-encodes it; returns null
            // when no assertion XML was produced.
            string assertion = Assertion.CreateAssertion( this );
            if (string.IsNullOrEmpty(assertion))
            {
                return null;
            }

            return Convert.ToBase64String( StringCompressor.Compress( assertion ) );
        }
    }
}
