/*
 * Builds shard store paths by interpolation. With the default empty base the result is a relative
 * path, e.g. ShardStore("s1","7") gives "/root/shards/s1/stores/7".
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators
{
    class MigrationServiceResourceLocators
    {
        public static string ShardStores(string shardId, string baseUri = "")
        {
            return $"{baseUri}/root/shards/{shardId}/stores";
        }

        public static string ShardStore(string shardId, string storeId, string baseUri = "")
        {
            return $"{baseUri}/root/shards/{shardId}/stores/{storeId}";
        }
    }
}
