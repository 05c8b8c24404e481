namespace Obrotro.DeliveryServices.Security.Messages
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.Security.Claims;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Issues the token that answers a token request: each authentication protocol gives the
    /// user, its authentication type and the claims; the token service signs them for the
    /// requested service.
    /// </summary>
    public abstract partial class RequestTokenResponseFactory<T> where T : RequestTokenResponse
    {
        protected RequestTokenResponseFactory(ITokenService tokenService, RequestToken requestToken)
        {
            if (tokenService == null)
            {
                throw new ArgumentNullException("tokenService");
            }

            if (requestToken == null)
            {
                throw new ArgumentNullException("requestToken");
            }

            TokenService = tokenService;
            RequestToken = requestToken;
        }

        /// <summary>The service that issues the token.</summary>
        protected ITokenService TokenService { get; private set; }

        /// <summary>The request being answered.</summary>
        protected RequestToken RequestToken { get; private set; }

        public abstract string AuthenticationTypeId { get; }

        protected abstract string UserIdentity { get; }

        protected abstract IEnumerable<Claim> GetClaims();

        /// <summary>Adds a protocol's extensions to the response; none by default.</summary>
        protected virtual void AddExtensions(T tokenResponse)
        {
        }

        public T Create()
        {
            var principal = TokenService.ClaimsPrincipalFactory.CreatePrincipal(
                new IdentityBase(UserIdentity, AuthenticationTypeId, true),
                GetClaims());
            T response = CreateFromToken(TokenService.TokenForService(principal, RequestToken));
            AddExtensions(response);
            return response;
        }
    }
}
