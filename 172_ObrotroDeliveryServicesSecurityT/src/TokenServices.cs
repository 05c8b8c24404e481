namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    using System;

    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers;


    /// <summary>
    /// The Token Services
    /// </summary>
    public class TokenServices : TokenServicesBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TokenServices"/> class.
        /// </summary>
        /// <param name="certificateManager">Certificate manager</param>
        /// <param name="claimsPrincipalFactory"><see cref="IClaimsPrincipalFactory"/> to use when creating principals</param>
        /// <exception cref="System.ArgumentNullException">If the  certificate manager is null.</exception>
        public TokenServices(ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
            : base(certificateManager, claimsPrincipalFactory)
        {
        }

        /// <summary>
        /// Create a token service for the specified token
        /// </summary>
        /// <param name="jwe"><see cref="IToken"/> to interrogate</param>
        /// <returns><see cref="ITokenService"/> appropriate for the specified token</returns>
        /// <exception cref="System.ArgumentNullException">If the jwe is null.</exception>
        /// <exception cref="Obrotro.DeliveryServices.Security.Tokens.Exceptions.RelyingPartyNotFoundException">No relying party to talk to</exception>
        public override ITokenService ServiceForToken(string jwe)
        {
            // An empty string is rejected with ArgumentNullException as well, not
            // ArgumentException.
            if (string.IsNullOrEmpty(jwe))
            {
                throw new ArgumentNullException("jwe");
            }

            // The token service is picked only by the audience read from the token, which is used
            // as the key.
            var requestedRelyingParty = Jwe.Jwe.Audience(jwe);

            // A token with no audience throws without a message, unlike the not-found case below.
            if (string.IsNullOrEmpty(requestedRelyingParty))
            {
                JwtTracer.Tracer.WriteError("[ServiceForToken] The requested relying party was empty");
                throw new RelyingPartyNotFoundException();
            }

            if (ContainsKey(requestedRelyingParty))
            {
                return this[requestedRelyingParty]; 
            }

            JwtTracer.Tracer.WriteError("[ServiceForToken] The requested relying party: {0} was not found", requestedRelyingParty);
            // No token service was resolved, so an empty string is passed as the service id.
            throw new RelyingPartyNotFoundException(JwtLocaliser.RelyingPartyNotFound(requestedRelyingParty, string.Empty));
        }
    }
}
