/*
 * Maps the "status" field of a registration notification response.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasRegistrationNotificationResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }
    }
}
