namespace Obrotro.DeliveryServices.Security.Tokens.Saml11.Factories
{
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// A factory that creates Saml 1.1 token managers from <see cref="ITokenManagerSettings"/>
    /// </summary>
    public class Saml11TokenManagerFactory : TokenManagerFactoryBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Saml11TokenManagerFactory"/> class.
        /// </summary>
        /// <param name="tokenManagerSettings">
        /// The token manager settings.
        /// </param>
        /// <param name="claimsPrincipalFactory">
        /// The claims principal factory for <see cref="ITokenServices"/>.
        /// </param>
        /// <param name="certificateManager">
        /// The certificate manager for the created <see cref="ITokenManager"/>
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown if:
        ///     <paramref name="tokenManagerSettings"/> is null and
        ///     <paramref name="claimsPrincipalFactory"/> is null and
        ///     <paramref name="certificateManager"/> is null and
        /// </exception>
        public Saml11TokenManagerFactory(
            ITokenManagerSettings tokenManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ICertificateManager certificateManager)
            : base(tokenManagerSettings, claimsPrincipalFactory, certificateManager)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create an empty <see cref="ITokenServices"/>.
        /// </summary>
        /// <returns>
        /// An empty version of <see cref="ITokenServices"/>.
        /// </returns>
        protected override ITokenServices CreateEmptyTokenServices()
        {
            // Each call builds a new, empty service collection that shares the factory's
            // certificate manager and claims principal factory.
            return new TokenServices(this.certificateManager, this.claimsPrincipalFactory);
        }

        /// <summary>
        /// Create the <see cref="ITokenServiceFactory"/>
        /// </summary>
        /// <returns>
        /// The <see cref="ITokenServiceFactory"/>.
        /// </returns>
        protected override ITokenServiceFactory GetTokenServiceFactory()
        {
            // A new factory is returned on each call, so nothing is shared between the service
            // sets it builds.
            return new TokenServiceFactory();
        }

        #endregion
    }
}
