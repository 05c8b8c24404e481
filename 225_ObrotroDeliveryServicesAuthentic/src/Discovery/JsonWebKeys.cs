using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Obrotro.DeliveryServices.Authentication.OpenIDConnect.Helpers;

namespace Obrotro.DeliveryServices.Authentication.OpenIDConnect.Discovery
{
    /// <summary>
    ///  Collection of JSON web keys. (http://tools.ietf.org/html/draft-ietf-jose-json-web-key-20#section-4)
    /// </summary>
    [DataContract]
    public class JsonWebKeys
    {
        /// <summary>
        /// A single shared client is reused for every download instead of one per call, and every
        /// request asks for JSON.
        /// </summary>
        private static readonly HttpClient HttpClient = CreateHttpClient();

        /// <summary>
        ///     JSON web keys.
        /// </summary>
        /// <remarks>
        ///     http://tools.ietf.org/html/draft-ietf-jose-json-web-key-20#section-4.4
        /// </remarks>
        [DataMember(Name = "keys")]
        public List<JsonWebKey> Keys { get; set; }

        /// <summary>
        ///     Converts a JSON string representation of a JWK to a JWKS.
        /// </summary>
        /// <param name="json">A JSON formatted string.</param>
        /// <returns>JSON web key(s) represented as a JWKS.</returns>
        public static JsonWebKeys FromJson(string json)
        {
            // Empty or whitespace input yields null rather than an empty key set.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // The simple dictionary format reads JSON objects as plain name/value pairs.
            var serializer = new DataContractJsonSerializer(typeof(JsonWebKeys), new DataContractJsonSerializerSettings
                                                                                 {
                                                                                     UseSimpleDictionaryFormat = true
                                                                                 });

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return (JsonWebKeys)serializer.ReadObject(stream);
            }
        }

        /// <summary>
        ///     Converts a JSON stream representation of a JWK to a JWKS.
        /// </summary>
        /// <param name="jsonStream">A JSON formatted stream.</param>
        /// <returns>JSON web key(s) represented as a JWKS.</returns>
        public static JsonWebKeys FromJson(Stream jsonStream)
        {
            if (jsonStream == null)
            {
                throw new System.ArgumentNullException("jsonStream");
            }

            // Writes nothing to the stream and does not dispose it; the caller keeps ownership.
            if (!jsonStream.CanRead)
            {
                throw new System.ArgumentOutOfRangeException("jsonStream");
            }

            var serializer = new DataContractJsonSerializer(typeof(JsonWebKeys), new DataContractJsonSerializerSettings
                                                                                 {
                                                                                     UseSimpleDictionaryFormat = true
                                                                                 });

            return (JsonWebKeys) serializer.ReadObject(jsonStream);
        }

        /// <summary>
        ///     Converts a URL endpoint to a JWKS.
        /// </summary>
        /// <param name="webKeysEndpoint">The endpoint to query JSON data from.</param>
        /// <returns>JSON web key(s) represented as a JWKS.</returns>
        public static JsonWebKeys FromEndpoint(string webKeysEndpoint)
        {
            // Only headers are awaited before returning, so the body is streamed into the
            // deserializer instead of buffered first.
            using (var response = AsyncHelper.RunSync(() => 
                                                        HttpClient.GetAsync(webKeysEndpoint,
                                                                            HttpCompletionOption.ResponseHeadersRead)))
            {
                // Any non-success status yields null, the same as an absent key set, so callers
                // cannot tell the two apart.
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }

                // The content stream is disposed here, before the response itself.
                using (Stream content = AsyncHelper.RunSync(response.Content.ReadAsStreamAsync))
                {
                    return FromJson(content);
                }
            }
        }

        private static HttpClient CreateHttpClient()
        {
            var client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
