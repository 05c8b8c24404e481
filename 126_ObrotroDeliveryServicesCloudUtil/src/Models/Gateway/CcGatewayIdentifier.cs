/*
 * Gateway identifier pairing a feed id and server address with a list of resource location ids.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway
{
    public class CcGatewayIdentifier
    {
        [JsonProperty("FeedId")]
        public string FeedId { get; set; }

        [JsonProperty("ResourceLocationIds")]
        public List<string> ResourceLocationIds { get; set; }

        [JsonProperty("ServerAddress")]
        public string ServerAddress { get; set; }
    }
}
