/*
 * NetScaler gateway description: STA and ticketing values, gateway type and address, and the
 * resource location it belongs to, all as strings.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Gateway
{
    public class CcNetScalerGateway
    {
        [JsonProperty("stAv4")]
        public string StAv4 { get; set; }
        [JsonProperty("ticketing")]
        public string Ticketing { get; set; }
        [JsonProperty("netScalerType")]
        public string NetScalerType { get; set; }
        [JsonProperty("netScalerAddress")]
        public string NetScalerAddress { get; set; }
        [JsonProperty("resourceLocationId")]
        public string ResourceLocationId { get; set; }
    }
}
