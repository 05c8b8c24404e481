using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Helpers;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery
{
    /// <summary>
    /// A single JSON web key belonging to an IDP.
    /// </summary>
    [DataContract]
    public class JsonWebKey
    {
        #region Constants

        /// <summary>
        /// Parameter value for elliptic curve public keys.
        /// </summary>
        public const string EccKeyType = "EC";

        /// <summary>
        /// Parameter value for RSA public keys.
        /// </summary>
        public const string RsaKeyType = "RSA";

        /// <summary>
        /// Parameter value for symmetric secret keys.
        /// </summary>
        public const string SymmetricKeyType = "oct";

        #endregion Constants

        #region Type properties

        /// <summary>
        /// Gets whether the key type is elliptic curve public key type.
        /// </summary>
        public bool IsEccKey
        {
            // Ordinal comparison means "EC" must match case exactly; a null key type gives false.
            get { return EccKeyType.Equals(KeyType, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Gets whether the key type is RSA public key type.
        /// </summary>
        public bool IsRsaKey
        {
            // Ordinal comparison means "RSA" must match case exactly; a null key type gives false.
            get { return RsaKeyType.Equals(KeyType, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Gets whether the key type is shared secret key type.
        /// </summary>
        public bool IsSymmetricKey
        {
            // Ordinal comparison means "oct" must match case exactly; a null key type gives false.
            get { return SymmetricKeyType.Equals(KeyType, StringComparison.Ordinal); }
        }

        #endregion Type properties

        #region Common parameters

        /// <summary>
        /// Parameter that identifies the cryptographic algorithm family used with the key.
        /// </summary>
        [DataMember(Name = "kty")]
        public string KeyType { get; set; }

        /// <summary>
        /// Parameter identifying the intended use of the public key.  If omitted to accept everything.
        /// </summary>
        [DataMember(Name = "use")]
        public string PublicKeyUse { get; set; }

        /// <summary>
        /// Parameter identifying the operation(s) for which the key is intended to be used.  This parameter is
        ///     intended for use by applications that use the more general JWK format, but is possible to use within a
        ///     <see cref="OidcDiscovery">discovery document</see> as well.
        /// </summary>
        [DataMember(Name = "key_ops")]
        public string KeyOperations { get; set; }

        /// <summary>
        /// Parameter identifying the algorithm intended for use with the key.  This parameter is intended for use by
        ///     applications that use the more general JWK format, but is possible to use within a <see
        ///     cref="OidcDiscovery">discovery document</see> as well.
        /// </summary>
        [DataMember(Name = "alg")]
        public string Algorithm { get; set; }

        /// <summary>
        /// Parameter used to match a specific key.  This is used, for instance, to choose among a set of keys within a
        ///     JWK Set during key rollover.  The structure of the "kid" value is unspecified.  When "kid" values are
        ///     used within a JWK Set, different keys within the JWK Set SHOULD use distinct "kid" values.
        /// </summary>
        [DataMember(Name = "kid")]
        public string KeyId { get; set; }

        /// <summary>
        /// Parameter containing a URI that refers to a resource for an X.509 public key certificate or certificate
        ///     chain.
        /// </summary>
        [DataMember(Name = "x5u")]
        public string X509Url { get; set; }

        /// <summary>
        /// Parameter containing a chain of one or more certificates encoded as a JSON array.
        /// </summary>
        [DataMember(Name = "x5c")]
        public List<string> CertificateChain { get; set; }

        /// <summary>
        /// Parameter providing a base64url-encoded SHA-1 thumbprint (a.k.a. digest) of the DER encoding of an X.509
        ///     certificate.
        /// </summary>
        [DataMember(Name = "x5t")]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Parameter providing a base64url-encoded SHA-256 thumbprint (a.k.a. digest) of the DER encoding of an X.509
        ///     certificate.
        /// </summary>
        [DataMember(Name = "x5t#S256")]
        public string CertificateThumbprintSha256 { get; set; }

        #endregion Common parameters

        #region RSA public key parameters

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.1.1">Modulus</a> parameter for RSA public
        ///     keys (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "n")]
        public string RsaModulus { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.1.1">Exponent</a> parameter for RSA public keys
        ///     (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "e")]
        public string RsaPublicExponent { get; set; }

        #endregion RSA public key parameters

        #region RSA private key parameters

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.1">Private Exponent</a> RSA private key
        ///     parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "d")]
        public string RsaPrivateExponent { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.7">First prime factor</a> RSA private key
        ///     parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "p")]
        public string RsaP { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.7">Second prime factor</a> RSA private key
        ///     parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "q")]
        public string RsaQ { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.7">crt coefficient</a> RSA private key
        ///     parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "qi")]
        public string RsaInverseQ { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.7">First factor CRT exponent</a> RSA private
        ///     key parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "dp")]
        public string RsaDP { get; set; }

        /// <summary>
        /// <a href="http://tools.ietf.org/html/rfc7518#section-6.3.2.7">Second factor CRT exponent</a> RSA private
        ///     key parameter (specific though to this JWT key data).
        /// </summary>
        [DataMember(Name = "dq")]
        public string RsaDQ { get; set; }

        #endregion RSA private key parameters

        #region Elliptic curve key parameters

        /// <summary>
        /// Parameter identifying the cryptographic curve used with the key.  The PKIX curve identifier DOES NOT
        ///     conform to JWK spec case, secp384r1, brainpoolP512r1.
        /// </summary>
        [DataMember(Name = "crv")]
        public string EccCurve { get; set; }

        /// <summary>
        /// <see cref="EccCurve" /> public key X-coordinate
        /// </summary>
        [DataMember(Name = "x")]
        public string EccX { get; set; }

        /// <summary>
        /// <see cref="EccCurve"/> public key Y-coordinate
        /// </summary>
        [DataMember(Name = "y")]
        public string EccY { get; set; }

        #endregion Elliptic curve key parameters

        #region Symmetric (shared) key parameters

        /// <summary>
        /// Symmetric (shared) key's value
        /// </summary>
        [DataMember(Name = "k")]
        public string SymmetricKey { get; set; }

        #endregion Symmetric (shared) key parameters
    }
}
