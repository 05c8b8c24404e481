using System;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.StoreFront.Model.WebServices
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront Web Service that hosts a listener for incoming calls (AGT/STA/IS)
    /// </summary>
    public class Routing : IConfigObject
    {
        /// <summary>
        /// The host base URL (scheme, host, port) for the Gateways hosting environment.
        /// Set when hosted within IIS.
        /// </summary>
        public Uri HostbaseUrl { get; set; }

        /// <summary>
        /// An IIS path to a .svc file
        /// </summary>
        public string ServiceName { get; set; }

        public ExternalEndpoints ExternalEndpoints { get; set; }

        public Routing()
        {
            ExternalEndpoints = new ExternalEndpoints();
        }

        public Routing Clone()
        {
            // The external endpoints are deep-copied; the string and Uri are immutable and are
            // shared.
            var c = new Routing
            {
                ExternalEndpoints = ExternalEndpoints.Clone(),
                ServiceName = ServiceName,
                HostbaseUrl = HostbaseUrl
            };

            return c;
        }

        public override string ToString()
        {
            // Null parts print as empty, so ToString never throws; for example ":" when both are
            // unset.
            return string.Format("{0}:{1}", ServiceName ?? "", HostbaseUrl != null ? HostbaseUrl.AbsoluteUri : "");
        }
    }
}
