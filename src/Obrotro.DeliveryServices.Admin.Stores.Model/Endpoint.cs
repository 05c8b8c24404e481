// The admin store model's Endpoint: an external endpoint of a store service (id, URL, capabilities).
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class Endpoint
    {
        public string Id { get; set; }
        public string Url { get; set; }
        public List<string> Capabilities { get; set; }
    }
}
