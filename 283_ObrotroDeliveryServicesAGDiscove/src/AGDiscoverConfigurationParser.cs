/*
 * Builds the discovery configuration from routing settings by taking the host base URL and
 * trimming its trailing slashes.
 */
using System;
using Obrotro.DeliveryServices.Web.Route.Configuration;

namespace Obrotro.DeliveryServices.AGDiscover.Web
{
    public class AGDiscoverConfigurationParser
    {
        public string DiscoverySectionPath { get; set; }

        public RoutingSettings RoutingConfiguration { get; set; }

        /// <summary>
        /// RoutingConfiguration must be set before this is called, because its HostBaseUrl is read
        /// without a null check.
        /// </summary>
        public AGDiscoverConfiguration Create()
        {
            AGDiscoverConfiguration discoveryConfiguration = new AGDiscoverConfiguration();
            discoveryConfiguration.DiscoverUrl = CanonicaliseHostBaseUrl(RoutingConfiguration.HostBaseUrl);
            return discoveryConfiguration;
        }

        private static string CanonicaliseHostBaseUrl(string rawHostBaseUrl)
        {
            string baseUrlWithoutTrailingSlash = (rawHostBaseUrl ?? "").TrimEnd('/');
            return baseUrlWithoutTrailingSlash;
        }
    }
}
