/*
 * Full store configuration: identity, enablement, feeds, domains, branding, two-factor, IdP type
 * and preferences. Feeds and StoreFrontDomains start as empty lists and, with
 * NullValueHandling.Ignore, stay so when the JSON has null. DisabledServices has no initializer
 * and stays null unless present. CcUserStyle and CcTwoFactorAuth resolve to the Store namespace
 * types with camelCase keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    public class CcStoreConfiguration
    {
        public CcStoreConfiguration()
        {
            Feeds = new List<CcFeed>();
            StoreFrontDomains = new List<string>();
        }

        [JsonProperty("shardId", NullValueHandling = NullValueHandling.Ignore)]
        public string ShardId { get; set; }

        [JsonProperty("storeGuid", NullValueHandling = NullValueHandling.Ignore)]
        public string StoreGuid { get; set; }

        [JsonProperty("customerId", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerId { get; set; }

        [JsonProperty("disabledServices", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> DisabledServices { get; set; }

        /// <summary>
        /// No null handling: absent in JSON means false, and it is always written.
        /// </summary>
        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("feeds", NullValueHandling = NullValueHandling.Ignore)]
        public List<CcFeed> Feeds { get; set; }

        /// <summary>
        /// The JSON key storeId maps to a nullable StoreNumber. A missing value stays null and is
        /// then omitted on write.
        /// </summary>
        [JsonProperty("storeId", NullValueHandling = NullValueHandling.Ignore)]
        public int? StoreNumber { get; set; }

        [JsonProperty("eTag", NullValueHandling = NullValueHandling.Ignore)]
        public string ETag { get; set; }

        [JsonProperty("authDomain")]
        public string AuthDomain { get; set; }

        [JsonProperty("storeFrontDomains", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> StoreFrontDomains { get; set; }

        [JsonProperty("userStyle")]
        public CcUserStyle UserStyle { get; set; }

        [JsonProperty("twoFactorAuth")]
        public CcTwoFactorAuth TwoFactorAuth { get; set; }

        [JsonProperty("idpType")]
        public string IdpType { get; set; }

        [JsonProperty("preferences")]
        public CcPreferences Preferences { get; set; }
    }
}
