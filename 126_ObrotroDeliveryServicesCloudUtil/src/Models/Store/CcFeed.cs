/*
 * Feed model for a store. The constructor creates empty Hosts, AuthCapabilities, Keywords and
 * Properties collections. Those four properties use NullValueHandling.Ignore, so a JSON null on
 * read leaves the empty collection in place, and a null set in code is omitted on write.
 * Properties is read and written through DictionaryJsonConverter rather than the default
 * dictionary handling.
 */
using Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    public class CcFeed
    {
        /// <summary>
        /// Because these collections start empty, callers may add to them without a null check
        /// unless the code has assigned null.
        /// </summary>
        public CcFeed()
        {
            Hosts = new List<string>();
            AuthCapabilities = new List<string>();
            Keywords = new List<string>();
            Properties = new Dictionary<string, string>();
        }

        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("hosts", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Hosts { get; set; }

        [JsonProperty("hostSelection")]
        public string HostSelection { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("product")]
        public string Product { get; set; }

        [JsonProperty("feedType")]
        public string FeedType { get; set; }

        [JsonProperty("authCapabilities", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AuthCapabilities { get; set; }

        [JsonProperty("keywords", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Keywords { get; set; }

        [JsonProperty("properties", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(DictionaryJsonConverter))]
        public Dictionary<string, string> Properties { get; set; }
    }
}
