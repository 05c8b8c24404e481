/*
 * Customer branding colors and logos. The logos are typed object, so whatever JSON shape arrives
 * is kept without conversion to a string.
 */
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Customer
{
    public class CcUserStyle
    {
        [JsonProperty("BackgroundColor")]
        public string BackgroundColor { get; set; }

        [JsonProperty("TextColor")]
        public string TextColor { get; set; }

        [JsonProperty("LinkColor")]
        public string LinkColor { get; set; }

        [JsonProperty("HeaderLogo")]
        public object HeaderLogo { get; set; }

        [JsonProperty("LogonLogo")]
        public object LogonLogo { get; set; }
    }
}
