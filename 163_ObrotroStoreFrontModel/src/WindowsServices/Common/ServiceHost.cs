/*
 * Describes one hosted service by its name, an enabled flag, an unsigned order value and its
 * endpoint. The name is fixed at construction. Clone copies the name along with a deep copy of the
 * endpoint.
 */
using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WindowsServices.Common
{
    public class ServiceHost : IConfigObject
    {
        public string ServiceName { get; private set; }

        public bool Enabled { get; set; }

        public UInt32 Order { get; set; }

        public Endpoint Endpoint { get; set; }

        public ServiceHost(string serviceName)
        {
            ServiceName = serviceName;
            Endpoint = new Endpoint();
        }

        public ServiceHost Clone()
        {
            var c = new ServiceHost(ServiceName)
                        {
                            Enabled = Enabled,
                            Order = Order,
                            Endpoint = Endpoint.Clone()
                        };

            return c;
        }

        public override string ToString()
        {
            // For example, an enabled host named Cluster prints as "Cluster: Enabled".
            return string.Format("{0}: {1}", ServiceName, Enabled ? "Enabled" : "Disabled");
        }
    }
}
