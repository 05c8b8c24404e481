/*
 * Describes an application pool by name, run-as account, security identifier and stopped flag, and
 * lists the site and virtual path pairs it serves as AppPoolSiteInfo records, starting with an
 * empty list.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    public class AppPoolInfo
    {
        // This class should not be created without an application pool name
        private AppPoolInfo() { }

        public AppPoolInfo(String appPoolName)
        {
            Name = appPoolName;
            SitesInfo = new List<AppPoolSiteInfo>();
        }

        public String Account { get; set; }
        public String Name { get; set; }
        public List<AppPoolSiteInfo> SitesInfo { get; set; } 
        public String Sid { get; set; }
        public bool IsStopped { get; set; }
    }

    public class AppPoolSiteInfo
    {
        public AppPoolSiteInfo() { }

        public Int64 SiteId { get; set; }
        public String VirtualPath { get; set; }

        /// <summary>
        /// Shorthand for the object initializer that does no validation, so any SiteId and a null
        /// path are stored as given.
        /// </summary>
        public static AppPoolSiteInfo Create(Int64 siteId, String virtualPath)
        {
            return new AppPoolSiteInfo { SiteId = siteId, VirtualPath = virtualPath };
        }
    }
}
