namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Abstractions
{
    using Interfaces;

    /// <summary>
    /// Holds the XML signature algorithms and the HMAC settings.
    /// </summary>
    public class CryptographicSettingsBase : ICryptographicSettings
    {
        public IXmlSignatures XmlSignatureAlgorithms { get; set; }

        public IHmacSettingsCollection HmacSettings { get; set; }
    }
}
