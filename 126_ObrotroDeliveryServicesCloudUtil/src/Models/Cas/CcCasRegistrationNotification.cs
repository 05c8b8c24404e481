/*
 * Registration notice model. Its JSON keys mix PascalCase (StoreURL, ServerGroupGUID) with
 * camelCase customerId, exactly as the attributes state.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasRegistrationNotification
    {
        [JsonProperty("StoreURL")]
        public string StoreUrl { get; set; }

        [JsonProperty("ServerGroupGUID")]
        public string ServerGroupGuid { get; set; }

        [JsonProperty("customerId")]
        public string CustomerId { get; set; }
    }
}
