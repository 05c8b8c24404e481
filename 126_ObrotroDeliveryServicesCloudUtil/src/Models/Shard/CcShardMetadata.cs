/*
 * One shard's metadata: id, canary slots, the current canary, store counts and an eTag. The counts
 * are ints, so missing JSON values become 0.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Shard
{
    public class CcShardMetadata
    {
        [JsonProperty("shardId")]
        public string ShardId { get; set; }

        [JsonProperty("totalStoreCount")]
        public int TotalStoreCount { get; set; }

        [JsonProperty("canaryA")]
        public string CanaryA { get; set; }

        [JsonProperty("canaryB")]
        public string CanaryB { get; set; }

        [JsonProperty("currentCanary")]
        public string CurrentCanary { get; set; }

        [JsonProperty("provisionedStoreCount")]
        public int ProvisionedStoreCount { get; set; }

        [JsonProperty("eTag")]
        public string Etag { get; set; }
    }
}
