namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration
{
    using System.Configuration;
    using Obrotro.DeliveryServices.Configuration.Abstractions;

    /// <summary>
    /// The configured XML signature algorithms, one for each certificate signature algorithm OID.
    /// </summary>
    [ConfigurationCollection(typeof(SignatureElement))]
    public class SignaturesCollection : ConfigurationElementCollection<string, SignatureElement>
    {
    }

    /// <summary>
    /// Maps a certificate signature algorithm OID to the IXmlSignature class that signs with it,
    /// and the signature and digest method URIs that class uses.
    /// </summary>
    public class SignatureElement : ConfigurationElement
    {
        private const string OidPropertyName = "oid";
        private const string ClassTypePropertyName = "class";
        private const string AlgorithmPropertyName = "algorithm";
        private const string DigestMethodPropertyName = "digestMethod";

        [ConfigurationProperty(OidPropertyName, IsRequired = true, IsKey = true)]
        public string Oid
        {
            get { return this[OidPropertyName] as string; }
            set { this[OidPropertyName] = value; }
        }

        [ConfigurationProperty(ClassTypePropertyName, IsRequired = true)]
        public string ClassType
        {
            get { return this[ClassTypePropertyName] as string; }
            set { this[ClassTypePropertyName] = value; }
        }

        [ConfigurationProperty(AlgorithmPropertyName, IsRequired = true)]
        public string Algorithm
        {
            get { return this[AlgorithmPropertyName] as string; }
            set { this[AlgorithmPropertyName] = value; }
        }

        [ConfigurationProperty(DigestMethodPropertyName, IsRequired = true)]
        public string DigestMethod
        {
            get { return this[DigestMethodPropertyName] as string; }
            set { this[DigestMethodPropertyName] = value; }
        }
    }
}
