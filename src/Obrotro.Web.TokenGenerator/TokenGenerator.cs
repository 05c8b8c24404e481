// The suite's own primary token generator for the web front end (Obrotro.Web.TokenGenerator, which no part holds):
// a token service issues a token for the principal, addressed to the token issuing service.
namespace Obrotro.Web.TokenGenerator
{
    using System;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public static class TokenGenerator
    {
        /// <summary>
        /// Issues a token from <paramref name="tokenService"/> for the principal, for the token issuing service
        /// with id <paramref name="realm"/> at <paramref name="serviceUrl"/>, with the lifetime given.
        /// </summary>
        public static RequestTokenResponse CreateToken(ITokenService tokenService, string realm, string serviceUrl, TimeSpan lifetime, IClaimsPrincipal principal)
        {
            var request = new RequestToken
            {
                ServiceId = realm,
                ServiceUrl = serviceUrl,
                RequestedLifetime = lifetime.ToString(),
                RequestTokenTemplate = string.Empty,
            };
            return tokenService.TokenRequest(principal, request);
        }
    }
}
