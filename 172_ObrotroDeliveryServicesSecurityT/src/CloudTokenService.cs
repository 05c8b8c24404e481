/*
 * Extends the token service so that a token from an issuer that fails the trust check is retried
 * once with freshly loaded cloud certificates. Deserialize first tries the base path; on
 * IssuerNotTrustedException it reads the issuer id from the token, rebuilds the certificate
 * manager, and swaps in new issuer and relying party entries built from the refreshed
 * certificates. It then deserializes again, so a second failure goes to the caller. Both entries
 * are looked up under the issuer id, which relies on the issuer and relying party sharing one id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    public class CloudTokenService : TokenService
    {
        private readonly ICloudCertificateManager _certificateManager;

        public CloudTokenService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsFactory, ICloudCertificateManager cloudCertificateManager)
            : base(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsFactory)
        {
            // Kept so that Deserialize can rebuild and re-read certificates when an issuer check
            // fails.
            _certificateManager = cloudCertificateManager;
        }

        /// <summary>
        /// Deserializes from string.
        /// </summary>
        /// <param name="tokenString">The token string.</param>
        /// <returns></returns>
        public override IToken Deserialize(string tokenString)
        {
            try
            {
                return base.Deserialize(tokenString);
            }
            catch (IssuerNotTrustedException)
            {
                JwtTracer.Tracer.WriteError("[CloudTokenService] The issuer was not trusted. Requerying CloudCertificateManager");

                //Get the issuer
                var issuerId = Jwe.Jwe.Issuer(tokenString);
                // An issuer id that is blank or not already registered ends the recovery, because
                // the rebuild only refreshes certificates for known issuers and never adds new
                // ones.
                ITrustedIssuer trustedIssuer = !string.IsNullOrWhiteSpace(issuerId) && TrustedIssuers.ContainsKey(issuerId) ? TrustedIssuers[issuerId] : null;
                if (trustedIssuer == null)
                {
                    JwtTracer.Tracer.WriteError("[ToToken] No Token Service found with id: {0}", issuerId);
                    throw new IssuerNotTrustedException();
                }

                // Rebuild must run before either Get call so that both replacement entries see the
                // refreshed certificates.
                _certificateManager.Rebuild();
                TrustedIssuers[issuerId] = CloneTrustedIssuerFrom(trustedIssuer, _certificateManager.GetAuthSignatureVerifyCertificates().ToList());

                //Get the relying party
                var relyingParty = RelyingParties[issuerId];
                if (relyingParty == null)
                {
                    JwtTracer.Tracer.WriteError("[ToToken] No Token Service found with id: {0}", issuerId);
                    throw new IssuerNotTrustedException();
                }
                // The relying party keeps its id and settings but gets the current auth encrypt
                // certificate, so the retried deserialize decrypts with the rebuilt key.
                RelyingParties[relyingParty.Id] = CloneRelyingPartyFrom(relyingParty, _certificateManager.GetAuthEncryptCertificate());

                // Runs after both replacements; if the issuer is still untrusted, the exception is
                // no longer caught here.
                return base.Deserialize(tokenString);
            }
        }

        private static ITrustedIssuer CloneTrustedIssuerFrom(ITrustedIssuer source, List<X509Certificate2> verifyCertificates)
        {
            // Keeps the issuer's id, decipher certificate, algorithm and location, and replaces
            // only the signature verification certificates.
            return new TrustedIssuerBase(source.Id, source.DecipherCertificate, verifyCertificates, source.XmlSignatureAlgorithm, source.Location);
        }

        private static IRelyingParty CloneRelyingPartyFrom(IRelyingParty source, X509Certificate2 encipherCertificate)
        {
            // Id, algorithm, lifetimes and impersonation level are copied from the source, the
            // encipher certificate is the one passed in, and the third argument is null.
            return new RelyingPartyBase(source.Id,
                encipherCertificate,
                null,
                source.XmlSignatureAlgorithm,
                source.DefaultTokenLifetime,
                source.MaxTokenLifetime, source.ImpersonationLevel);
        }
    }
}
