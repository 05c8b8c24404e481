using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients;
using Obrotro.DeliveryServices.ServiceLocator;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Jwks
{
    /// <summary>
    /// A collection of JSON Web Keys as defined by RFC-7517 (https://tools.ietf.org/html/rfc7517).
    /// </summary>
    [DataContract]
    public class JsonWebKeys
    {
        /// <summary>
        /// The collection of keys.
        /// </summary>
        /// <value>The keys.</value>
        [DataMember(Name = "keys")]
        public List<JsonWebKey> Keys { get; set; }

        /// <summary>
        /// Create a populated JsonWebKeys object from its JSON representation.
        /// </summary>
        /// <param name="json">Required JSON.</param>
        /// <returns>The JSON web key.</returns>
        public static JsonWebKeys FromJson(string json)
        {
            // Blank input returns null instead of throwing.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            using (var sourceAsStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                // The simple dictionary format reads JSON objects as plain key/value maps.
                var serializer = new DataContractJsonSerializer(
                    typeof(JsonWebKeys),
                    new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

                // Malformed JSON throws from ReadObject; the stream is disposed either way.
                return (JsonWebKeys)serializer.ReadObject(sourceAsStream);
            }
        }

        /// <summary>
        /// Get an object by deserialising the JSON data stored at an endpoint.
        /// </summary>
        /// <param name="webKeysEndpoint">
        /// The endpoint containing the JSON encoded web keys.
        /// </param>
        /// <returns>The web keys at the endpoint.</returns>
        public static async Task<JsonWebKeys> FromEndpoint(string webKeysEndpoint)
        {
            // Returns null when no client is registered, so callers must handle a null result as
            // well as a failure.
            var jwksClient = ServiceLocation.GetInstanceOrDefault<IJwksClientAsync>();

            if (jwksClient != null)
            {
                // ConfigureAwait(false) keeps the continuation off the caller's context.
                return await jwksClient.GetJwks(webKeysEndpoint).ConfigureAwait(false);
            }
            return null;
        }
    }
}
