/*
 * Adapts a Newtonsoft.Json serializer to RestSharp's ISerializer so that request bodies are
 * written as indented, double-quoted JSON with content type application/json. The default
 * constructor builds a serializer that ignores unknown members and writes null and default-valued
 * properties instead of omitting them. The other constructor wraps a caller-supplied instance as
 * given.
 */
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using RestSharp.Serializers;

namespace Obrotro.RalveVan.Cloud.DataStore.Client
{
    public sealed class JsonSerializer : ISerializer
    {
        private readonly Newtonsoft.Json.JsonSerializer _serializer;

        public JsonSerializer()
        {
            ContentType = "application/json";
            _serializer = new Newtonsoft.Json.JsonSerializer
                              {
                                  MissingMemberHandling = MissingMemberHandling.Ignore,
                                  NullValueHandling = NullValueHandling.Include,
                                  DefaultValueHandling = DefaultValueHandling.Include
                              };
        }

        public JsonSerializer(Newtonsoft.Json.JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
        }

        /// <summary>
        /// Exposes the wrapped Newtonsoft instance to code in the same assembly.
        /// </summary>
        internal Newtonsoft.Json.JsonSerializer Inner
        {
            get { return _serializer; }
        }

        public string DateFormat { get; set; }

        public string RootElement { get; set; }

        public string Namespace { get; set; }

        public string ContentType { get; set; }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            using (var jsonTextWriter = new JsonTextWriter(stringWriter))
            {
                jsonTextWriter.Formatting = Formatting.Indented;
                jsonTextWriter.QuoteChar = '"';
                // Each call creates its own writers, so the wrapped serializer is the only thing
                // shared between calls.
                _serializer.Serialize(jsonTextWriter, obj);

                var result = stringWriter.ToString();
                return result;
            }
        }
    }
}
