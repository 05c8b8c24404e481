using System;

namespace Obrotro.DeliveryServices.Framework.Tenant
{
    /// <summary>
    /// An IIS site the framework has configured, with its host base URL.
    /// </summary>
    public class Site
    {
        public Site(Uri hostbaseUrl, long siteId, string reference)
        {
            HostbaseUrl = hostbaseUrl;
            SiteId = siteId;
            Reference = reference;
        }

        public long SiteId { get; private set; }

        public Uri HostbaseUrl { get; set; }

        /// <summary>
        /// The internal customer id, may be null.
        /// </summary>
        public string Reference { get; set; }
    }
}
