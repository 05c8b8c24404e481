/*
 * Wraps the shard list found under the JSON "items" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Shard
{
    public class CcShardsSummary
    {
        [JsonProperty("items")]
        public List<CcShardMetadata> Shards { get; set; }
    }
}
