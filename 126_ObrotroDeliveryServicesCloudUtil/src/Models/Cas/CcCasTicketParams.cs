/*
 * CAS ticket request body: device, company and store URL, with the user context nested under
 * "ctx_user".
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasTicketParams
    {
        [JsonProperty("deviceId")]
        public string deviceId { get; set; }

        [JsonProperty("companyId")]
        public string companyId { get; set; }

        [JsonProperty("storeUrl")]
        public string storeUrl { get; set; }

        [JsonProperty("ctx_user")]
        public CcCasTicketCtxUserParams ctx_user { get; set; }
    }
}
