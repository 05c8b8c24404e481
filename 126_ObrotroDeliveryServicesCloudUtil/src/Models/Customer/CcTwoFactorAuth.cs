/*
 * Maps PascalCase "Enabled"; a missing value deserializes as false.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Customer
{
    public class CcTwoFactorAuth
    {
        [JsonProperty("Enabled")]
        public bool Enabled { get; set; }
    }
}
