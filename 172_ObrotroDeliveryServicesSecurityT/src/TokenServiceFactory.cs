namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// TokenServiceFactory to create JWT based Token Services.
    /// </summary>
    public class TokenServiceFactory : TokenServiceFactoryBase
    {
        /// <summary>
        /// Creates a token service.
        /// </summary>
        /// <param name="id">Id of token service</param>
        /// <param name="displayName">Display of token service</param>
        /// <param name="relyingParties">Collection of relying parties</param>
        /// <param name="trustedIssuers">Collection of trusted issuers</param>
        /// <param name="allowedAudiences">List of allowed audiences</param>
        /// <param name="claimsPrincipalFactory">Claims principal factory</param>
        /// <returns>Token service</returns>
        protected override ITokenService CreateService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            // Unlike the cloud factory, this passes no certificate manager and keeps the base
            // class's trusted issuer loading.
            return new TokenService(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory);
        }
    }
}
