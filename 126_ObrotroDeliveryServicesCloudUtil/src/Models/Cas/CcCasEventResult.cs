/*
 * Holds the HTTP status code that Newtonsoft.Json reads from the casStatusCode field of a JSON
 * payload.
 */
using Newtonsoft.Json;
using System.Net;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEventResult
    {
        [JsonProperty("casStatusCode")]
        public HttpStatusCode CasStatusCode
        {
            set;
            get;
        }
    }
}
