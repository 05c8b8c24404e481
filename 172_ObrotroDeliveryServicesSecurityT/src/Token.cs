/*
 * Represents a JWT-based token whose claims principal is written as a signed JWT and then
 * encrypted to a JWE for the relying party. IsValid checks for a principal and that the current
 * time falls within the start and expiry window, allowing for clock skew. Serialize checks its
 * preconditions in order and throws on the first one missing. It then signs with the relying
 * party's signing certificate, builds the payload from the principal, and encrypts to the relying
 * party's encipher certificate. Failures during signing or encryption are traced and return null
 * instead of throwing.
 */
using System;
using System.Configuration;
using System.IdentityModel.Tokens;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.PerformanceCounters.Common;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.PerformanceCounters;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Properties;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    /// <summary>
    /// A JSON Web Token.
    /// </summary>
    public class Token : TokenBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Token"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="principal">The principal.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="serviceUrl">The service URL.</param>
        /// <param name="reqTokenTemplate">The required token template.</param>
        /// <param name="relyingParty">The relying party.</param>
        /// <param name="issuer">The issuer.</param>
        public Token(string owner, IClaimsPrincipal principal, DateTime expiry, string serviceUrl, string reqTokenTemplate, IRelyingParty relyingParty, ITrustedIssuer issuer)
            : base(owner, principal, SystemTime.Now.ToUniversalTime(), expiry, serviceUrl, reqTokenTemplate, relyingParty, issuer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Token"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="principal">The principal.</param>
        /// <param name="start">The start.</param>
        /// <param name="expiry">The expiry.</param>
        /// <param name="serviceUrl">The service URL.</param>
        /// <param name="reqTokenTemplate">The required token template.</param>
        /// <param name="relyingParty">The relying party.</param>
        /// <param name="issuer">The issuer.</param>
        public Token(string owner, IClaimsPrincipal principal, DateTime start, DateTime expiry, string serviceUrl, string reqTokenTemplate, IRelyingParty relyingParty, ITrustedIssuer issuer)
            : base(owner, principal, start, expiry, serviceUrl, reqTokenTemplate, relyingParty, issuer)
        {
        }

        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValid()
        {
            // A token without a principal is invalid whatever its times; otherwise the current
            // time is compared with Start and Expiry, allowing for clock skew.
            return Principal != null &&
                    SystemTime.Now.IsInRangeAllowingForClockSkew(Start, Expiry);
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        public override string Serialize()
        {
            // These checks sit outside the try block, so missing data throws to the caller, while
            // later errors only produce a null result.
            if (Principal == null)
            {
                JwtTracer.Tracer.WriteError("The specified token does not contain a claims principal.");
                throw new NullReferenceException(Resources.TokenWithNoPrincipal);
            }

            if (RelyingParty == null)
            {
                JwtTracer.Tracer.WriteError("The specified token is not associated with a relying party.");
                throw new ConfigurationErrorsException(Resources.TokenNoRelyingParty);
            }

            // Encryption needs the relying party's encipher certificate, so it is checked before
            // any signing work is done.
            if (RelyingParty.EncipherCertificate == null)
            {
                JwtTracer.Tracer.WriteError("The specified token's relying party does not contain an encryption certificate.");
                throw new ConfigurationErrorsException(JwtLocaliser.RelyingPartyNoEncipherCert(RelyingParty.Id));
            }

            // ServiceUrl becomes the payload's audience, so a blank value stops serialization.
            if (string.IsNullOrWhiteSpace(ServiceUrl))
            {
                JwtTracer.Tracer.WriteError("The specified token is not associated with an audience.");
                throw new NullReferenceException(Resources.TokenNoAudience);
            }

            try
            {
                // Disposing the timer at the end of the using block records how long serialization
                // took, including when an exception leaves the block.
                using (SerializePerformanceCounter.GetOperationTimer())
                {
                    // The same thumbprint is sent as both the kid and x5t header values so a
                    // receiver can find the signing certificate.
                    string thumbprint = RelyingParty.SigningCertificate.ToJwtThumbprint();
                    var jwtHeader = new System.IdentityModel.Tokens.JwtHeader(new SigningCredentials(new X509SecurityKey(RelyingParty.SigningCertificate),
                            "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256",
                            "http://www.w3.org/2001/04/xmlenc#sha256",
                        new SecurityKeyIdentifier(
                            new NamedKeySecurityKeyIdentifierClause("kid", thumbprint),
                            new NamedKeySecurityKeyIdentifierClause("x5t", thumbprint))));
                    // The payload is built from the principal's OIDC form, tagged with the owner
                    // and relying party id, and carries the audience, template, start and expiry.
                    var jwtPayload = Principal.ToOidcToken(Owner, RelyingParty.Id).ToJwtPayload(ServiceUrl, RequiredTokenTemplate, Start, Expiry);
                    string jwt = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(jwtHeader, jwtPayload));
                    // The signed JWT is wrapped as a JWE for the relying party's encipher
                    // certificate, with the owner and relying party id passed along.
                    string token = jwt.ToJwe(RelyingParty.EncipherCertificate, true, Owner, RelyingParty.Id);
                    return token;
                }
            }
            catch (Exception ex)
            {
                JwtTracer.Tracer.WriteError("JWT Token: Error writing token: {0}", ex);
                // Any error during signing or encryption is traced with the exception and turned
                // into a null result, so callers must check for null.
                return null;
            }
        }

        /// <summary>
        /// One static counter serves every Token instance, so all serializations report to the same
        /// performance counter.
        /// </summary>
        private static readonly SerializePerformanceCounter SerializePerformanceCounter = new SerializePerformanceCounter();
    }
}
