/*
 * Builds resource paths by plain concatenation, inserting ids and domains verbatim without
 * encoding. Each result begins with "/" after baseUri. An empty default base yields relative
 * paths, e.g. CustomerStores("c1") gives "/root/customers/c1/stores". A base ending in "/" gives a
 * doubled slash.
 */
namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.ResourceLocators
{
    static class StoreConfigurationResourceLocators
    {
        public static string AllShards(string baseUrl = "")
        {
            return baseUrl + "/root/shards";
        }

        public static string ShardStores(string shardId, string baseUri = "")
        {
            return baseUri + "/root/shards" + "/" + shardId + "/stores";
        }

        public static string ShardStore(string shardId, string storeId, string baseUri = "")
        {
            return baseUri + "/root/shards" + "/" + shardId + "/stores" + "/" + storeId;
        }

        public static string StoreConfiguration(string storeId, string baseUri = "")
        {
            // Unlike the shard paths, this one has no "/root" segment: StoreConfiguration("7","B")
            // gives "B/7/storeconfigs".
            return baseUri + "/" + storeId + "/storeconfigs";
        }

        public static string CustomerStores(string customerId, string baseUri = "")
        {
            return baseUri + "/root/customers" + "/" + customerId + "/stores";
        }

        public static string DomainStore(string domain, string baseUri = "")
        {
            return baseUri + "/root/domains" + "/" + domain + "/stores";
        }

        public static string CustomerGateway(string customerId, string baseUri = "")
        {
            return baseUri + "/" + customerId + "/netscaler";
        }
    }
}
