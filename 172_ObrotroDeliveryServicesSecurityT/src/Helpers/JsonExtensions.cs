/*
 * Turns any object into a JSON string with DataContractJsonSerializer, writing to a memory stream
 * and reading it back as text.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Jwt.Helpers
{
    using System.IO;
    using System.Runtime.Serialization.Json;

    public static class JsonExtensions
    {
        public static string ToJson(this object toSerialize)
        {
            using (var stream = new MemoryStream())
            {
                // The serializer uses the runtime type, and simple dictionary format writes
                // dictionaries as JSON objects instead of key/value arrays.
                var serializer = new DataContractJsonSerializer(toSerialize.GetType(), new DataContractJsonSerializerSettings { UseSimpleDictionaryFormat = true });

                serializer.WriteObject(stream, toSerialize);
                stream.Position = 0;

                using (var sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }
    }
}
