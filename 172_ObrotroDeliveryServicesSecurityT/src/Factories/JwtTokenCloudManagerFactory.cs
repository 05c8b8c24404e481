/*
 * Supplies token managers for a cloud customer setup. The base factory gets settings that wrap an
 * empty list of token service settings. CreateTokenManager does not use those settings: it builds
 * a JwtCloudTokenManager directly from the claims principal factory and certificate manager held
 * by the base, plus the customer, display name and relying party id stored here.
 */
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Factories
{
    public class JwtTokenCloudManagerFactory : TokenManagerFactoryBase
    {
        private readonly ICloudCustomer cloudCustomer;
        private readonly string relyingPartyId;
        private readonly string tokenServiceDisplayName;


        /// <summary>
        /// When callers omit relyingPartyId or tokenServiceDisplayName, they fall back to the fixed
        /// defaults shown.
        /// </summary>
        public JwtTokenCloudManagerFactory( IClaimsPrincipalFactory claimsPrincipalFactory,
                                            ICertificateManager certificateManager,
                                            ICloudCustomer cloudCustomer,
                                            string relyingPartyId = "-i",
                                            string tokenServiceDisplayName = "Dazzle Resource Consumer")
            : base( new TokenManagerSettingsBase( new System.Collections.Generic.List<ITokenServiceSettings>() ),
                    claimsPrincipalFactory,
                    certificateManager )
        {
            this.cloudCustomer = cloudCustomer;
            this.relyingPartyId = relyingPartyId;
            this.tokenServiceDisplayName = tokenServiceDisplayName;
        }

        public override ITokenManager CreateTokenManager()
        {
            // The manager takes tokenServiceDisplayName before relyingPartyId, which is the
            // reverse of this constructor's order; both are strings, so swapping them would still
            // compile.
            return new JwtCloudTokenManager(claimsPrincipalFactory, certificateManager, cloudCustomer, tokenServiceDisplayName, relyingPartyId);
        }
    }
}
