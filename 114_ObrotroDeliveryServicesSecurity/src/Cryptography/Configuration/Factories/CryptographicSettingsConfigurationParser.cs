namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories
{
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Diagnostics;

    /// <summary>
    /// Creates the cryptographic settings from an application's configuration file.
    /// </summary>
    public class CryptographicSettingsConfigurationParser
    {
        private const string DefaultSectionPath = "obrotro.deliveryservices/cryptography";
        private readonly string SectionPath;

        public CryptographicSettingsConfigurationParser(string sectionPath)
        {
            SectionPath = string.IsNullOrEmpty(sectionPath) ? DefaultSectionPath : sectionPath;
        }

        public CryptographicSettingsConfigurationParser() : this(DefaultSectionPath)
        {
        }

        /// <summary>
        /// Settings with an algorithm for each configured signature OID whose class can be created,
        /// and each named HMAC key; empty when the section is missing.
        /// </summary>
        public ICryptographicSettings CreateCryptographicSettings()
        {
            var signatures = new XmlSignaturesBase();
            var hmacs = new HmacSettingsCollectionBase();
            var section = ConfigurationUtil.GetSection(SectionPath) as CryptographySection;

            if (section != null)
            {
                foreach (var element in section.Signatures.Entries())
                {
                    var signature = ObjectFactory.CreateObjectOfType(element.ClassType) as IXmlSignature;
                    if (signature == null)
                    {
                        Trace.Tracer.WriteError("Signature object not created for: {0}", element.ClassType);
                        continue;
                    }

                    signature.SignatureUri = element.Algorithm;
                    signature.DigestMethod = element.DigestMethod;
                    signatures[element.Oid] = signature;
                }

                foreach (var element in section.Hmacs.Entries())
                {
                    hmacs[element.Name] = new HmacSettingsBase { Key = element.Key };
                }
            }

            return new CryptographicSettingsBase { XmlSignatureAlgorithms = signatures, HmacSettings = hmacs };
        }
    }
}
