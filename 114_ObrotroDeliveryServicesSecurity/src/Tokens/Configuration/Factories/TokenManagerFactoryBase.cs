/*
 * Builds a token manager from token manager settings. CreateTokenManager starts with an empty
 * services collection and passes each token service setting to a token service factory, along with
 * the certificate manager and claims principal factory held here. It adds each resulting service
 * under its id and wraps the collection in a TokenManagerBase. The protected virtual methods let a
 * derived factory replace the services collection or the per-service factory.
 */
using System;
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Properties;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Factories
{
    public class TokenManagerFactoryBase
    {
        #region Protect Data Members
        protected ITokenManagerSettings tokenManagerSettings;
        protected readonly IClaimsPrincipalFactory claimsPrincipalFactory;
        protected readonly ICertificateManager certificateManager;
        #endregion

        #region Constructors
        /// <summary>
        /// Only the settings are required. A null claims principal factory or certificate manager
        /// is replaced by a default instance, and the same instances are shared by every service
        /// built.
        /// </summary>
        public TokenManagerFactoryBase(ITokenManagerSettings tokenManagerSettings, IClaimsPrincipalFactory claimsPrincipalFactory, ICertificateManager certificateManager)
        {
            if (null == tokenManagerSettings)
            {
                throw new ArgumentNullException("tokenManagerSettings");
            }
            this.tokenManagerSettings = tokenManagerSettings;

            // use the default if it is null. Not an error.
            this.claimsPrincipalFactory = claimsPrincipalFactory ?? new ClaimsPrincipalFactoryBase();
            this.certificateManager = certificateManager ?? new CertificateManagerBase();
        }
        #endregion

        public virtual ITokenManager CreateTokenManager()
        {
            ITokenServices tokenServices = CreateEmptyTokenServices();

            var tokenServiceFactory = GetTokenServiceFactory();
            // A single factory instance handles every setting, and the settings are processed in
            // list order.
            foreach (var setting in tokenManagerSettings.TokenServiceSettings)
            {
                // create the service
                var service = tokenServiceFactory.CreateTokenService(setting, certificateManager, claimsPrincipalFactory);

                // - add it to the collection of services
                if (null != service)
                {
                    // A null service from a failed parse is skipped. A second service whose id is
                    // already present stops the build with ConfigurationErrorsException naming
                    // that id, so service ids must be unique across the settings.
                    if (!tokenServices.ContainsKey(service.Id))
                    {
                        tokenServices.Add(service.Id, service);
                    }
                    else
                    {
                        throw new ConfigurationErrorsException(String.Format(Resources.DuplicateTokenServiceKeyFormat, service.Id));
                    }
                }
            }


            // With no settings, or none that parse, the manager still receives an empty services
            // collection rather than null.
            return new TokenManagerBase(tokenServices);
        }

        /// <summary>
        /// The empty collection receives the same certificate manager and claims principal factory
        /// that are passed to each service.
        /// </summary>
        protected virtual ITokenServices CreateEmptyTokenServices()
        {
            return new TokenServicesBase(certificateManager, claimsPrincipalFactory);
        }

        protected virtual ITokenServiceFactory GetTokenServiceFactory()
        {
            return new TokenServiceFactoryBase();
        }

        protected virtual ITokenManager GetTokenManager(ITokenServices tokenServices)
        {
            return new TokenManagerBase(tokenServices);
        }

    }
}
