/*
 * Builds a certificate manager from the certificate-manager configuration section. The constructor
 * fixes three things: the section path, the store used to resolve thumbprints, and the
 * cryptographic settings. CreateCertificateManager then loads the section, resolves its entries
 * against that store, and copies each id and certificate pair into a new manager.
 */
namespace Obrotro.DeliveryServices.Security.Certificates.Configuration.Factories
{
    using System;

    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;

    /// <summary>
    /// Responsible for creating a certificate manager instance from an application's configuration file.
    /// </summary>
    public class CertificateManagerConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/certificateManager";
        private readonly string SectionPath;
        private readonly ICryptographicSettings CryptographicSettings;
        private readonly ICertificateStore CertificateStore;

        public CertificateManagerConfigurationParser(string sectionPath, ICertificateStore certificateStore, ICryptographicSettings cryptographicSettings)
        {
            if (certificateStore == null)
            {
                throw new ArgumentNullException("certificateStore");
            }

            // A null or empty path falls back to the default. Null settings are replaced by a
            // default object with base XML signature algorithms, so the manager always receives
            // settings.
            SectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
            CryptographicSettings = cryptographicSettings ?? new CryptographicSettingsBase { XmlSignatureAlgorithms = new XmlSignaturesBase() };
            CertificateStore = certificateStore;
        }

        public CertificateManagerConfigurationParser(ICertificateStore certificateStore, ICryptographicSettings cryptographicSettings) : this(DefaultSectionPath, certificateStore, cryptographicSettings)
        {
        }

        public CertificateManagerBase CreateCertificateManager()
        {
            var certificateManager = new CertificateManagerBase() { CryptographicSettings = CryptographicSettings };

            // If the lookup returns null or another type, the cast gives null. In that case the
            // manager is returned empty, with only its settings, and no exception is thrown.
            var section = ConfigurationUtil.GetSection(SectionPath) as CertificateManagerSection;

            if (section != null)
            {
                var mappings = section.GetCertificateDictionary(CertificateStore);

                if (mappings != null)
                {
                    foreach (var mapping in mappings)
                    {
                        certificateManager.Add(mapping.Key, mapping.Value);
                    }
                }
            }

            return certificateManager;
        }
    }
}
