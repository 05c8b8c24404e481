using Obrotro.StoreFrontConfiguration.Interfaces;
using System;

namespace Obrotro.StoreFront.Model.ReceiverForWeb
{
    /// <summary>
    /// Identifies the server (WebReceiver) settings for the discovery services.
    /// <example>
    ///     <discoveryservice>
    ///         <url>https://discovery.example/Obrotro/StoreWeb/discovery/storeimport?iwsurl=http://server1/scripts/wpnbr.dll</url>
    ///        <!--wi address from base store-->
    ///     </discoveryservice>
    /// </example>
    /// </summary>
    public class DiscoveryService : IConfigObject
    {
        /// <summary>
        /// The URL for a web page that imports existing services from a Web Interface site by supplying the URL for the
        /// Windows application launching insfrastructure on that site (wpd.nbr extension)
        /// </summary>
        public Uri Url { get; set; }

        /// <summary>
        /// Defines the if the discovery should run when a new store arrives. 
        /// This option applies to base stores and join stores and is configured
        /// using the features provided on the admin console 
        /// </summary>
        public bool RunDiscoveryAtStart { get; set; }

        /// <summary>
        /// Copies the flag and the Uri; Uri is immutable, so sharing the same instance is fine.
        /// </summary>
        public DiscoveryService Clone()
        {
            return new DiscoveryService
                       {
                           RunDiscoveryAtStart = RunDiscoveryAtStart,
                           Url = Url
                       };
        }
    }
}
