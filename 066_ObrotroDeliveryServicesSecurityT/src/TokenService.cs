/*
 * Issues, refreshes and reads SAML 1.1 tokens for the relying parties configured on one token
 * service. TokenRequest wraps TokenForService, which checks the request, looks up the relying
 * party by ServiceId, works out a lifetime and builds a Token stamped with this service's Id.
 * RefreshTokenRequest turns the serialized token back into a token through Deserialize, then
 * passes it to TokenRefresh. TokenRefresh keeps the original start time, caps the new expiry at
 * start plus the relying party's maximum lifetime, and reissues the claims under this service's
 * Id. An unreadable token or a missing claims principal factory gives a null result rather than an
 * exception.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Messages.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Saml11.Properties;

    /// <summary>
    /// Saml 1.1 token service
    /// </summary>
    public class TokenService : TokenServiceBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenService"/> class.
        /// </summary>
        /// <param name="id">
        /// The id.
        /// </param>
        /// <param name="displayName">
        /// The display name.
        /// </param>
        /// <param name="relyingParties">
        /// The relying parties.
        /// </param>
        /// <param name="trustedIssuers">
        /// The trusted issuers.
        /// </param>
        /// <param name="allowedAudiences">
        /// The allowed audiences.
        /// </param>
        /// <param name="claimsFactory">
        /// The claims factory.
        /// </param>
        public TokenService(
            string id,
            string displayName,
            IRelyingParties relyingParties,
            ITrustedIssuers trustedIssuers,
            ICollection<Uri> allowedAudiences,
            IClaimsPrincipalFactory claimsFactory)
            : base(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsFactory)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Creates and returns a token for the specified request.
        /// </summary>
        /// <param name="principal">
        /// The principal
        /// </param>
        /// <param name="tokenRequest">
        /// The token request.
        /// </param>
        /// <returns>
        /// The token.
        /// </returns>
        public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            // Both arguments are checked before the request itself, so a null argument raises
            // ArgumentNullException and never reaches RequestTokenException.
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            IToken token;

            // The request fields are written to the trace only when error tracing is on. The
            // exception is thrown in every case.
            if (tokenRequest.IsValid == false)
            {
                if (Saml11Tracer.Tracer.TraceError)
                {
                    Saml11Tracer.Tracer.WriteError("[TokenForService] Invalid token request");
                    Saml11Tracer.Tracer.WriteError("\tService Id: {0}", tokenRequest.ServiceId);
                    Saml11Tracer.Tracer.WriteError("\tService Url (Audience): {0}", tokenRequest.ServiceUrl);
                    Saml11Tracer.Tracer.WriteError("\tRequested Lifetime: {0}", tokenRequest.RequestedLifetime);
                    Saml11Tracer.Tracer.WriteError("\tToken template: {0}", tokenRequest.RequestTokenTemplate);
                }

                throw new RequestTokenException();
            }

            // A null RelyingParties collection is handled the same way as an unknown ServiceId:
            // both fall through to RelyingPartyNotFoundException.
            if (this.RelyingParties != null && this.RelyingParties.ContainsKey(tokenRequest.ServiceId))
            {
                var relyingParty = this.RelyingParties[tokenRequest.ServiceId];
                // An empty or null RequestedLifetime takes the relying party's
                // DefaultTokenLifetime. Otherwise TimeSpan.Parse reads the text, so "01:30:00"
                // gives 90 minutes and malformed text throws FormatException.
                var lifetime = string.IsNullOrEmpty(tokenRequest.RequestedLifetime)
                               ? relyingParty.DefaultTokenLifetime
                               : TimeSpan.Parse(tokenRequest.RequestedLifetime);
                // The token's lifetime is whatever LimitExpiry returns for this relying party.
                lifetime = LimitExpiry(relyingParty, lifetime);
                // Expiry is measured from the current UTC time. For example, 12:00 UTC plus a
                // one-hour lifetime gives 13:00 UTC. The request's ServiceUrl is used as the
                // audience.
                token = new Token(
                    this.Id, 
                    principal, 
                    SystemTime.Now.ToUniversalTime() + lifetime, 
                    tokenRequest.ServiceUrl, 
                    tokenRequest.RequestTokenTemplate, 
                    relyingParty,
                    null);
            }
            else
            {
                // This trace is written without checking TraceError first. The exception that
                // follows carries the localised message that names both the requested id and this
                // service.
                Saml11Tracer.Tracer.WriteError(
                    "Relying Party: {0} not found for service: {1}", tokenRequest.ServiceId, this.Id);

                throw new RelyingPartyNotFoundException(
                    Saml11Localiser.RelyingPartyNotFound(tokenRequest.ServiceId, this.Id));
            }

            return token;
        }

        /// <summary>
        /// Creates and returns a token for the specified request.
        /// </summary>
        /// <param name="principal">
        /// The principal
        /// </param>
        /// <param name="tokenRequest">
        /// The token request.
        /// </param>
        /// <returns>
        /// The token.
        /// </returns>
        public override RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            var token = this.TokenForService(principal, tokenRequest);

            // The token is turned into the response through the shared response factory. A null
            // token gives a null response.
            return token == null ? null : RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
        }

        /// <summary>
        /// Creates and returns a token for the specified request.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="lifetime">
        /// (Optional) The lifetime used.
        /// </param>
        /// <returns>
        /// The token.
        /// </returns>
        public override IToken TokenRefresh(IToken token, TimeSpan lifetime)
        {
            // Checks run in this order: null token, then missing principal, then an invalid token.
            // Each failure is traced and raises an exception with a resource message.
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            if (token.Principal == null)
            {
                Saml11Tracer.Tracer.WriteError(
                    "[Saml11.TokenService.TokenRefresh] The specified token does not contain a claims principal.");
                throw new ArgumentException(Resources.TokenWithNoPrincipal, "token");
            }

            if (token.IsValid() == false)
            {
                Saml11Tracer.Tracer.WriteError(
                    "[Saml11.TokenService.TokenRefresh] The specified token is invalid.");
                throw new ArgumentException(Resources.TokenInvalid, "token");
            }

            IToken refreshed = null;

            // The relying party supplies both the default and the maximum lifetime below, so a
            // token without one cannot be refreshed.
            if (token.RelyingParty == null)
            {
                Saml11Tracer.Tracer.WriteError(
                    "[Saml11.TokenService.TokenRefresh] The specified token does not have a Relying Party.");
                throw new RelyingPartyNotFoundException();
            }

            // Without a claims principal factory no token is built and null is returned. For the
            // expiry, take a start of 10:00 with an 8h MaxTokenLifetime, which gives a limit of
            // 18:00. A refresh at 17:00 asking for 2h requests 19:00, so 18:00 is used.
            if (this.ClaimsPrincipalFactory != null)
            {
                // Always grant the token the default lifetime if another is not granted.
                lifetime = lifetime == default(TimeSpan) ? token.RelyingParty.DefaultTokenLifetime : lifetime;

                // Always use the original token start time.
                var startTime = token.Start;

                // the absolute last a token from this party can live
                var limitTime = startTime + token.RelyingParty.MaxTokenLifetime;

                // what the client has requested it lives for
                var requested = SystemTime.Now.ToUniversalTime() + lifetime;

                // the final result
                var finalExpiry = requested > limitTime ? limitTime : requested;

                // Claims stays null when the principal has none, and null is passed on to
                // CreatePrincipal.
                List<Claim> claims = null;

                if (token.Principal.Claims != null && token.Principal.Claims.Count > 0)
                {
                    claims = new List<Claim>(token.Principal.Claims.Count);

                    // Only the first hasPassword claim is checked. It is replaced only when its
                    // own expiry falls before the refreshed token's expiry.
                    var claim = Claim.FindClaims(token.Principal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword").FirstOrDefault();

                    // use a new expiry time if this token extends past the claim expiry time
                    if (claim != null && HasPasswordClaim.GetExpiry(claim) < finalExpiry)
                    {
                        // Every hasPassword claim is dropped here. The rest are copied with a null
                        // subject and this service's Id as issuer, keeping their original issuer
                        // and properties.
                        var replacementClaims = token.Principal.Claims.Where(c => !HasPasswordClaim.IsHasPasswordClaim(c)).Select(
                                    c =>
                                    new Claim(
                                        null, c.ClaimType, c.Value, c.ValueType, this.Id, c.OriginalIssuer, c.Properties))
                             .ToList();

                        // The new hasPassword claim keeps the old claim's subject, original issuer
                        // and password. Its lifetime is the time left until finalExpiry, so 30
                        // minutes before expiry it gets 30 minutes.
                        replacementClaims.Add(
                            HasPasswordClaim.CreateHasPasswordClaim(
                                claim.Subject, 
                                this.Id, 
                                claim.OriginalIssuer, 
                                HasPasswordClaim.GetPassword(claim),
                                finalExpiry - SystemTime.Now));

                        claims = replacementClaims;
                    }
                    else
                    {
                        // Here every claim, hasPassword included, is copied unchanged apart from
                        // the null subject and the new issuer.
                        claims.AddRange(
                            token.Principal.Claims.Select(
                                c =>
                                new Claim(
                                    null, c.ClaimType, c.Value, c.ValueType, this.Id, c.OriginalIssuer, c.Properties)));
                    }
                }

                // The new principal takes the old principal, the relying party's impersonation
                // level and the reissued claims. The token keeps its original start time, service
                // URL and template.
                var principal = this.ClaimsPrincipalFactory.CreatePrincipal(token.Principal, token.RelyingParty.ImpersonationLevel, claims);
                refreshed = new Token(
                    this.Id, 
                    principal, 
                    startTime, 
                    finalExpiry, 
                    token.ServiceUrl, 
                    token.RequiredTokenTemplate, 
                    token.RelyingParty,
                    null);
            }

            return refreshed;
        }

        /// <summary>
        /// Creates and returns a token for the specified request.
        /// </summary>
        /// <param name="refreshRequest">
        /// The refresh request.
        /// </param>
        /// <returns>
        /// The token.
        /// </returns>
        public override RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest)
        {
            // The argument is checked before the request's own validity. An invalid request traces
            // its requested lifetime when error tracing is on, then throws RefreshTokenException.
            if (refreshRequest == null)
            {
                throw new ArgumentNullException("refreshRequest");
            }

            IToken token;

            if (refreshRequest.IsValid == false)
            {
                if (Saml11Tracer.Tracer.TraceError)
                {
                    Saml11Tracer.Tracer.WriteError("[TokenForService] Invalid token refresh request");
                    Saml11Tracer.Tracer.WriteError("\tRequested Lifetime: {0}", refreshRequest.RequestedLifetime);
                }

                throw new RefreshTokenException();
            }

            // Deserialize returns null for a token that cannot be parsed or fails IsValid. This
            // method then returns null instead of throwing.
            token = Deserialize(refreshRequest.Token);

            if (token != null)
            {
                // An empty RequestedLifetime is passed as default(TimeSpan), which TokenRefresh
                // replaces with the relying party's DefaultTokenLifetime.
                IToken refreshed = this.TokenRefresh(
                    token, 
                    string.IsNullOrEmpty(refreshRequest.RequestedLifetime)
                    ? default(TimeSpan)
                    : TimeSpan.Parse(refreshRequest.RequestedLifetime));

                return refreshed == null ? null : RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(refreshed);
            }

            return null;
        }

        /// <summary>
        /// The deserialize.
        /// </summary>
        /// <param name="tokenString">
        /// The token string.
        /// </param>
        /// <returns>
        /// The token.
        /// </returns>
        public override IToken Deserialize(string tokenString)
        {
            // Parsing is handed to Assertion together with this service. A parsed token that fails
            // IsValid is discarded and null is returned.
            var token = Assertion.ParseSerializedToken(tokenString, this);

            return token == null || !token.IsValid() ? null : token;
        }
        #endregion
    }
}
