/*
 * Holds the plugin names, trust settings and simple name/value properties parsed from a metadata
 * element. Properties is the list searched for the Anonymous flag.
 */
using System.Collections.Generic;
using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.AccountsService
{
    public class Metadata
    {
                
        public List<string> Plugins { get; set; }

        public List<TrustSetting> TrustSettings { get; set; }

        public List<SDProperty> Properties { get; set; }
    }
}
