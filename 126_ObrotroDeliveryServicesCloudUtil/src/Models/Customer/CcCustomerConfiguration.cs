/*
 * Customer-level configuration. It uses the Customer namespace style and two-factor models, whose
 * JSON keys are PascalCase, unlike the camelCase Store models of the same names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Customer
{
    public class CcCustomerConfiguration
    {
        [JsonProperty("AuthDomain")]
        public string AuthDomain { get; set; }

        [JsonProperty("StoreFrontDomains")]
        public List<string> StoreFrontDomains { get; set; }

        [JsonProperty("UserStyle")]
        public CcUserStyle UserStyle { get; set; }

        [JsonProperty("TwoFactorAuth")]
        public CcTwoFactorAuth TwoFactorAuth { get; set; }
    }
}
