namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// The cryptography section: the XML signature algorithms by certificate signature OID, and the
    /// named HMAC keys.
    /// </summary>
    public class CryptographySection : ConfigurationSection
    {
        private const string SignaturesPropertyName = "signatures";
        private const string HmacsPropertyName = "hmacs";

        [ConfigurationProperty(SignaturesPropertyName)]
        public SignaturesCollection Signatures
        {
            get { return (SignaturesCollection)this[SignaturesPropertyName]; }
        }

        [ConfigurationProperty(HmacsPropertyName)]
        public HmacsCollection Hmacs
        {
            get { return (HmacsCollection)this[HmacsPropertyName]; }
        }
    }

    /// <summary>
    /// The configured HMAC keys, one for each use by name.
    /// </summary>
    [ConfigurationCollection(typeof(HmacElement))]
    public class HmacsCollection : ConfigurationElementCollection<string, HmacElement>
    {
    }

    /// <summary>
    /// A named HMAC key.
    /// </summary>
    public class HmacElement : ConfigurationElement
    {
        private const string NamePropertyName = "name";
        private const string KeyPropertyName = "key";

        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return this[NamePropertyName] as string; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(KeyPropertyName, IsRequired = true)]
        public string Key
        {
            get { return this[KeyPropertyName] as string; }
            set { this[KeyPropertyName] = value; }
        }
    }
}
