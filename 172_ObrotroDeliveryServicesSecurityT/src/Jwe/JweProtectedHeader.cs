/*
 * Data contract for the JWE protected header, with the short JSON name given on each member.
 * FromJson turns decoded header text into an instance and returns null for null or whitespace
 * input. VerifyJweProtectedHeader treats that null as an unreadable header, while Jwe.Audience and
 * Jwe.Issuer return it as a null result.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Jwe
{
    [DataContract]
    public class JweProtectedHeader
    {
        /// <summary>
        /// The only zip value FromJwe will inflate; ToJwe writes it when compressing.
        /// </summary>
        public const string DeflateZipAlgorithm = "DEF";

        [DataMember(Name = "alg")]
        public string Algorithm { get; set; }

        [DataMember(Name = "enc")]
        public string EnclosureAlgorithm { get; set; }

        [DataMember(Name = "kid")]
        public string KeyId { get; set; }

        [DataMember(Name = "x5t")]
        public string CertificateThumbprint { get; set; }

        /// <summary>
        /// EmitDefaultValue false keeps zip, ctx_iss and ctx_aud out of JSON written by a
        /// DataContract serializer when they are null, so an uncompressed header carries no zip
        /// key.
        /// </summary>
        [DataMember(Name = "zip", EmitDefaultValue = false)]
        public string Zip { get; set; }

        [DataMember(Name = "ctx_iss", EmitDefaultValue = false)]
        public string Issuer { get; set; }

        [DataMember(Name = "ctx_aud", EmitDefaultValue = false)]
        public string Audience { get; set; }

        public static JweProtectedHeader FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            // We deserialise JSON manually to allow an explicit encoding to be set.
            using (var jsonStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var jsonSerializerSettings = new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true };
                var jsonSerializer = new DataContractJsonSerializer(typeof(JweProtectedHeader), jsonSerializerSettings);
                return (JweProtectedHeader)jsonSerializer.ReadObject(jsonStream);
            }
        }
    }
}
