using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Representation of a framework site, as serializable types
    /// </summary>
    public class FrameworkSite
    {
        /// <summary>
        /// Id of the site
        /// </summary>
        public long SiteId { get; set; }

       /// <summary>
       /// Base host URL for the site
       /// </summary>
        public string HostbaseUrl { get; set; }

        /// <summary>
        /// Reference name of the site
        /// </summary>
        public string Reference { get; set; }
    }

    /// <summary>
    /// List of framework sites
    /// </summary>
    public class FrameworkSites : List<FrameworkSite>
    {
        
    }
}
