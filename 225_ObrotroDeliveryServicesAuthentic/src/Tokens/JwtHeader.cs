using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens
{
    /// <summary>
    /// Represents the JSON header of a JWT token.
    /// </summary>
    [DataContract]
    public class JwtHeader
    {
        /// <summary>
        /// Algorithm value for hmac-sha256 encoded tokens.
        /// </summary>
        public const string HmacSha256Algorithm = "HS256";
        /// <summary>
        /// Algorithm value for RSA encoded tokens.
        /// </summary>
        public const string RsaAlgorithm = "RS256";
        /// <summary>
        /// Algorithm value for "none" encoded tokens.
        /// </summary>
        public const string NoneAlgorithm = "none";

        /// <summary>
        /// Gets <c>true</c> for the HS256 hmac-sha256 signed algorithm
        /// </summary>
        public bool IsAlgorithmHs256
        {
            // Ordinal comparison is used, so "hs256" in a different case does not match.
            get { return HmacSha256Algorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Gets <c>true</c> for the RS256 rsa-sha256 signed algorithm
        /// </summary>
        public bool IsAlgorithmRs256
        {
            // Ordinal comparison is used, so the algorithm must be exactly "RS256".
            get { return RsaAlgorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Gets <c>true</c> for the "none" unsigned algorithm
        /// </summary>
        public bool IsAlgorithmNone
        {
            // Ordinal comparison is used, so only lowercase "none" matches.
            get { return NoneAlgorithm.Equals(Algorithm, StringComparison.Ordinal); }
        }

        /// <summary>
        /// Gets or sets the type of this token
        /// </summary>
        [DataMember(Name = "typ")]
        public string TokenType { get; set; }

        /// <summary>
        /// Gets or sets the type of algorithm used on this token
        /// </summary>
        [DataMember(Name = "alg")]
        public string Algorithm { get; set; }

        /// <summary>
        /// Gets or sets the URL for the key
        /// </summary>
        [DataMember(Name = "jku")]
        public string KeyUrl { get; set; }

        /// <summary>
        /// Gets or sets the key ID.
        /// </summary>
        /// <remarks>Must be a case-sensitive string</remarks>
        [DataMember(Name = "kid")]
        public string KeyId { get; set; }

        /// <summary>
        /// Gets or sets the URL for the X.509 Public Key Set
        /// </summary>
        [DataMember(Name = "x5u")]
        public string PublicCertificateUrl { get; set; }

        /// <summary>
        /// Gets or sets the X.509 Public Key Set Thumbprint
        /// </summary>
        [DataMember(Name = "x5t")]
        public string PublicCertificateThumbprint { get; set; }

        /// <summary>
        /// Parses a JSON representation of a header for a JWT token and returns an instance of this class.
        /// </summary>
        /// <param name="json">JSON string.</param>
        /// <returns>Header represented as an instance of this class, or <c>null</c> if <paramref name="json"/> is
        ///     blank.</returns>
        /// <exception cref="SerializationException">An error occurred during deserialization - probably could not
        ///     deserialize the JSON.</exception>
        public static JwtHeader FromJson(string json)
        {
            // A blank string gives null instead of throwing, so callers must check the result.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The text is re-encoded as UTF-8 bytes because the serializer reads from a stream.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Simple dictionary format lets plain JSON objects map onto dictionaries rather
                // than key/value arrays.
                return
                    (JwtHeader)
                        new DataContractJsonSerializer(typeof(JwtHeader),
                                new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true })
                            .ReadObject(memoryStream);
            }
        }

        /// <summary>
        /// Parses a JSON stream and returns an instance of this type/claim.
        /// </summary>
        /// <param name="jsonStream">A readable JSON stream.</param>
        /// <returns>A new instance of this type or a populated instance.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="jsonStream"/> was <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="jsonStream"/> was not readable.</exception>
        /// <exception cref="InvalidDataContractException">An error occurred during deserialization.</exception>
        /// <exception cref="SerializationException">An error occurred during deserialization - probably could not
        ///     deserialize the JSON.</exception>
        public static JwtHeader FromJson(Stream jsonStream)
        {
            // A null stream is an argument error here, unlike the string overload, which returns
            // null for blank input.
            if (jsonStream == null)
            {
                throw new ArgumentNullException(nameof(jsonStream));
            }
            // An unreadable stream is rejected before the serializer tries to read it.
            if (!jsonStream.CanRead)
            {
                throw new ArgumentOutOfRangeException(nameof(jsonStream));
            }

            // The stream is not disposed here; it stays owned by the caller.
            return
                (JwtHeader)
                    new DataContractJsonSerializer(typeof(JwtHeader),
                            new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true })
                        .ReadObject(jsonStream);
        }
    }
}
