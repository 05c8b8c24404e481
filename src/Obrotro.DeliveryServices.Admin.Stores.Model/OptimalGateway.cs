// The admin store model's OptimalGateway: the gateway a store launches the named farms through.
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    public class OptimalGateway
    {
        private readonly List<string> farms = new List<string>();
        private readonly List<string> hostnames = new List<string>();
        private readonly List<string> staUrls = new List<string>();

        public string Name { get; set; }
        public string Address { get; set; }
        public string Key { get; set; }
        public bool EnableSessionReliability { get; set; }
        public bool EnabledOnDirectAccess { get; set; }
        public TimeSpan StasBypassDuration { get; set; }
        public bool StasUseLoadBalancing { get; set; }
        public bool UseNoOptimalGateway { get; set; }
        public bool UseTwoTickets { get; set; }

        public List<string> Farms { get { return farms; } }
        public List<string> Hostnames { get { return hostnames; } }
        public List<string> StaUrls { get { return staUrls; } }
    }
}
