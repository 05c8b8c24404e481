using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks
{
    /// <summary>
    /// A representation of a cryptographic key following the
    /// standards set out by RFC-7517 (https://tools.ietf.org/html/rfc7517).
    /// </summary>
    [DataContract]
    public class JsonWebKey
    {
        /// <summary>
        /// Short-hand for an Ecc key type.
        /// </summary>
        public const string EccKeyType = "EC"; // see: http://tools.ietf.org/html/rfc7517#section-6.2

        /// <summary>
        /// Short-hand for an RSA key type.
        /// </summary>
        public const string RsaKeyType = "RSA"; // see: http://tools.ietf.org/html/rfc7517#section-6.3

        /// <summary>
        /// Short-hand for a symmetric key type.
        /// </summary>
        public const string SymmetricKeyType = "oct"; // see: http://tools.ietf.org/html/rfc7517#section-6.4

        /// <summary>
        /// Is this an Ecc key?.
        /// </summary>
        public bool IsEccKey => EccKeyType.Equals(KeyType, System.StringComparison.Ordinal);

        /// <summary>
        /// Is this an RSA key?.
        /// </summary>
        public bool IsRsaKey => RsaKeyType.Equals(KeyType, System.StringComparison.Ordinal);

        /// <summary>
        /// Is this a symmetric key?.
        /// </summary>
        public bool IsSymmetricKey => SymmetricKeyType.Equals(KeyType, System.StringComparison.Ordinal);

        #region Core Properties

        /// <summary>
        /// The type of this JWK. For example RSA, EC or oct.
        /// </summary>
        /// <value>The type of the key.</value>
        [DataMember(Name = "kty")]
        public string KeyType { get; set; }

        /// <summary>
        /// What is this key used for? For example, signatures.
        /// </summary>
        /// <value>The public key use.</value>
        [DataMember(Name = "use")]
        public string PublicKeyUse { get; set; }

        /// <summary>
        /// The specific operations this key must be used for. For example, signing.
        /// </summary>
        /// <value>The key operations.</value>
        [DataMember(Name = "key_ops", EmitDefaultValue = false)]
        public string KeyOperations { get; set; }

        /// <summary>
        /// The algorithm that is to be used with this key.
        /// For example, RS256 indicates use of an RSA key with SHA-256 hashes.
        /// </summary>
        /// <value>The algorithm.</value>
        [DataMember(Name = "alg", EmitDefaultValue = false)]
        public string Algorithm { get; set; }

        /// <summary>
        /// An identifier for this key. This can be used to differentiate
        /// between multiple keys.
        /// </summary>
        /// <value>The key id.</value>
        [DataMember(Name = "kid", EmitDefaultValue = false)]
        public string KeyId { get; set; }

        #endregion

        #region Certificate Properties

        /// <summary>
        /// A pointer to a URL that can be resolved to a x.509
        /// digital certificate chain containing the public key/chain.
        /// </summary>
        /// <value>The X509 URL.</value>
        [DataMember(Name = "x5u", EmitDefaultValue = false)]
        public string X509Url { get; set; }

        /// <summary>
        /// An ordered list of one or more strings that represents the digital certificate chain.
        /// The first entry in the list of certificate strings must be the certificate corresponding to the public
        /// key. Followed by the remaining certificates in the chain.
        /// </summary>
        /// <value>The certificate chain.</value>
        [DataMember(Name = "x5c", EmitDefaultValue = false)]
        public List<string> CertificateChain { get; set; }

        /// <summary>
        /// The thumbprint (a SHA-1 hash) of the DER encoding of an X.509 certificate.
        /// </summary>
        /// <value>The certificate thumbprint.</value>
        [DataMember(Name = "x5t", EmitDefaultValue = false)]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// The thumbprint (a SHA-256 hash) of the DER encoding of an X.509 certificate.
        /// </summary>
        /// <value>The certificate thumbprint SHA256.</value>
        [DataMember(Name = "x5t#S256", EmitDefaultValue = false)]
        public string CertificateThumbprintSha256 { get; set; }

        #endregion

        #region RSA

        /// <summary>
        /// Gets or sets the RSA modulus.
        /// </summary>
        /// <value>The RSA modulus.</value>
        [DataMember(Name = "n", EmitDefaultValue = false)]
        public string RsaModulus { get; set; }

        /// <summary>
        /// The RSA public exponent.
        /// </summary>
        /// <value>The RSA public exponent.</value>
        [DataMember(Name = "e", EmitDefaultValue = false)]
        public string RsaPublicExponent { get; set; }

        /// <summary>
        /// The RSA private exponent.
        /// </summary>
        /// <value>The RSA private exponent.</value>
        [DataMember(Name = "d", EmitDefaultValue = false)]
        public string RsaPrivateExponent { get; set; }

        /// <summary>
        /// The RSA private secret prime #1.
        /// </summary>
        /// <value>The RSA p.</value>
        [DataMember(Name = "p", EmitDefaultValue = false)]
        public string RsaP { get; set; }

        /// <summary>
        /// The RSA private secret prime #2.
        /// </summary>
        /// <value>The RSA q.</value>
        [DataMember(Name = "q", EmitDefaultValue = false)]
        public string RsaQ { get; set; }

        /// <summary>
        /// The RSA CRT coefficient.
        /// </summary>
        /// <value>The inverse of Q mod P.</value>
        [DataMember(Name = "qi", EmitDefaultValue = false)]
        public string RsaInverseQ { get; set; }

        /// <summary>
        /// The RSA EMSA5 DP prime exponent.
        /// </summary>
        /// <value>The RSA prime exponent (DP) value.</value>
        [DataMember(Name = "dp", EmitDefaultValue = false)]
        public string RsaDP { get; set; }

        /// <summary>
        /// The RSA EMSA5 DQ prime exponent.
        /// </summary>
        /// <value>The RSA prime exponent (DQ) value.</value>
        [DataMember(Name = "dq", EmitDefaultValue = false)]
        public string RsaDQ { get; set; }

        #endregion

        #region Elliptic Curves

        /// <summary>
        /// Specifies the Cryptographic Curve used with this key.
        /// </summary>
        /// <value>The ECC curve.</value>
        [DataMember(Name = "crv", EmitDefaultValue = false)]
        public string EccCurve { get; set; }

        /// <summary>
        /// Contains the X coordinate for the Elliptic Curve public key.
        /// </summary>
        /// <value>The ECC x.</value>
        [DataMember(Name = "x", EmitDefaultValue = false)]
        public string EccX { get; set; }

        /// <summary>
        /// Contains the Y coordinate for the Elliptic Curve public key.
        /// </summary>
        /// <value>The ECC y.</value>
        [DataMember(Name = "y", EmitDefaultValue = false)]
        public string EccY { get; set; }

        #endregion

        #region Symmetric Keys

        /// <summary>
        /// The symmetric key.
        /// </summary>
        /// <value>The symmetric key.</value>
        [DataMember(Name = "k", EmitDefaultValue = false)]
        public string SymmetricKey { get; set; }

        #endregion
    }
}
