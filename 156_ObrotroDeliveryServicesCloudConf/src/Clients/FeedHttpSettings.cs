/*
 * Connection settings derived from a feed's URIs: host names or full service URLs, plus one shared
 * port and scheme.
 */
using System.Collections.Generic;
using Obrotro.StoreFront.Model.Store;

namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients
{
    public class FeedHttpSettings
    {
        public List<string> Hosts { get; set; }

        public List<string> ServiceUrls { get; set; }

        public int Port { get; set; }

        public TransportType TransportType { get; set; }
    }
}
