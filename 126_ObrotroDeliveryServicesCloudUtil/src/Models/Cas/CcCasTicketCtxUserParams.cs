/*
 * User context for a CAS ticket request, serialized as logon_name, sid and email.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasTicketCtxUserParams
    {
        [JsonProperty("logon_name")]
        public string logon_name { get; set; }

        [JsonProperty("sid")]
        public string sid { get; set; }

        [JsonProperty("email")]
        public string email { get; set; }
    }
}
