namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwt
{
    using System;
    using System.IO;
    using System.Text;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;

    /// <summary>
    /// JWT Header Json Object
    /// </summary>
    [DataContract]
    public class JwtHeader
    {
        /// <summary>
        /// Gets or sets the algorithm parameter providing the algorithm selected to sign the token.
        /// </summary>
        [DataMember(Name = "alg")]
        public string Algorithm { get; set; }

        /// <summary>
        /// Gets or sets the type parameter providing the type of the token.
        /// </summary>
        [DataMember(Name = "typ")]
        public string TokenType { get; set; }

        /// <summary>
        /// Gets or sets the key id parameter providing a hint indicating the key used to create the token.
        /// </summary>
        /// <remarks>This is a nonstandard field</remarks>
        [DataMember(Name = "kid")]
        public string KeyId { get; set; }

        /// <summary>
        /// Gets or sets the key id parameter providing a certificate thumbprint.
        /// </summary>
        /// <remarks>This is a nonstandard field</remarks>
        [DataMember(Name = "x5t")]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// Converts the specified serialized json into an instance of the <see cref="JwtHeader"/>
        /// </summary>
        /// <param name="json">Serialized json.</param>
        /// <returns>Instance of <see cref="JwtHeader"/></returns>
        public static JwtHeader FromJson(string json)
        {
            // Null, empty or whitespace input returns null instead of throwing, so callers must
            // check for null.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The input must already be decoded JSON text, not the encoded segment of a token.
            var jsonBytes = Encoding.UTF8.GetBytes(json);
            using (var ms = new MemoryStream(jsonBytes))
            {
                // Members not in the contract are ignored and absent ones stay null, but malformed
                // JSON throws SerializationException.
                var serializer = new DataContractJsonSerializer(typeof(JwtHeader), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });
                return (JwtHeader)serializer.ReadObject(ms);
            }
        }
    }
}
