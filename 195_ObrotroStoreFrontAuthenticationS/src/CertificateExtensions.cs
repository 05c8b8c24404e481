/*
 * Extension methods on AuthenticationService that the SAML certificate cmdlets share: finding the
 * SAML service-provider settings, turning a certificate record id into an X509Certificate2, and
 * registering a new certificate. ImportCertificate returns a fresh id, and callers store it in the
 * settings that GetServiceProviderSettings returns before they save. GetCertificateFromId later
 * turns that id back into a certificate through the stored thumbprint. None of these methods save
 * the service.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Obrotro.DeliveryServices.Security.Certificates;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFront.Model.Authentication;
using Obrotro.StoreFront.Model.Authentication.SAML20;
using Obrotro.StoreFront.Model.Common;
using Certificate = Obrotro.StoreFront.Model.Common.Certificate;

namespace Obrotro.StoreFront.Authentication.Saml.Cmdlets
{
    public static class CertificateExtensions
    {
        public static ServiceProvider GetServiceProviderSettings(this AuthenticationService authenticationService)
        {
            // Uses the first SamlFormsAuthentication among the settings values. OfType skips
            // entries of other types and nulls, so a service with no SAML forms entry reaches the
            // throw below.
            var samlConfig = authenticationService.AuthenticationSettings.Values.OfType<SamlFormsAuthentication>().FirstOrDefault();
            if (samlConfig == null)
            {
                throw new Exception("The SAML Forms settings were not found.");
            }

            if (samlConfig.SamlSettings == null || samlConfig.SamlSettings.ServiceProvider == null)
            {
                throw new Exception("The Service provider settings were not found.");
            }

            return samlConfig.SamlSettings.ServiceProvider;
        }

        public static X509Certificate2 GetCertificateFromId(this AuthenticationService authenticationService, string id)
        {
            // Ids are matched ignoring case, so "ABC" finds a record stored as "abc". A null id
            // matches nothing and ends in the exception.
            var certificate = authenticationService.Certificates.FirstOrDefault(c => c.Id.Equals(id, StringComparison.OrdinalIgnoreCase));
            if (certificate == null)
            {
                throw new Exception(string.Format("A Certificate was not found with id: {0}", id));
            }

            // The record keeps only the thumbprint. The certificate object is looked up by that
            // thumbprint through CertificateStoreBase, and the first match is returned.
            return new CertificateStoreBase().GetCertificate(certificate.Thumbprint).FirstOrDefault();
        }

        public static string ImportCertificate(this AuthenticationService authenticationService, X509Certificate2 certificate)
        {
            var certificateStore = new CertificateStoreBase();
            certificateStore.AddCertificate(certificate);

            // The record id is a new GUID string, not the thumbprint. Importing the same
            // certificate twice therefore yields two records with different ids and the same
            // thumbprint.
            var id = Guid.NewGuid().ToString();
            authenticationService.Certificates.Add(new Certificate(id) { Thumbprint = certificate.Thumbprint });

            // Builds the IIS application pool account name, so pool StoreAppPool gives IIS
            // APPPOOL\StoreAppPool, and passes it with the certificate to
            // PrivateKey.AddReadAccessToPrivateKey.
            PrivateKey.AddReadAccessToPrivateKey(certificate, string.Format("IIS APPPOOL\\{0}", authenticationService.WebApplication.AppPool));

            return id;
        }
    }
}
