/*
 * Maps each MediaTypes value to a media type string and the formatter that reads and writes it, in
 * a table built once in the static constructor and shared by all callers.
 */
using System.Collections.Generic;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.HttpClients
{
    public static class MediaTypeMappings
    {
        private static readonly Dictionary<MediaTypes, MediaTypeMappingValue> mediaTypeMappings;

        static MediaTypeMappings()
        {
            mediaTypeMappings = new Dictionary<MediaTypes, MediaTypeMappingValue>();
            // None resolves to JSON just like Json, so a direct lookup with None acts as JSON.
            mediaTypeMappings.Add(MediaTypes.None, new MediaTypeMappingValue("application/json", new JsonMediaTypeFormatter()));
            mediaTypeMappings.Add(MediaTypes.Json, new MediaTypeMappingValue("application/json", new JsonMediaTypeFormatter()));
            mediaTypeMappings.Add(MediaTypes.Xml, new MediaTypeMappingValue("text/xml", new XmlMediaTypeFormatter()));
            // No formatter is set for Png, so only its media type string is usable; passing it
            // where objects are serialized or read supplies a null formatter.
            mediaTypeMappings.Add(MediaTypes.Png, new MediaTypeMappingValue("image/png", null));
            // This XML formatter accepts both the vendor type and plain text/xml responses.
            mediaTypeMappings.Add(MediaTypes.ObrotroResources, new MediaTypeMappingValue("application/vnd.obrotro.resources+xml", new XmlMediaTypeFormatter { SupportedMediaTypes = {
                    new MediaTypeHeaderValue("application/vnd.obrotro.resources+xml"),
                    new MediaTypeHeaderValue("text/xml"),
                }
            }));
        }

        public static MediaTypeMappingValue GetMappingValue(MediaTypes mediaType)
        {
            // The indexer throws KeyNotFoundException for any enum value not added above.
            return mediaTypeMappings[mediaType];
        }
    }

    /// <summary>
    /// GetMappingValue hands out the same instance on every lookup, and its properties are
    /// settable, so a change made through one reference is seen by every wrapper using that
    /// mapping.
    /// </summary>
    public class MediaTypeMappingValue
    {
        public MediaTypeMappingValue(string mediaType, MediaTypeFormatter mediaTypeFormatter)
        {
            MediaType = mediaType;
            MediaTypeFormatter = mediaTypeFormatter;
        }

        public string MediaType { get; set; }
        public MediaTypeFormatter MediaTypeFormatter { get; set; }
    }
}
