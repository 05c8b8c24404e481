using System;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces {
    /// <summary>
    /// One web service endpoint of the Gateway.
    /// </summary>
    public class WebServiceEndpoint {
        /// <summary>
        /// Address of the web service.
        /// </summary>
        public Uri WebServiceUri { get; set; }

        /// <summary>
        /// The endpoint is not used before this time; set after a failed call.
        /// </summary>
        public DateTime NextUsageTime { get; set; }
    }
}
