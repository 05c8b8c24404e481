/*
 * Builds the cloud variant of the JWT token service. GetTrustedIssuers turns trusted-issuer
 * settings into issuer objects backed by certificates from a certificate manager, and
 * CreateService returns CloudTokenService instances. GetTrustedIssuers first checks that the
 * decipher certificate exists, then checks the verify certificates of each issuer setting, and
 * throws a configuration error on the first name that is missing. Each registered issuer shares
 * the one decipher certificate. GetTrustedIssuers works with the manager passed to it as an
 * argument, while CreateService passes on the manager that was captured when the factory was
 * constructed.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.CloudServices.Interfaces;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    /// <summary>
    /// TokenServiceFactory to create JWT based Token Services.
    /// </summary>
    public class JwtCloudTokenServiceFactory : TokenServiceFactoryBase
    {
        /// <summary>
        /// Cloud Certificate Manager.
        /// </summary>
        private readonly ICloudCertificateManager certificateManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="JwtCloudTokenServiceFactory" /> class.
        /// </summary>
        /// <param name="certificateManager">Certificate manager</param>
        public JwtCloudTokenServiceFactory(ICertificateManager certificateManager)
        {
            // The `as` cast yields null when the supplied manager does not implement
            // ICloudCertificateManager, and CreateService then hands that null to every service it
            // creates.
            this.certificateManager = certificateManager as ICloudCertificateManager;
        }

        /// <summary>
        /// Gets the trusted issuers for a token service.
        /// </summary>
        /// <param name="trustedIssuersSettings">Trusted issuers configuration settings</param>
        /// <param name="certificateManager">Certificate Manager</param>
        /// <returns>Trusted issuers</returns>
        protected override ITrustedIssuers GetTrustedIssuers(ITrustedIssuersSettings trustedIssuersSettings, ICertificateManager certificateManager)
        {
            // Both arguments are checked before the empty-settings shortcut, so a null manager is
            // rejected even when no issuers are configured.
            if (trustedIssuersSettings == null)
            {
                throw new ArgumentNullException("trustedIssuersSettings");
            }

            if (certificateManager == null)
            {
                throw new ArgumentNullException("certificateManager");
            }

            // No trusted issuers
            if (trustedIssuersSettings.Count == 0)
            {
                // With zero issuer settings, DecipherId is never read or checked, and the result
                // is an issuer collection that has no decipher certificate.
                return new TrustedIssuersBase(null);
            }

            // The decipher certificate is looked up once and shared by every issuer built in the
            // loop below.
            var decipherCertificateName = trustedIssuersSettings.DecipherId;

            // Verify the decipher certificate exists in the certificates
            if (!certificateManager.ContainsKey(decipherCertificateName))
            {
                // The missing name is traced before the exception, so the log shows which
                // configured certificate could not be found.
                Diagnostics.Trace.Tracer.WriteError("TokenServiceFactoryBase.GetTrustedIssuers() Decipher certificate name: {0} does not exist in the certificate collection", decipherCertificateName);
                throw new ConfigurationErrorsException(string.Format(Obrotro.DeliveryServices.Security.Properties.Resources.InvalidDecipherCertificateFormat, decipherCertificateName));
            }

            var decipherCert = certificateManager[decipherCertificateName];
            var trustedIssuers = new TrustedIssuersBase(decipherCert);

            // Every verify id of an issuer must exist before any of its certificates is fetched. A
            // single unknown id, for example ids "a,b" where only "a" is loaded, rejects the whole
            // configuration.
            foreach (ITrustedIssuerSettings issuersSetting in trustedIssuersSettings)
            {
                if (issuersSetting.VerifyIds.Any(verifyId => !certificateManager.Keys.Contains(verifyId)))
                {
                    Diagnostics.Trace.Tracer.WriteError("TokenServiceFactoryBase.GetTrustedIssuers() One or more verify certificate names: {0} do not exist in the certificate collection", issuersSetting.VerifyIds.ToArrayString(","));
                    throw new ConfigurationErrorsException(string.Format(Obrotro.DeliveryServices.Security.Properties.Resources.InvalidVerifyCertificateFormat, issuersSetting.Id, issuersSetting.VerifyId));
                }

                // get the certificate objects
                var verifyCerts = issuersSetting.VerifyIds.Select(id => certificateManager[id]).ToList();

                // The location is optional. A value that Uri.TryCreate cannot parse leaves it null
                // instead of failing, and because RelativeOrAbsolute is used, relative strings are
                // accepted too.
                Uri location = null;
                if (!string.IsNullOrEmpty(issuersSetting.Location))
                {
                    Uri issuerLocation;
                    if (Uri.TryCreate(issuersSetting.Location, UriKind.RelativeOrAbsolute, out issuerLocation))
                    {
                        location = issuerLocation;
                    }
                }

                // Each issuer is keyed by its settings Id. Its signature algorithm is derived only
                // from the first verify certificate in its list.
                trustedIssuers.Add(
                    issuersSetting.Id,
                    new TrustedIssuerBase(
                        issuersSetting.Id,
                        decipherCert,
                        verifyCerts,
                        GetXmlSignatureAlgorithm(verifyCerts[0], certificateManager),
                        location));
            }

            return trustedIssuers;
        }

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
        protected override ITokenService CreateService(
            string id,
            string displayName,
            IRelyingParties relyingParties,
            ITrustedIssuers trustedIssuers,
            ICollection<Uri> allowedAudiences,
            IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            // The service gets the cloud manager stored by the constructor, not the manager used
            // to build the trusted issuers.
            return new CloudTokenService(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory, this.certificateManager);
        }
    }
}
