// Written for the build: the JSON reading the Athena and Graph models share, as the Discovery documents read theirs.
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.AthenaOidc.Models
{
    internal static class ModelJson
    {
        /// <summary>
        /// Deserializes a JSON string into a <typeparamref name="T"/>; blank input gives null.
        /// </summary>
        public static T Read<T>(string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                var serializer = new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings
                {
                    UseSimpleDictionaryFormat = true
                });
                return serializer.ReadObject(stream) as T;
            }
        }
    }
}
