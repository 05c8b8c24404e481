using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Tokens
{
    /// <summary>
    /// Type/claim for an OIDC token.
    /// May only contain an id_token.
    /// </summary>
    [DataContract]
    public class OidcToken
    {
        #region Properties

        /// <summary>
        /// Required by the manager; a response without it is refused during processing.
        /// </summary>
        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }

        /// <summary>
        /// Deserialized but not used in validating the identity.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Kept as a string, so a numeric value is not converted on deserialization.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public string ExpiresIn { get; set; }

        #endregion

        #region Operations

        /// <summary>
        /// Parses a JSON string and returns an instance of this type/claim.
        /// </summary>
        /// <param name="json">JSON string.</param>
        /// <returns>A new instance of this type or a populate instance.</returns>
        /// <exception cref="InvalidDataContractException">An error occurred during deserialization.</exception>
        /// <exception cref="SerializationException">An error occurred during deserialization - probably could not
        ///     deserialize the JSON.</exception>
        public static OidcToken FromJson(string json)
        {
            // Blank input gives null rather than an exception, so a caller dereferencing the
            // result must check it.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The string is turned into UTF-8 bytes so the stream-based serializer can read it.
            using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // Simple dictionary format keeps the same serializer settings as the other JSON
                // types here.
                return
                    (OidcToken)
                        new DataContractJsonSerializer(typeof(OidcToken),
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
        public static OidcToken FromJson(Stream jsonStream)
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
                (OidcToken)
                    new DataContractJsonSerializer(typeof(OidcToken),
                            new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true })
                        .ReadObject(jsonStream);
        }

        #endregion
    }
}
