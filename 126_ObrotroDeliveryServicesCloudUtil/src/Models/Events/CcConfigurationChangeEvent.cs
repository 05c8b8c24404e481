/*
 * Model of a configuration change event with customer, type, change type, principal, identifier,
 * transaction, service and before and after values. UserPrincipal is an object, so any JSON shape
 * is accepted. BeforeChange and AfterChange are plain strings, so structured content must arrive
 * already encoded as text.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Events
{
    public class CcConfigurationChangeEvent
    {
        [JsonProperty("customerId")]
        public string CustomerId { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("changeType")]
        public string ChangeType { get; set; }

        [JsonProperty("userPrincipal")]
        public object UserPrincipal { get; set; }

        [JsonProperty("identifier")]
        public string Identifier { get; set; }

        [JsonProperty("transactionId")]
        public string TransactionId { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("beforeChange")]
        public string BeforeChange { get; set; }

        [JsonProperty("afterChange")]
        public string AfterChange { get; set; }
    }
}
