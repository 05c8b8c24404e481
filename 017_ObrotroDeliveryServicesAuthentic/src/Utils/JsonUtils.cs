using System;
using System.IO;
using System.Web.Script.Serialization;
using System.Collections.Generic;
using System.Text;

namespace Obrotro.DeliveryServices.Authentication.Explicit.ExplicitJson.Utils
{
    public static class JsonUtils
    {
        /// <summary>
        /// Accepts a stream that contains JSOn and decodes it into a Dictionary<string, object> 
        /// instance. The Dictionary returned is the equivalent of a javascript "Property Bag"
        /// (or in Microsoft parlance an expando).
        /// </summary>
        /// <param name="stream">A stream that is assumed to contain JSON.</param>
        /// <returns>A Dictionary that is the equivalient of a property bag, or null if the processing failed.</returns>
        public static IDictionary<string, object> DeserializeJsonDictionary(Stream stream)
        {
            return DeserializeJsonDictionary(JsonStreamToString(stream));
        }

        /// <summary>
        /// Converient overload of DeserializeJsonDictionary.
        /// </summary>
        /// <param name="toDecode"></param>
        /// <returns></returns>
        public static IDictionary<string, object> DeserializeJsonDictionary(string toDecode)
        {
            var serializer = new JavaScriptSerializer();
            // Malformed JSON, or JSON that is not an object, makes the serializer throw rather
            // than return null.
            return serializer.Deserialize<IDictionary<string, object>>(toDecode);
        }


        public static string[] DeserializeJsonStringArray(string jsonString)
        {
            // A null input gives null instead of throwing.
            if (jsonString == null) return null;

            var serializer = new JavaScriptSerializer();
            return serializer.Deserialize<string[]>(jsonString);
        }

        /// <summary>
        /// Convert the content of the stream into a string that is expected to contain
        /// JSON data. The JSON data is decoded as UTF-8.
        /// </summary>
        /// <param name="stream">The stream for the content.</param>
        /// <returns></returns>
        public static string JsonStreamToString(Stream stream)
        {
            byte[] rawBytes = StreamToByteArray(stream);
 
            // The body is always decoded as UTF-8, whatever charset the request declares.
            var result = Encoding.UTF8.GetString(rawBytes);
            return result;
        }
 
        /// <summary>
        /// Convert a stream to a byte [], reading from its start.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        static byte[] StreamToByteArray(Stream input)
        {
            using (var ms = new MemoryStream())
            {
                // Rewinds first because the stream may already have been read. The stream must be
                // seekable, or this throws.
                input.Seek(0, System.IO.SeekOrigin.Begin);
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Return the string items of the array value of the key. If the dictionary doesn't 
        /// include the key or the value isn't an array, null is returned. Items that 
        /// aren't strings are skipped.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static IList<string> GetOptionalStringArray (this IDictionary<string, object> dict, string key) {

            object value = null;
            // A missing key and an explicit JSON null are treated the same and give null.
            if( !dict.TryGetValue(key, out value) || value == null)
            {
                return null;
            }

                // JavaScriptSerializer returns JSON arrays as object[] here, so any other value
                // type gives null rather than an error.
                object [] array = value as object [];

                if (array == null) return null;

            var result = new List<String>();

                foreach( var item in array ) {

                    // Non-string items, such as numbers or nested objects, are dropped silently.
                    // ["a",1,"b"] gives ["a","b"].
                    string s = item as string;
                         
                    if( s != null ){
                        result.Add( s );
                    }   
                }

           return result;
        }


        /// <summary>
        /// Return the value of the key if the JSON dictionary contained the key and 
        /// that the associate value was a string. If the dictionary doesn't include 
        /// the key, an exception is thrown - if the vlaue wasn't string then an exception is
        /// thrown indicating that the format wasn't as expected.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetRequiredStringValue(this IDictionary<string, object> dict, string key)
        {
            object value = null;
            // A JSON null counts as missing and throws just as an absent key does.
            if (!dict.TryGetValue(key, out value) || value == null)
            {
                throw new Exception("The JSON dictionary does not contain the key " + key);
            }

            string opt = value as string;

            // A value of the wrong type, such as a number, throws, and the message names the
            // actual type.
            if (opt == null) throw new Exception("The JSON dictionary has value type " + value.GetType().ToString() + " for the String key " + key);
            return opt;
        }

        /// <summary>
        /// Return the value of the key if the JSON dictionary contained the key and 
        /// that the associate value was a string. If the dictionary doesn't include 
        /// the key, null is returned - if the vlaue wasn't string then an exception is
        /// thrown indicating that the format wasn't as expected.
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetOptionalStringValue(this IDictionary<string, object> dict, string key)
        {
            object value = null;
            dict.TryGetValue(key, out value);

            // An absent key and a JSON null both give null. Only a present value of the wrong type
            // throws.
            if (value == null)
            {
                return null;
            }

            string opt = value as string;

            if (opt == null) throw new Exception("The JSON dictionary has value type " + value.GetType().ToString() + " for the String key " + key);
            return opt;
        }

        /// <summary>
        /// Retrieve a Boolean value from the JSON dictionary with the specified key. If the value 
        /// doesn't exist or throws and exception as it is cast to a bool, return null. 
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool? GetOptionalBool(this IDictionary<string, object> dict, string key)
        {
            object value = null;
            dict.TryGetValue(key, out value);

            if (value == null)
            {
                return null;
            }

            try
            {
                // Unboxing a non-bool, such as the string "true" or the number 1, throws, and this
                // reports it as null.
                return (bool)value;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Helper method for retriving an optional bool out of a JSON Dictionary, falling back
        /// to the default value when it is missing or not a bool.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static bool GetBooleanValueWithDefault(this IDictionary<string, object> dict, string key, bool defaultValue)
        {
            bool? result = GetOptionalBool(dict, key);
            if (result != null) return result.Value;
            else return defaultValue;
        }
    }
}
