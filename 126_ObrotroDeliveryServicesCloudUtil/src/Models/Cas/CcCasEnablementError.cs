/*
 * Newtonsoft.Json model of a CAS enablement failure, mapping the "error" and "message" keys.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEnablementError
    {
        [JsonProperty("error")]
        public string ErrorCode { get; set; }

        [JsonProperty("message")]
        public string ErrorMessage { get; set; }
    }
}
