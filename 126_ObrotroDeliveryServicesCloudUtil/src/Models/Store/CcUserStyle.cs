/*
 * Store branding with camelCase keys. Unlike the Customer version, the logos here are strings.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Store
{
    public class CcUserStyle
    {
        [JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("textColor")]
        public string TextColor { get; set; }

        [JsonProperty("linkColor")]
        public string LinkColor { get; set; }

        [JsonProperty("headerLogo")]
        public string HeaderLogo { get; set; }

        [JsonProperty("logonLogo")]
        public string LogonLogo { get; set; }
    }
}
