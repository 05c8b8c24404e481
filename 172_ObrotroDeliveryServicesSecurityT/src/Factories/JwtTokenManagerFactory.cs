/*
 * Factory for the settings-driven JWT token manager. It hands the given settings, claims principal
 * factory and certificate manager to TokenManagerFactoryBase, and fills two hooks: an empty
 * TokenServices built over the same certificate manager and principal factory, and a
 * TokenServiceFactory.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Factories
{
    public class JwtTokenManagerFactory : TokenManagerFactoryBase
    {
        public JwtTokenManagerFactory(ITokenManagerSettings tokenManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ICertificateManager certificateManager)
            : base(tokenManagerSettings, claimsPrincipalFactory, certificateManager)
        {
        }

        protected override ITokenServices CreateEmptyTokenServices()
        {
            return new TokenServices( this.certificateManager, this.claimsPrincipalFactory );
        }

        protected override ITokenServiceFactory GetTokenServiceFactory()
        {
            // A fresh TokenServiceFactory is returned on every call; nothing is cached.
            return new TokenServiceFactory();
        }
    }
}
