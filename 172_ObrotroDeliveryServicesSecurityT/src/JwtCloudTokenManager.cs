/*
 * Builds and caches the set of JWT token services for one cloud customer, with the settings taken
 * from the cloud certificate manager. The Services property creates the set the first time it is
 * read and returns that cached set after that, and Reload builds a new one. The manager computes
 * thumbprints, makes one token service settings entry that has one relying party and one trusted
 * issuer, and passes it to a JWT cloud factory. The certificate manager passed in must be a cloud
 * certificate manager, or building the settings throws.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Obrotro.DeliveryServices.CloudServices.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Properties;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt;
using Obrotro.DeliveryServices.Web.Route;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    /// <summary>
    /// A factory for creating JWT token services.
    /// </summary>
    public class JwtCloudTokenManager : ITokenManager
    {
        /// <summary>
        /// Null until the first read of Services or a call to Reload, which then holds the built
        /// set.
        /// </summary>
        private ITokenServices tokenServices;

        private readonly IClaimsPrincipalFactory claimsPrincipalFactory;
        private readonly ICertificateManager certificateManager;
        private readonly ICloudCustomer cloudCustomer;
        private readonly string relyingPartyId;
        private readonly string tokenServiceDisplayName;

        public ITokenServices Services
        {
            get { return GetServices(); }
        }

        public JwtCloudTokenManager(
            IClaimsPrincipalFactory claimsPrincipalFactory,
            ICertificateManager certificateManager,
            ICloudCustomer cloudCustomer,
            string tokenServiceDisplayName,
            string relyingPartyId
           )
        {
            this.cloudCustomer = cloudCustomer;
            this.claimsPrincipalFactory = claimsPrincipalFactory;
            this.certificateManager = certificateManager;
            this.relyingPartyId = relyingPartyId;
            this.tokenServiceDisplayName = tokenServiceDisplayName;
        }

        private ITokenServices GetServices()
        {
            // Lazy creation: the first call builds and stores the set, and later calls return the
            // stored instance until Reload replaces it.
            return tokenServices ?? (tokenServices = CreateTokenService());
        }

        public void Reload()
        {
            // Builds the set again at once, so certificate or endpoint changes made since the last
            // build appear in the new settings.
            tokenServices = CreateTokenService();
        }

        private static ITokenManagerSettings GetTokenManagerSettings(ICertificateManager certificateManager, ICloudCustomer cloudCustomer, string relyingPartyId, string displayName)
        {
            var cloudCertificateManager = certificateManager as ICloudCertificateManager;
            // The thumbprints below come only from cloud certificate methods, so any other manager
            // type is rejected with a plain Exception naming its type.
            if (cloudCertificateManager == null)
                throw new Exception(certificateManager.GetType().Name + " is not a cloud certificate manager");

            // The store certificate's thumbprint is used twice, as the relying parties' SigningId
            // and as the trusted issuers' DecipherId.
            var encipherThumbprint = cloudCertificateManager.GetStoreCertificate().ToJwtThumbprint();

            //Ensure the relevant, expected certificates are populated:
            var authSignatureVerifyCertificates = cloudCertificateManager.GetAuthSignatureVerifyCertificates();
            var authEncryptCertificate = cloudCertificateManager.GetAuthEncryptCertificate();
            // If no verify certificates are loaded or the encrypt certificate is missing, the
            // manager is rebuilt once and both are read again; no further retry is made.
            if (!authSignatureVerifyCertificates.Any() || authEncryptCertificate == null)
            {
                cloudCertificateManager.Rebuild();
                authSignatureVerifyCertificates = cloudCertificateManager.GetAuthSignatureVerifyCertificates();
                authEncryptCertificate = cloudCertificateManager.GetAuthEncryptCertificate();
            }
            // Deferred LINQ projection; the thumbprints are computed only when ToList runs for the
            // trusted issuer entry below.
            var verifyThumbprints = authSignatureVerifyCertificates.Select(auth => auth.ToJwtThumbprint());
            var decipherThumbprint = authEncryptCertificate.ToJwtThumbprint();

            // Default and maximum lifetimes are both one hour, so a requested lifetime cannot
            // exceed the default.
            var relyingParties = new RelyingPartiesSettingsBase
            {
                DefaultLifetime = TimeSpan.FromHours(1),
                MaxLifetime = TimeSpan.FromHours(1),
                SigningId = encipherThumbprint
            };
            // The relying party's EncipherId is the auth encrypt certificate's thumbprint, which
            // CloudTokenService later replaces with a rebuilt certificate when an issuer check
            // fails.
            relyingParties.Add(
                new RelyingPartySettingsBase
                {
                    Id = relyingPartyId,
                    DefaultLifetime = TimeSpan.FromHours(1),
                    MaxLifetime = TimeSpan.FromHours(1),
                    EncipherId = decipherThumbprint
                });

            var trustedIssuers = new TrustedIssuersSettingsBase
                {
                    DecipherId = encipherThumbprint
                };
            // Uses the same id as the relying party above; CloudTokenService depends on this when
            // it indexes RelyingParties by the issuer id.
            trustedIssuers.Add(
                    new TrustedIssuerSettingsBase
                        {
                            Id = relyingPartyId,
                            Location = cloudCustomer.GetAuthServiceEndpoint("/token"),
                            VerifyIds = verifyThumbprints.ToList()
                        });

            // Holds exactly one token service, keyed by the customer's token service id, whose
            // only allowed audience is the current host base URL.
            var tokenManagerSettings =
                new TokenManagerSettingsBase(new List<ITokenServiceSettings>
                        {
                            new TokenServiceSettingsBase
                                {
                                    Id = cloudCustomer.TokenServiceId,
                                    DisplayName = displayName,
                                    RelyingPartySettings = relyingParties,
                                    TrustedIssuerSettings = trustedIssuers,
                                    AllowedAudienceSettings = new List<Uri>
                                    {
                                        new Uri(RoutingHelper.GetHostBaseUrl())
                                    }
                                }
                        });
            return tokenManagerSettings;
        }

        private ITokenServices CreateTokenService()
        {
            ITokenServices instance = CreateEmptyTokenServices();

            ITokenServiceFactory tokenServiceFactory = GetTokenServiceFactory();
            var tokenManagerSettings = GetTokenManagerSettings(certificateManager, cloudCustomer, relyingPartyId, tokenServiceDisplayName);
            foreach (var tokenServiceSettings in tokenManagerSettings.TokenServiceSettings)
            {
                // The factory may return null for a settings entry; such entries are skipped
                // rather than added.
                ITokenService tokenService = tokenServiceFactory.CreateTokenService(tokenServiceSettings, certificateManager, claimsPrincipalFactory);
                if (tokenService != null)
                {
                    // A second service with the same id stops the build with
                    // ConfigurationErrorsException instead of overwriting the first.
                    if (!instance.ContainsKey(tokenService.Id))
                        instance.Add(tokenService.Id, tokenService);
                    else throw new ConfigurationErrorsException(string.Format(Resources.DuplicateTokenServiceKeyFormat, tokenService.Id));
                }
            }

            return instance;
        }

        private ITokenServices CreateEmptyTokenServices()
        {
            // Starts with an empty set that shares this manager's certificate manager and claims
            // factory.
            return new TokenServices(certificateManager, claimsPrincipalFactory);
        }

        private ITokenServiceFactory GetTokenServiceFactory()
        {
            return new JwtCloudTokenServiceFactory(certificateManager);
        }
    }
}
