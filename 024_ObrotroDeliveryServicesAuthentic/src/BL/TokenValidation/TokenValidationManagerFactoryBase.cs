namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenValidation
{
    using System;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation;
    using Obrotro.DeliveryServices.Security.Claims.Abstractions;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// base class for the token validation manager factory
    /// </summary>
    public class TokenValidationManagerFactoryBase
    {
        /// <summary>
        /// The token validation manager settings.
        /// </summary>
        protected readonly ITokenValidationManagerSettings tokenValidationManagerSettings;

        /// <summary>
        /// The claims principal factory.
        /// </summary>
        protected readonly IClaimsPrincipalFactory claimsPrincipalFactory;

        /// <summary>
        /// The token manager.
        /// </summary>
        protected readonly ITokenManager tokenManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="TokenValidationManagerFactoryBase"/> class.
        /// </summary>
        /// <param name="tokenValidationManagerSettings">The token validation manager settings.</param>
        /// <param name="claimsPrincipalFactory">The claims principal factory.</param>
        /// <param name="tokenManager">The token manager.</param>
        public TokenValidationManagerFactoryBase(ITokenValidationManagerSettings tokenValidationManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ITokenManager tokenManager)
        {
            if (tokenValidationManagerSettings == null)
            {
                throw new ArgumentNullException("tokenValidationManagerSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            this.tokenValidationManagerSettings = tokenValidationManagerSettings;
            // Only the claims principal factory is optional; a null one is replaced by the default
            // factory, so the manager never sees null.
            this.claimsPrincipalFactory        = claimsPrincipalFactory ?? new ClaimsPrincipalFactoryBase();
            this.tokenManager                  = tokenManager;
        }

        /// <summary>
        /// Creates the token validation manager.
        /// </summary>
        /// <returns>A new token validation manager.</returns>
        public virtual ITokenValidationManager CreateTokenValidationManager()
        {
            // Each call builds a new manager and a new set of services from the same settings.
            return new TokenValidationManagerBase(tokenValidationManagerSettings, claimsPrincipalFactory, tokenManager);
        }
    }
}
