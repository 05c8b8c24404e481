/*
 * Base payload for CAS events; it fills hostName from DNS when constructed.
 */
using System.Net;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEventBaseParams
    {
        [JsonProperty("hostName")]
        public string hostName { get; set; }

        /// <summary>
        ///   Constructor for CcCasEventBaseParams
        /// </summary>
        public CcCasEventBaseParams()
        {
            // Read once at construction, so the serialized hostName is the name of the machine
            // that built the object.
            hostName = Dns.GetHostName();
        }
    }
}
