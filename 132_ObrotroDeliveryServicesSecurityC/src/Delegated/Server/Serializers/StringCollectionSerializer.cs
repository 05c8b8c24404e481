/*
 * Converts a multi-valued directory property into a JSON array of strings with
 * DataContractJsonSerializer. It also provides the matching reader that turns such JSON back into
 * a string array.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Delegated.Server.Serializers
{
    public class StringCollectionSerializer : ISerializer
    {
        public string PropertyToString(object directoryProperty)
        {
            if (directoryProperty == null)
            {
                return null;
            }

            // Null input, or anything other than a search result value collection, yields null.
            var valueCollection = directoryProperty as ResultPropertyValueCollection;
            if (valueCollection == null)
            {
                return null;
            }
            var values = new string[valueCollection.Count];
            int i = 0;
            // Each value is cast to string, so a collection holding non-string values such as byte
            // arrays throws InvalidCastException here.
            foreach (string val in valueCollection)
            {
                values[i++] = val;
            }
            return SerializeStringArrayToJson(values);
        }

        public static String SerializeStringArrayToJson(IEnumerable<String> stringArray)
        {
            var stringArrayArray = stringArray.ToArray();
            using (var stream = new MemoryStream())
            {
                var ser = new DataContractJsonSerializer(stringArrayArray.GetType());
                ser.WriteObject(stream, stringArrayArray);
                // The stream is rewound before reading back what the serializer wrote. For values
                // a and b the result is ["a","b"].
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static string[] SafeDeserializeJsonStringArray(string jsonStringArray)
        {
            try
            {
                // Null, empty or malformed JSON, and any other failure, all return an empty array
                // instead of throwing.
                if (string.IsNullOrEmpty(jsonStringArray))
                {
                    return new string[0];
                }
                var bytes = Encoding.UTF8.GetBytes(jsonStringArray);
                using (var stream = new MemoryStream(bytes))
                {
                    var ser = new DataContractJsonSerializer(typeof(string[]));
                    return (string[])ser.ReadObject(stream);                                        
                }
            }
            catch (Exception)
            {
                return new string[0];
            }
        }
    }
}
