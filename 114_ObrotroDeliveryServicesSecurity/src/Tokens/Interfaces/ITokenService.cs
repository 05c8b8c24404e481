/*
 * Issues, refreshes and deserializes tokens for one service. It draws on its relying parties,
 * trusted issuers, allowed audiences and claims principal factory, and it can check a service URL
 * against the allowed audiences.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Claims.Interfaces;
    using Messages;

    public interface ITokenService
    {
        string Id { get; }

        string DisplayName { get; }

        IRelyingParties RelyingParties { get; }
        ITrustedIssuers TrustedIssuers { get; }

        ICollection<Uri> AllowedAudiences { get; }
        
        IClaimsPrincipalFactory ClaimsPrincipalFactory { get; }

        IToken TokenForSelf(IClaimsPrincipal principal, RequestToken tokenRequest);

        IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest);

        /// <summary>
        /// TokenRequest and RefreshTokenRequest return RequestTokenResponse messages. TokenForSelf,
        /// TokenForService and TokenRefresh return IToken objects instead.
        /// </summary>
        RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest);

        IToken TokenRefresh(IToken token, TimeSpan lifetime);

        RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest);

        IToken Deserialize(string tokenString);

        void VerifyAudience(Uri serviceUrl);
    }
}
