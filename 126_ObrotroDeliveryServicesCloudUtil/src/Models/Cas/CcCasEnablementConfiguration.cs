/*
 * Newtonsoft.Json model of a CAS enablement response. It carries the company id, extra attributes,
 * blob and event hub endpoints with their tokens and expiries, a customer id and an auth token.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEnablementConfiguration
    {
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }

        [JsonProperty("extraAttrs")]
        public List<string> ExtraAttrs { get; set; }

        [JsonProperty("blobEndpoint")]
        public string BlobEndpoint { get; set; }

        [JsonProperty("blobToken")]
        public string BlobToken { get; set; }

        /// <summary>
        /// Held as a long, like EventHubExpiry. A missing JSON value leaves it at 0.
        /// </summary>
        [JsonProperty("blobExpiry")]
        public long BlobExpiry { get; set; }

        [JsonProperty("blobAccount")]
        public string BlobAccount { get; set; }

        [JsonProperty("blobName")]
        public string BlobName { get; set; }

        [JsonProperty("eventHubEndpoint")]
        public string EventHubEndpoint { get; set; }

        [JsonProperty("eventHubToken")]
        public string EventHubToken { get; set; }

        [JsonProperty("eventHubExpiry")]
        public long EventHubExpiry { get; set; }

        [JsonProperty("cwcCustomerId")]
        public string CwcCustomerId { get; set; }

        /// <summary>
        /// The JSON key is dsAuthToken while the property is DSAuth. Newtonsoft follows the
        /// attribute name in both directions.
        /// </summary>
        [JsonProperty("dsAuthToken")]
        public string DSAuth { get; set; }
    }
}
