namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Framework.TokenServices;
    using Obrotro.DeliveryServices.Authentication.Services.Properties;
    using Obrotro.DeliveryServices.Security.Messages;
    using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// The token services manager over the configured token service of the token manager.
    /// </summary>
    public class TokenServicesManagerBase : ITokenServicesManager
    {
        public TokenServicesManagerBase(ITokenServicesSettings tokenServicesSettings, ITokenManager tokenManager)
        {
            if (tokenServicesSettings == null)
            {
                throw new ArgumentNullException("tokenServicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            if (String.IsNullOrEmpty(tokenServicesSettings.TokenServiceId) || tokenManager.Services == null || !tokenManager.Services.ContainsKey(tokenServicesSettings.TokenServiceId))
            {
                throw new ConfigurationErrorsException(Resources.TokenServiceIdInvalid);
            }

            TokenService = tokenManager.Services[tokenServicesSettings.TokenServiceId];
        }

        public ITokenService TokenService { get; protected set; }

        /// <summary>
        /// Issues a token for the requested service to the principal of the authentication token.
        /// </summary>
        public virtual RequestTokenResponse RequestToken(RequestToken requestToken, IToken authenticationToken)
        {
            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            if (authenticationToken == null)
            {
                throw new ArgumentNullException("authenticationToken");
            }

            return TokenService.TokenRequest(authenticationToken.Principal, requestToken);
        }

        /// <summary>
        /// Refreshes a token issued for this service; null when the token can't be read.
        /// </summary>
        public virtual RequestTokenResponse RefreshToken(RefreshToken refreshToken)
        {
            if (refreshToken == null)
            {
                throw new ArgumentNullException("refreshToken");
            }

            var token = TokenService.Deserialize(refreshToken.Token);
            if (token == null)
            {
                return null;
            }

            if (token.RelyingParty != null && !String.Equals(token.RelyingParty.Id, TokenService.Id, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotForServiceException();
            }

            return TokenService.RefreshTokenRequest(refreshToken);
        }

        /// <summary>
        /// Destroys a token this service issued: the registered destroy token actions release what it holds.
        /// </summary>
        public virtual DestroyTokenResponse DestroyToken(DestroyToken destroyToken)
        {
            if (destroyToken == null)
            {
                throw new ArgumentNullException("destroyToken");
            }

            var token = TokenService.Deserialize(destroyToken.Token);
            if (token == null)
            {
                throw new ArgumentOutOfRangeException("destroyToken");
            }

            if (token.Issuer == null || !String.Equals(token.Issuer.Id, TokenService.Id, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotForServiceException();
            }

            if (ServiceLocation.Exists)
            {
                foreach (var action in ServiceLocation.GetAllInstances<IDestroyTokenAction>())
                {
                    action.DestroyToken(token);
                }
            }

            return new DestroyTokenResponse();
        }
    }
}
