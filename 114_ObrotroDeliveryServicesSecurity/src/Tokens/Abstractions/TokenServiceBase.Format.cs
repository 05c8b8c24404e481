using System;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Messages;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    /// <summary>
    /// The members that depend on a token format. The base service has none, so each throws
    /// NotSupportedException; the token services of each format (SAML 1.1, JWT) override them.
    /// </summary>
    public partial class TokenServiceBase
    {
        public virtual IToken TokenForService(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            throw new NotSupportedException();
        }

        public virtual RequestTokenResponse TokenRequest(IClaimsPrincipal principal, RequestToken tokenRequest)
        {
            throw new NotSupportedException();
        }

        public virtual IToken TokenRefresh(IToken token, TimeSpan lifetime)
        {
            throw new NotSupportedException();
        }

        public virtual RequestTokenResponse RefreshTokenRequest(RefreshToken refreshRequest)
        {
            throw new NotSupportedException();
        }

        public virtual IToken Deserialize(string tokenString)
        {
            throw new NotSupportedException();
        }
    }
}
