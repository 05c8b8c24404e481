/*
 * Converts generic dictionaries to and from a JSON array of name/value objects, so that keys of
 * any type survive a round trip. WriteJson writes one object per key. ReadJson builds a concrete
 * Dictionary of the requested key and value types, and AddObjectToDictionary fills it one object
 * at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions
{
    /// <summary>
    /// Newtonsoft serializes a dictionary as a map by default which will lead to deserialization failure if the key is
    /// not of string type. This custom json converter works around that and serializes a dictionary into an
    /// array of { "name" : ..., "value": ...} objects upon serialization and converts the array back into a
    /// dictionary upon deserialization.
    /// </summary>
    public class DictionaryJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The value must implement non-generic IDictionary, or this cast throws
            // InvalidCastException.
            var collection = (IDictionary)value;

            writer.WriteStartArray();

            // For example, a Dictionary<int,string> holding 1 to "x" is written as
            // [{"name":1,"value":"x"}]. An empty dictionary is written as [].
            foreach (var key in collection.Keys)
            {
                writer.WriteStartObject();

                writer.WritePropertyName("name");
                // Keys and values go through the serializer, so complex keys are written as nested
                // JSON rather than as strings.
                serializer.Serialize(writer, key);

                writer.WritePropertyName("value");
                serializer.Serialize(writer, collection[key]);


                writer.WriteEndObject();
            }

            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (!CanConvert(objectType))
            {
                throw new Exception(string.Format("This converter is not for {0}.", objectType));
            }

            // Index 0 is the key type and index 1 the value type. CanConvert has already
            // guaranteed exactly two generic arguments.
            var keyType = objectType.GetGenericArguments()[0];
            var valueType = objectType.GetGenericArguments()[1];
            // A JSON null yields a null dictionary rather than an empty one.
            if (reader.TokenType == JsonToken.Null) // Just a null value
            {
                return null;
            }

            // Even when IDictionary<,> is requested, a Dictionary<,> instance is built. For
            // example, IDictionary<int,string> becomes Dictionary<int,string>.
            var dictType = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
            var result = (IDictionary)Activator.CreateInstance(dictType);
            // Tokens other than StartObject and EndArray are skipped. If input ends before
            // EndArray, the entries read so far are returned.
            while (reader.Read())
            {
                // Array end
                if (reader.TokenType == JsonToken.EndArray)
                {
                    return result;
                }

                //Start obj
                if (reader.TokenType == JsonToken.StartObject)
                {
                    AddObjectToDictionary(reader, result, serializer, keyType, valueType);
                }
            }

            return result;
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType.IsGenericType &&
                    (objectType.GetGenericTypeDefinition() == typeof(IDictionary<,>) ||
                     objectType.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        /// <summary>
        /// Reads one name/value object. The entry is added at EndObject only once a key has been
        /// read.
        /// </summary>
        private void AddObjectToDictionary(JsonReader reader, IDictionary result, JsonSerializer serializer, Type keyType, Type valueType)
        {
            object key = null;
            object value = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.EndObject && key != null)
                {
                    // Adding a key that is already present throws ArgumentException from the
                    // Dictionary.
                    result.Add(key, value);
                    return;
                }

                // On each token the current value is treated as a property name. Properties other
                // than name and value are ignored.
                string propertyName = reader.Value.ToString();
                if (propertyName == "name")
                {
                    // Moves onto the value token so that Deserialize starts at the key's value.
                    reader.Read();
                    key = serializer.Deserialize(reader, keyType);
                }
                else if (propertyName == "value")
                {
                    reader.Read();
                    value = serializer.Deserialize(reader, valueType);
                }
            }
        }
    }
}
