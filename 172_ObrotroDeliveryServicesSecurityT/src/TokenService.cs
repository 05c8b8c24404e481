namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Specializations;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Messages.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Properties;

    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;

    /// <summary>
    /// TokenService converts claims principals into JSON Web Tokens
    /// </summary>
    public class TokenService : TokenServiceBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenService"/> class.
        /// </summary>
        /// <param name="id">Unique id</param>
        /// <param name="displayName">Display name</param>
        /// <param name="relyingParties">Collection of relying parties</param>
        /// <param name="trustedIssuers">Collection of trusted issuers</param>
        /// <param name="allowedAudiences">Collection of allowed audiences</param>
        /// <param name="claimsFactory">Claims principal factory</param>
        /// <exception cref="System.ArgumentNullException">If the id , display name, trusted issuers or claims factory are null</exception>
        /// <exception cref="System.ArgumentException">If the id or display name are empty</exception>
        public TokenService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsFactory)
            : base(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsFactory)
        {
        }

        /// <summary>
        /// Creates a token for the specified service using the specified principal for Authentication
        /// </summary>
        /// <param name="principal"><see cref="IClaimsPrincipal"/> used for issuing the token</param>
        /// <param name="tokenRequest">Request with the service for which to create the token</param>
        /// <returns>created <see cref="IToken"/></returns>
        /// <exception cref="System.ArgumentNullException">If the principal or service name are null.</exception>
        /// <remarks>service name is case sensitive e.g. must be same case e.g. "Obrotro". It will assume the service name comes without the port included in it as in Service Url host not service url</remarks>
        public override IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            // The principal is checked before the request, so a call with both null reports the
            // principal.
            if (principal == null)
            {
                throw new ArgumentNullException("principal");
            }

            if (tokenRequest == null)
            {
                throw new ArgumentNullException("tokenRequest");
            }

            // Request details are traced only when error tracing is enabled, but an invalid
            // request always throws.
            if (!tokenRequest.IsValid)
            {
                if (JwtTracer.Tracer.TraceError)
                {
                    JwtTracer.Tracer.WriteError("[TokenForService] Invalid token request");
                    JwtTracer.Tracer.WriteError("\tService Id: {0}", tokenRequest.ServiceId);
                    JwtTracer.Tracer.WriteError("\tService Url (Audience): {0}", tokenRequest.ServiceUrl);
                    JwtTracer.Tracer.WriteError("\tRequested Lifetime: {0}", tokenRequest.RequestedLifetime);
                    JwtTracer.Tracer.WriteError("\tToken template: {0}", tokenRequest.RequestTokenTemplate);
                }

                throw new RequestTokenException();
            }

            // When the split gives two or more parts, the second part is the relying party key and
            // any further parts are ignored; a single part is used unchanged.
            var splittedPramater = tokenRequest.ServiceId.JwtSplit();
            var serviceId = splittedPramater.Length > 1 ? splittedPramater[1] : tokenRequest.ServiceId;
            IToken createdToken;
            // A null relying party collection is handled like a missing key, so the caller gets
            // RelyingPartyNotFoundException either way.
            if (RelyingParties != null && RelyingParties.ContainsKey(serviceId))
            {
                var relyingParty = RelyingParties[serviceId];
                // A null or empty requested lifetime falls back to the relying party default.
                // Otherwise TimeSpan.Parse throws on text it cannot read; "01:30:00" parses to 90
                // minutes.
                var lifetime = string.IsNullOrEmpty(tokenRequest.RequestedLifetime) ? relyingParty.DefaultTokenLifetime : TimeSpan.Parse(tokenRequest.RequestedLifetime);
                // Only the value returned by LimitExpiry is used for the expiry from here on.
                lifetime = LimitExpiry(relyingParty, lifetime);

                // The expiry is taken from UTC now: at 10:00 UTC with a 90 minute lifetime the
                // token expires at 11:30 UTC.
                createdToken = new Token(Id, principal, SystemTime.Now.ToUniversalTime() + lifetime, tokenRequest.ServiceUrl, tokenRequest.RequestTokenTemplate, relyingParty, null);
            }
            else
            {
                // The trace and the exception report the raw ServiceId, not the split key used for
                // the lookup.
                JwtTracer.Tracer.WriteError("Relying Party: {0} not found for service: {1}", tokenRequest.ServiceId, Id);
                throw new RelyingPartyNotFoundException(JwtLocaliser.RelyingPartyNotFound(tokenRequest.ServiceId, Id));
            }

            return createdToken;
        }

        /// <summary>
        /// Creates a response for the token request
        /// </summary>
        /// <param name="principal"><see cref="IClaimsPrincipal"/> used for issuing the token</param>
        /// <param name="tokenRequest">Request with the service for which to create the token</param>
        /// <returns>token request response</returns>
        /// <exception cref="System.ArgumentNullException">If the principal or service id are null.</exception>
        /// <remarks>service name is case sensitive e.g. must be same case e.g. "Obrotro". It will assume the service name comes without the port included in it as in Service Url host not service url</remarks>
        public override RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            RequestTokenResponse response = null;

            // TokenForService throws on bad input, so the response is null only if that method
            // returns null.
            var token = TokenForService(principal, tokenRequest);
            if (token != null)
            {
                response = RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(token);
            }

            return response;
        }

        /// <summary>
        /// Refresh the token
        /// </summary>
        /// <param name="token">Existing token to refresh</param>
        /// <param name="lifetime">If provided, the lifetime for the new token</param>
        /// <returns>New token, null if the old one is not valid</returns>
        /// <remarks>
        /// 	<para>
        /// If lifetime is not provided, then the new one will be the default for the relying party. The
        /// lifetime of the new token will have the expiry in UTC. The start parameter of the new token
        /// will be the lifetime of the old token.
        /// </para>
        /// 	<para>
        /// The issuer and lifetime SHOULD be modified according to the sts policies. The issuer
        /// claim might be altered and the lifetime might be set to the max lifetime if it exceeds
        /// the max.
        /// </para>
        /// </remarks>
        public override IToken TokenRefresh(IToken token, TimeSpan lifetime)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            if (token.Principal == null)
            {
                JwtTracer.Tracer.WriteError("[Jwt.TokenService.TokenRefresh] The specified token does not contain a claims principal.");
                throw new ArgumentException(Resources.TokenWithNoPrincipal, "token");
            }

            if (!token.IsValid())
            {
                JwtTracer.Tracer.WriteError("[Jwt.TokenService.TokenRefresh] The specified token is invalid.");
                throw new ArgumentException(Resources.TokenInvalid, "token");
            }

            IToken newToken = null;
            // The relying party supplies both the default and the maximum lifetime below, so a
            // refresh cannot go ahead without one.
            if (token.RelyingParty == null)
            {
                JwtTracer.Tracer.WriteError("[Jwt.TokenService.TokenRefresh] The specified token does not have a Relying Party.");
                throw new RelyingPartyNotFoundException();
            }

            // Without a claims principal factory no token is built and null is returned instead of
            // an exception.
            if (ClaimsPrincipalFactory != null)
            {
                // A zero TimeSpan means "not given" and becomes the relying party default, so a
                // zero lifetime cannot be requested.
                lifetime = lifetime == default(TimeSpan) ? token.RelyingParty.DefaultTokenLifetime : lifetime;

                DateTime tokenIssuedTime = token.Start;
                // The cap counts from the original issue time, not from now. If a token was issued
                // at 09:00 with an 8 hour maximum, a one hour refresh at 16:30 still expires at
                // 17:00.
                DateTime maximumExpireTime = tokenIssuedTime + token.RelyingParty.MaxTokenLifetime;
                DateTime tentativeToken = SystemTime.Now.ToUniversalTime() + lifetime;
                DateTime expiryTime = (tentativeToken > maximumExpireTime) ? maximumExpireTime : tentativeToken;

                // This stays null when the principal has no claims, and null is what
                // CreatePrincipal then receives.
                List<Claim> refreshedClaims = null;

                // copy all the claims replacing issuer Id with this issuer
                if (token.Principal.Claims != null && token.Principal.Claims.Count > 0)
                {
                    // The password branch below replaces this list, so the capacity only matters
                    // for the plain copy.
                    refreshedClaims = new List<Claim>(token.Principal.Claims.Count);

                    // Check if the refreshed Membership token has a password claim
                    Claim passwordBag = Claim.FindClaims(token.Principal.Claims, "uri:obrotro.deliveryservices.claim.hasPassword").FirstOrDefault();

                    // if the membership token wants to refresh, and has a password
                    if (passwordBag != null && HasPasswordClaim.GetExpiry(passwordBag) < expiryTime)
                    {
                        // Every claim the helper reports as a password claim is dropped. The rest
                        // are copied with this service as issuer, the original issuer kept and no
                        // subject.
                        var copyClaims = token.Principal.Claims.Where(claim => !HasPasswordClaim.IsHasPasswordClaim(claim)).Select(claim => new Claim(null, claim.ClaimType, claim.Value, claim.ValueType, Id, claim.OriginalIssuer, claim.Properties)).ToList();

                        // create a new Claim with a new expiry using the old bags password
                        copyClaims.Add(HasPasswordClaim.CreateHasPasswordClaim(passwordBag.Subject, Id, passwordBag.OriginalIssuer, HasPasswordClaim.GetPassword(passwordBag), expiryTime - SystemTime.Now));
                        refreshedClaims = copyClaims;
                    }
                    else
                    {
                        refreshedClaims.AddRange(token.Principal.Claims.Select(claim => new Claim(null, claim.ClaimType, claim.Value, claim.ValueType, Id, claim.OriginalIssuer, claim.Properties)));
                    }
                }

                // The impersonation level comes from the relying party, not from the old
                // principal.
                var newPrincipal = ClaimsPrincipalFactory.CreatePrincipal(token.Principal, token.RelyingParty.ImpersonationLevel, refreshedClaims);

                // The original Start is kept, so later refreshes keep capping against the same
                // first issue time.
                newToken = new Token(Id, newPrincipal, tokenIssuedTime, expiryTime, token.ServiceUrl, token.RequiredTokenTemplate, token.RelyingParty, null);
            }

            return newToken;
        }

        /// <summary>
        /// Refresh the token in the provided request
        /// </summary>
        /// <param name="refreshRequest"> The Refresh Token request to be processed</param>
        /// <returns>
        /// RefreshTokenResponse to be returned after processing the Refresh Token request
        /// </returns>
        public override RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest)
        {
            if (refreshRequest == null)
            {
                throw new ArgumentNullException("refreshRequest");
            }

            if (!refreshRequest.IsValid)
            {
                if (JwtTracer.Tracer.TraceError)
                {
                    JwtTracer.Tracer.WriteError("[TokenForService] Invalid token refresh request");
                    JwtTracer.Tracer.WriteError("\tRequested Lifetime: {0}", refreshRequest.RequestedLifetime);
                }

                throw new RefreshTokenException();
            }

            // Deserialize returns null for a null token string, and that gives a null response
            // here.
            var currentToken = Deserialize(refreshRequest.Token);
            if (currentToken == null)
            {
                return null;
            }

            // An absent lifetime is passed as zero so TokenRefresh applies the relying party
            // default. Text that TimeSpan.Parse cannot read throws.
            var newToken = TokenRefresh(currentToken, !string.IsNullOrEmpty(refreshRequest.RequestedLifetime) ? TimeSpan.Parse(refreshRequest.RequestedLifetime) : default(TimeSpan));

            if (newToken == null)
            {
                return null;
            }

            return RequestTokenResponseFactory<RequestTokenResponse>.CreateFromToken(newToken);
        }

        /// <summary>
        /// Converts the token string into the corresponding IToken
        /// </summary>
        /// <param name="tokenString">The token string</param>
        /// <returns>IToken</returns>
        /// <remarks>Can be used if a token is represented in string form</remarks>
        public override IToken Deserialize(string tokenString)
        {
            // A null string gives null, while an empty string is still passed on to ToToken.
            if (tokenString == null)
            {
                return null;
            }

            return tokenString.ToToken(this);
        }
    }
}
