namespace Obrotro.DeliveryServices.Authentication.Services.BL.TokenServices
{
    using System;

    using Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenServices;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// Base class for the token services manager factory.
    /// </summary>
    public class TokenServicesManagerFactoryBase
    {
        protected readonly ITokenServicesSettings TokenServicesSettings;

        protected readonly ITokenManager TokenManager;

        public TokenServicesManagerFactoryBase(ITokenServicesSettings tokenServicesSettings, ITokenManager tokenManager)
        {
            if (tokenServicesSettings == null)
            {
                throw new ArgumentNullException("tokenServicesSettings");
            }

            if (tokenManager == null)
            {
                throw new ArgumentNullException("tokenManager");
            }

            TokenServicesSettings = tokenServicesSettings;
            TokenManager = tokenManager;
        }

        public virtual ITokenServicesManager CreateTokenServicesManager()
        {
            return new TokenServicesManagerBase(TokenServicesSettings, TokenManager);
        }
    }
}
