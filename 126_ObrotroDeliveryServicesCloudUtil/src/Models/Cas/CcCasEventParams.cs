/*
 * Envelope for a CAS event. The constructor stamps a fixed version and product, a fresh GUID id
 * and the current UTC time. The caller may then set the product version, the tenant through
 * SetTenantValue, and the payload. The payload property is typed as CcCasEventBaseParams, so a
 * derived instance such as CcCasEventOnboardParams can be attached.
 */
using System;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEventParams
    {
        private static readonly string CAS_EVENT_PROPERTY_VERSION = "1.0";
        private static readonly string CAS_EVENT_PROPERTY_PRODUCT = "CVAD.StoreFront";

        [JsonProperty("ver")]
        public string version { get; set; }

        [JsonProperty("prod")]
        public string product { get; set; }

        [JsonProperty("id")]
        public string id { get; set; }

        [JsonProperty("st")]
        public string standardTime { get; set; }

        [JsonProperty("type")]
        public string type { get; set; }

        //Optional Fields
        [JsonProperty("prodVer")]
        public string productVersion { get; set; }

        [JsonProperty("tenant")]
        public CcCasTenant tenant { get; set; }

        /// <summary>
        /// Newtonsoft builds the contract from the runtime type, so the fields of a derived payload
        /// are written along with hostName.
        /// </summary>
        [JsonProperty("payload")]
        public CcCasEventBaseParams eventParams { get; set; }

        /// <summary>
        ///   Constructor which initializes the params
        /// </summary>
        public CcCasEventParams()
        {
            version = CAS_EVENT_PROPERTY_VERSION;
            product = CAS_EVENT_PROPERTY_PRODUCT;
            // Each instance gets its own random id. Two envelopes built for the same event
            // therefore differ.
            id = Guid.NewGuid().ToString();
            DateTime now = DateTime.Now;
            // ToUniversalTime yields a Utc-kind value. The "o" format then gives the pattern
            // yyyy-MM-ddTHH:mm:ss.fffffffZ with a trailing Z.
            now = now.ToUniversalTime(); //To UTC time
            standardTime = now.ToString("o"); //ISO 8601 standard
        }

        /// <summary>
        /// Sets the tenant value
        /// </summary>
        /// <param name="tenantValue">Tenant value</param>
        public void SetTenantValue(string tenantValue)
        {
            // A null or empty value leaves tenant as it was, null unless set earlier. The property
            // is then written as JSON null, because no NullValueHandling is set.
            if (!String.IsNullOrEmpty(tenantValue))
            {
                tenant = new CcCasTenant
                {
                    tenant = tenantValue
                };
            }
        }
    }
}
