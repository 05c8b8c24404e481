using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration.Interfaces {
    /// <summary>
    /// The web service endpoints of one gateway cluster, tried in order. An endpoint whose call
    /// failed is skipped for <see cref="IgnoreFailedEndpointDuration"/>.
    /// </summary>
    public class WebServiceEndpoints : List<WebServiceEndpoint> {
        /// <summary>
        /// How long a failed endpoint is left out before it is tried again.
        /// </summary>
        public TimeSpan IgnoreFailedEndpointDuration { get; set; }
    }
}
