/*
 * Holds the data for one domain: its SID, domain and down-level names, forest name and UPN
 * suffixes. CloudIdentityService reads ForestName and DomainName from it for identity service
 * queries.
 */
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Authentication.Cloud.Forms.IdentityService
{
    /// <summary>
    /// The domain information.
    /// </summary>
    public class DomainContext
    {
        public string SecurityId
        {
            get;
            set;
        }

        public string DomainName
        {
            get;
            set;
        }

        public string DownLevelDomainName
        {
            get;
            set;
        }

        public string ForestName
        {
            get;
            set;
        }

        public List<string> UpnSuffixes
        {
            get;
            set;
        }
    }
}
