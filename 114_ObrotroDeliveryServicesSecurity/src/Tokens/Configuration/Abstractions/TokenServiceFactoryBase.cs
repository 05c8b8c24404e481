/*
 * Turns one token service's settings into a token service. CreateTokenService calls TryParse,
 * which builds the relying parties and trusted issuers through GetRelyingParties and
 * GetTrustedIssuers. For non-empty settings, those two methods look up each configured certificate
 * id in the certificate manager and pick an XML signature algorithm per certificate through
 * GetXmlSignatureAlgorithm. If parsing succeeds, CreateService builds the service; if it fails, an
 * error is traced and null is returned. A missing certificate is not a parse failure: it throws
 * ConfigurationErrorsException, which passes straight out of CreateTokenService. Every step is
 * protected virtual except the static algorithm lookup, so a derived factory can replace any of
 * them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Claims.Abstractions;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;
using Obrotro.DeliveryServices.Security.Tokens.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.Security.Properties;
using Obrotro.DeliveryServices.Configuration.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Diagnostics;

namespace Obrotro.DeliveryServices.Security.Tokens.Configuration.Abstractions
{
    public class TokenServiceFactoryBase : ITokenServiceFactory
    {
        /// <summary>
        /// parse the given settings and create a token service.
        /// Returns null if the settings cannot be parsed.
        /// </summary>
        /// <param name="tokenServiceSetting"></param>
        /// <param name="certificateManager"></param>
        /// <param name="claimsPrincipalFactory"></param>
        /// <returns></returns>
        public virtual ITokenService CreateTokenService(ITokenServiceSettings tokenServiceSetting, ICertificateManager certificateManager, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            if (null == tokenServiceSetting)
            {
                throw new ArgumentNullException("tokenServiceSetting");
            }

            if (null == certificateManager)
            {
                throw new ArgumentNullException("certificateManager");
            }

            if (null == claimsPrincipalFactory)
            {
                throw new ArgumentException("claimsPrincipalFactory");
            }

            string id;
            string displayName;
            IRelyingParties relyingParties;
            ITrustedIssuers trustedIssuers;
            ICollection<Uri> allowedAudiences;

            if (TryParse(tokenServiceSetting, certificateManager,out id, out displayName, out relyingParties, out trustedIssuers, out allowedAudiences ))
            {
                return CreateService(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory);
            }
            

            // Reached only when TryParse returned false, meaning the id was empty or all three
            // settings groups were null. The details are written only when error tracing is
            // enabled.
            if (Trace.Tracer.TraceError)
            {
                var tracer = Trace.Tracer;
                tracer.WriteError("TokenServiceFactoryBase.CreateTokenService() Failed to parse service configuration;"); ;
                tracer.WriteError("\tDisplay Name: {0}", tokenServiceSetting.DisplayName);
                tracer.WriteError("\tService Id: {0}", tokenServiceSetting.Id);
            }

            // TokenManagerFactoryBase skips a null service, so a settings entry that fails to
            // parse is dropped rather than stopping the whole build.
            return null;
         }

        /// <summary>
        /// Succeeds when the settings have a non-empty id and at least one of the relying-party,
        /// trusted-issuer or allowed-audience groups. For example, the id "sts" with all three
        /// groups null returns false and leaves every out value null.
        /// </summary>
        protected virtual bool TryParse(ITokenServiceSettings tokenServiceSettings, ICertificateManager certificateManager, out string id, out string displayName, out IRelyingParties relyingParties, out ITrustedIssuers trustedIssuers, out ICollection<Uri> allowedAudiences)
        {
            if (null == tokenServiceSettings)
            {
                throw new ArgumentNullException("tokenServiceSettings");
            }

            if (null == certificateManager)
            {
                throw new ArgumentNullException("certificateManager");
            }

            bool result = false;

            // C# requires every out value to be assigned. These nulls are what the caller receives
            // when false is returned.
            id = null;
            displayName = null;
            relyingParties = null;
            trustedIssuers = null;
            allowedAudiences = null;

            var tryId = tokenServiceSettings.Id;
            if (!string.IsNullOrEmpty(tryId))
            {
                if (null != tokenServiceSettings.RelyingPartySettings ||
                    null != tokenServiceSettings.TrustedIssuerSettings ||
                    null != tokenServiceSettings.AllowedAudienceSettings
                    )
                {
                    // Relying-party settings are passed on without a null check here, and
                    // GetRelyingParties rejects null with ArgumentNullException. A configuration
                    // that gets past the check above therefore has to include relying-party
                    // settings.
                    relyingParties = GetRelyingParties(tokenServiceSettings.RelyingPartySettings, certificateManager);

                    if (null != tokenServiceSettings.TrustedIssuerSettings)
                    {
                        trustedIssuers = GetTrustedIssuers(tokenServiceSettings.TrustedIssuerSettings, certificateManager);
                    }

                    id = tryId;
                    displayName = tokenServiceSettings.DisplayName;
                    // The settings' own audience list is handed over by reference rather than
                    // copied, and it may be null. On success trustedIssuers is also still null
                    // when no trusted-issuer settings exist.
                    allowedAudiences = tokenServiceSettings.AllowedAudienceSettings;
                    result = true;
                }

            }

            return result;
        }



        /// <summary>
        /// With no parties, returns a collection that holds only the lifetimes. Otherwise it
        /// resolves the shared signing certificate once, then for each party resolves its encipher
        /// certificate, chooses its lifetimes and adds a RelyingPartyBase under the party's id.
        /// </summary>
        protected virtual IRelyingParties GetRelyingParties(IRelyingPartiesSettings relyingPartiesSettings, ICertificateManager certificateManager)
        {
            if (null == relyingPartiesSettings)
            {
                throw new  ArgumentNullException("relyingPartiesSettings");
            }

            if (null == certificateManager)
            {
                throw new ArgumentNullException("certificateManager");
            }
           
            // if no relying parties then return an empty class
            // there is always a class, but never a certificate.
            if ( 0 == relyingPartiesSettings.Count)
            {
                // The null binds to the constructor that takes a single certificate, because a
                // TimeSpan cannot be null.
                return new RelyingPartiesBase(null, relyingPartiesSettings.DefaultLifetime, relyingPartiesSettings.MaxLifetime);
            }


            // verify that the signing certificate is in the certificate collection 
            string collectionKey =  relyingPartiesSettings.SigningId;
            // An unknown signing id is traced and then stops the whole service with
            // ConfigurationErrorsException, however valid the individual parties are.
            if (!certificateManager.ContainsKey(collectionKey))
            {
                Trace.Tracer.WriteError("TokenServiceFactoryBase.GetRelyingParties() Siging certificate name: {0} does not exist in the certificate collection", collectionKey);

                throw new ConfigurationErrorsException(string.Format(Resources.InvalidSigningCertificateFormat, collectionKey));
            }

            X509Certificate2 signingCert = certificateManager[collectionKey];

            IRelyingParties relyingParties = new RelyingPartiesBase(signingCert, relyingPartiesSettings.DefaultLifetime, relyingPartiesSettings.MaxLifetime);

            foreach (var relyingPartySetting in relyingPartiesSettings)
            {
                // verify that the encipher certificate is in the certificate collection 
                if (!certificateManager.ContainsKey(relyingPartySetting.EncipherId))
                {
                    Trace.Tracer.WriteError("TokenServiceFactoryBase.GetRelyingParties() Encipher certificate name: {0} does not exist in the certificate collection", relyingPartySetting.EncipherId);

                    throw new ConfigurationErrorsException(string.Format(Resources.InvalidEncipherCertificateFormat, relyingPartySetting.Id, relyingPartySetting.EncipherId));
                }
                X509Certificate2 encipherCert = certificateManager[relyingPartySetting.EncipherId];

                // the TimeSpans are not required
                var defaultTokenLifetime = relyingPartySetting.DefaultLifetime > TimeSpan.Zero ? relyingPartySetting.DefaultLifetime : relyingPartiesSettings.DefaultLifetime;
                // Example: a party left at the default of minus one minute, in a collection whose
                // MaxLifetime is eight hours, gets eight hours. A party set to two hours keeps two
                // hours, and a party set to zero also falls back to the collection's value.
                var maxTokenLifetime = relyingPartySetting.MaxLifetime > TimeSpan.Zero ? relyingPartySetting.MaxLifetime : relyingPartiesSettings.MaxLifetime;
                // Every party shares the same signing certificate, and the signature algorithm is
                // looked up from that certificate for each party.
                relyingParties.Add(relyingPartySetting.Id,
                                   new RelyingPartyBase(relyingPartySetting.Id, encipherCert, signingCert,
                                                        GetXmlSignatureAlgorithm(signingCert, certificateManager),
                                                        defaultTokenLifetime, maxTokenLifetime, relyingPartySetting.ImpersonationLevel));
            }

            return relyingParties;


        }


        /// <summary>
        /// Mirrors GetRelyingParties for issuers. One decipher certificate is resolved for the
        /// whole collection, then each issuer gets its verify certificate, an optional location and
        /// a TrustedIssuerBase stored under the issuer's id.
        /// </summary>
        protected virtual ITrustedIssuers GetTrustedIssuers(ITrustedIssuersSettings trustedIssuersSettings, ICertificateManager certificateManager)
        {
            if (null == trustedIssuersSettings)
            {
                throw new ArgumentNullException("trustedIssuersSettings");
            }

            if (null == certificateManager)
            {
                throw new ArgumentNullException("certificateManager");
            }
          
            // there is always a class, but never a certificate.
            // if no trusted issuers then return an empty class
            if (0 == trustedIssuersSettings.Count)
            {
                return new TrustedIssuersBase(null);
            }


           // verify that the decipher certificate is in the certificate collection 
            string collectionKey =  trustedIssuersSettings.DecipherId;
            // As with the signing certificate, an unknown decipher id is traced and then fails the
            // entire service with ConfigurationErrorsException.
            if (!certificateManager.ContainsKey(collectionKey))
            {
                Trace.Tracer.WriteError("TokenServiceFactoryBase.GetTrustedIssuers() Decipher certificate name: {0} does not exist in the certificate collection", collectionKey);

                throw new ConfigurationErrorsException(string.Format(Resources.InvalidDecipherCertificateFormat, collectionKey));
            }
            X509Certificate2 decipherCert = certificateManager[collectionKey];


            ITrustedIssuers trustedIssuers = new TrustedIssuersBase(decipherCert);

            foreach (var trustedIssuerSetting in trustedIssuersSettings)
            {
                // verify that the verify certificate is in the certificate collection 
                 if (!certificateManager.ContainsKey(trustedIssuerSetting.VerifyId))
                {
                    Trace.Tracer.WriteError("TokenServiceFactoryBase.GetTrustedIssuers() Verify certificate name: {0} does not exist in the certificate collection", trustedIssuerSetting.VerifyId);

                     throw new ConfigurationErrorsException(string.Format(Resources.InvalidVerifyCertificateFormat, trustedIssuerSetting.Id, trustedIssuerSetting.VerifyId));
                }

                X509Certificate2 verifyCert = certificateManager[trustedIssuerSetting.VerifyId];

                // optional location
                Uri location = null;
                Uri uri;
                // A location that is empty or cannot be parsed as a URI is left null without
                // raising an error. Relative URIs are accepted.
                if (!string.IsNullOrEmpty(trustedIssuerSetting.Location) &&
                    Uri.TryCreate(trustedIssuerSetting.Location, UriKind.RelativeOrAbsolute, out uri))
                {
                    location = uri;
                }

                // The signature algorithm comes from the issuer's verify certificate, not from the
                // shared decipher certificate.
                trustedIssuers.Add(trustedIssuerSetting.Id, new TrustedIssuerBase(trustedIssuerSetting.Id, decipherCert, verifyCert, GetXmlSignatureAlgorithm(verifyCert, certificateManager), location));
            }

            return trustedIssuers;

        }

        /// <summary>
        /// Returns null when the certificate, the manager, its cryptographic settings or their
        /// algorithm table is missing, so a party or issuer ends up without an algorithm instead of
        /// failing. Otherwise the table's GetSignature chooses the algorithm for the given
        /// certificate.
        /// </summary>
        protected static IXmlSignature GetXmlSignatureAlgorithm(X509Certificate2 certificate, ICertificateManager certificateManager)
        {
            if (null == certificate || null == certificateManager || null == certificateManager.CryptographicSettings ||  null == certificateManager.CryptographicSettings.XmlSignatureAlgorithms)
            {
                return null;
            }

            return certificateManager.CryptographicSettings.XmlSignatureAlgorithms.GetSignature(certificate);
        }

        
        /// <summary>
        /// Last step of CreateTokenService. Override this to return a different ITokenService built
        /// from the same parsed parts.
        /// </summary>
        protected virtual ITokenService CreateService(string id, string displayName, IRelyingParties relyingParties, ITrustedIssuers trustedIssuers, ICollection<Uri> allowedAudiences, IClaimsPrincipalFactory claimsPrincipalFactory)
        {
            return new TokenServiceBase(id, displayName, relyingParties, trustedIssuers, allowedAudiences, claimsPrincipalFactory);
        }
    }
}
