/*
 * Tenant wrapper whose tenant property is written as JSON "id".
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasTenant
    {
        [JsonProperty("id")]
        public string tenant { get; set; }
    }
}
