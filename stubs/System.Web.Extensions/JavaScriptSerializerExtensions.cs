// Stand-in for JavaScriptSerializer.DeserializeObject of the .NET Framework's System.Web.Extensions
// (see JavaScriptSerializer.cs): an extension beside the class, handed on to Newtonsoft.Json.
// Objects come back as Dictionary<string, object>, arrays as object[].
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System.Web.Script.Serialization
{
    public static class JavaScriptSerializerExtensions
    {
        public static object DeserializeObject(this JavaScriptSerializer serializer, string input)
        {
            return ToObject(JToken.Parse(input));
        }

        private static object ToObject(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    return obj.Properties().ToDictionary(p => p.Name, p => ToObject(p.Value));
                case JArray array:
                    return array.Select(ToObject).ToArray();
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
