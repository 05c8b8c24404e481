/*
 * Extension helpers used by the SAML certificate cmdlets. GetCloudServiceProviderSettings returns
 * the cloud SAML service provider settings or throws. GetCertificateFromId maps a configuration
 * certificate id to a thumbprint and then to a store certificate. ImportCertificate performs the
 * reverse: it stores a certificate, records it under a new GUID id and grants the app pool read
 * access to its private key.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Authentication.Cloud.Configuration.Model;
using Obrotro.DeliveryServices.Security.Certificates;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.Model.Common;
using Obrotro.StoreFront.Model;

namespace Obrotro.StoreFront.Authentication.Cloud.Cmdlets.Saml
{
    public static class CertificateExtensions
    {
        public static ServiceProvider GetCloudServiceProviderSettings(this AuthenticationService authenticationService)
        {
            // This uses the same lookup as GetCloudAuthenticationSettings, but missing data
            // becomes an exception with a message instead of a null.
            var cloudSaml = authenticationService.AuthenticationSettings.Values.OfType<CloudAuthenticationModel>().FirstOrDefault();

            if (cloudSaml == null)
            {
                throw new Exception("The Cloud SAML Forms settings were not found.");
            }
            // Both the Saml section and its ServiceProvider must be present, so callers can use
            // the result without further null checks.
            if (cloudSaml.Saml == null || cloudSaml.Saml.ServiceProvider == null)
            {
                throw new Exception("The cloud based Service Provider settings were not found.");
            }

            return cloudSaml.Saml.ServiceProvider;
        }

        public static X509Certificate2 GetCertificateFromId(this AuthenticationService authenticationService, string id)
        {
            // The id comparison ignores case, so "ABC" and "abc" refer to the same entry; the
            // first match wins.
            var certificate = authenticationService.Certificates.FirstOrDefault(c => c.Id.Equals(id, StringComparison.OrdinalIgnoreCase));

            if (certificate == null)
            {
                throw new Exception(String.Format("A Certificate was not found with id: {0}", id));
            }

            var store = new CertificateStoreBase();
            var thumbprint = certificate.Thumbprint;
            // The configuration stores only a thumbprint, so the certificate itself is loaded from
            // the store. FirstOrDefault yields null when the store lookup returns no entries.
            var storeCertificate = store.GetCertificate(thumbprint).FirstOrDefault();

            return storeCertificate;
        }

        /// <summary>
        /// This changes the service only in memory. The caller must call Save for the new
        /// Certificates entry to persist.
        /// </summary>
        public static string ImportCertificate(this AuthenticationService authenticationService, X509Certificate2 certificate)
        {
            // Save into store
            var store = new CertificateStoreBase();
            store.AddCertificate(certificate);

            // Save the details in the configuration
            var id = Guid.NewGuid().ToString();

            // The GUID string is the id that the SAML settings later reference and that
            // GetCertificateFromId resolves.
            authenticationService.Certificates.Add(new global::Obrotro.StoreFront.Model.Common.Certificate(id) { Thumbprint = certificate.Thumbprint });

            // give the IIS App Pool access to the certificate
            PrivateKey.AddReadAccessToPrivateKey(certificate, string.Format("IIS APPPOOL\\{0}", authenticationService.WebApplication.AppPool));

            // The caller passes this id to SetCertificateById to point the SAML settings at the
            // imported certificate.
            return id;
        }
    }
}
