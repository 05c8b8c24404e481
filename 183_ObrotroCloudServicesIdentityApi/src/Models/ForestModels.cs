using System.Collections.Generic;

namespace Obrotro.CloudServices.Identity.Api
{
    /// <summary>
    /// A forest configured by the admin.
    /// </summary>
    public class ApiGetForestResult : AdBaseCoreObject
    {
        /// <summary>
        /// The forest's identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// How the forest is reached.
        /// </summary>
        public ForestConnectivity Connectivity { get; set; }

        /// <summary>
        /// The names of the forest's domains.
        /// </summary>
        public IEnumerable<string> Domains { get; set; }
    }

    /// <summary>
    /// The forests configured by the admin.
    /// </summary>
    public class ApiGetForestsResult
    {
        /// <summary>
        /// The forests.
        /// </summary>
        public IEnumerable<ApiGetForestResult> Items { get; set; }
    }

    /// <summary>
    /// One page of the forests that have an agent matching the filter.
    /// </summary>
    public class ApiGetAllForestAgentsResult
    {
        /// <summary>
        /// The forests of this page.
        /// </summary>
        public IEnumerable<ApiGetForestResult> Items { get; set; }

        /// <summary>
        /// The token that asks for the next page; null on the last one.
        /// </summary>
        public string ContinuationToken { get; set; }
    }

    /// <summary>
    /// A domain server.
    /// </summary>
    public class ApiGetServerDetailResult : AdBaseObject
    {
        /// <summary>
        /// The server's DNS host name.
        /// </summary>
        public string DnsHostName { get; set; }

        /// <summary>
        /// The server's IP address.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// The site the server is in.
        /// </summary>
        public string SiteName { get; set; }
    }

    /// <summary>
    /// The discovered servers of a domain, with their details.
    /// </summary>
    public class ApiGetForestDomainServersDetailResult
    {
        /// <summary>
        /// The servers.
        /// </summary>
        public IEnumerable<ApiGetServerDetailResult> Items { get; set; }
    }

    /// <summary>
    /// The IP addresses of the discovered servers of a domain.
    /// </summary>
    public class ApiGetForestDomainServersResult
    {
        /// <summary>
        /// The servers' IP addresses.
        /// </summary>
        public IEnumerable<string> Items { get; set; }
    }

    /// <summary>
    /// A site of a forest or domain.
    /// </summary>
    public class ApiGetSiteResult : AdBaseCoreObject
    {
        /// <summary>
        /// The site's subnets.
        /// </summary>
        public IEnumerable<ApiGetSiteSubnet> Subnets { get; set; }

        /// <summary>
        /// The links of the site.
        /// </summary>
        public IEnumerable<ApiGetSiteLink> SiteLinks { get; set; }
    }

    /// <summary>
    /// The sites of a forest or domain.
    /// </summary>
    public class ApiGetSitesResult
    {
        /// <summary>
        /// The sites.
        /// </summary>
        public IEnumerable<ApiGetSiteResult> Items { get; set; }
    }
}
