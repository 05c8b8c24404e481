/*
 * Maps camelCase "enabled"; a missing value deserializes as false.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    public class CcTwoFactorAuth
    {
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
