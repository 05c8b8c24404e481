/*
 * Wraps the store list found under the JSON "items" key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    public class CcShardConfiguration
    {
        [JsonProperty("items")]
        public List<CcStoreConfiguration> Stores { get; set; }
    }
}
