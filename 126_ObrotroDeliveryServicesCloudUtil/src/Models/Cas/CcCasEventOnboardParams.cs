/*
 * Onboard event payload that adds store URL, cluster members, IP address and cluster id to the
 * inherited hostName.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Obrotro.DeliveryServices.CloudUtilities.CloudHttpClients.Models.Cas
{
    public class CcCasEventOnboardParams : CcCasEventBaseParams
    {
        /// <summary>
        /// A private static field and the method that returns it. Newtonsoft serializes neither, so
        /// the event type never appears in this payload's JSON.
        /// </summary>
        private static readonly string CAS_EVENT_TYPE = "Deployment.Onboard";

        [JsonProperty("storeUrl")]
        public string storeUrl { get; set; }

        [JsonProperty("clusterMembers")]
        public List<string> clusterMembers { get; set; }

        [JsonProperty("ipAddress")]
        public string ipAddress { get; set; }

        [JsonProperty("clusterId")]
        public string clusterId { get; set; }

        /// <summary>
        ///   Get the CAS event type
        /// </summary>
        /// <returns>
        ///   The CAS event type
        /// </returns>
        public string GetCasEventType()
        {
            return CAS_EVENT_TYPE;
        }
    }
}
