using System.Collections.Generic;
using Obrotro.DeliveryServices.Web.Route.Configuration.Endpoints;

namespace Obrotro.DeliveryServices.Web.Route.Configuration
{
    /// <summary>
    /// The routing configuration the web application registers: its base URL, its service name and
    /// the endpoints it publishes.
    /// </summary>
    public class RoutingSettings
    {
        public RoutingSettings()
        {
            Endpoints = new List<EndpointRoute>();
        }

        public string HostBaseUrl { get; set; }

        public string ServiceName { get; set; }

        public List<EndpointRoute> Endpoints { get; set; }
    }
}
