/*
 * Groups the XML signature algorithm table with the HMAC settings collection.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces
{
    public interface ICryptographicSettings
    {
        IXmlSignatures XmlSignatureAlgorithms { get; }

        IHmacSettingsCollection HmacSettings { get; }
    }
}
