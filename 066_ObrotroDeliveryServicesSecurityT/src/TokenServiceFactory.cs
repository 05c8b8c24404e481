namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    using System;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// The token service factory 
    /// </summary>
    public class TokenServiceFactory : TokenServiceFactoryBase
    {
        /// <summary>
        /// Creates the service. 
        /// </summary>
        /// <param name="id"> The id. </param>
        /// <param name="displayName"> The display name. </param>
        /// <param name="relyingParties"> The relying parties. </param>
        /// <param name="trustedIssuers"> The trusted issuers. </param>
        /// <param name="allowedAudiences"> The allowed audiences. </param>
        /// <param name="claimsPrincipalFactory"> The claims principal factory. </param>
        /// <returns> The token service. </returns>
        protected override ITokenService CreateService(
            string id, 
            string displayName, 
            IRelyingParties relyingParties, 
            ITrustedIssuers trustedIssuers, 
            ICollection<Uri> allowedAudiences, 
            IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            // This is the only place the factory decides the concrete type, so every service it
            // builds is a SAML 1.1 TokenService.
            return new TokenService(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory);
        }
    }
}
