// The suite's cloud customer feed, style and preferences (Obrotro.DeliveryServices.CloudServices.Configuration,
// held by no part): what 207's customer client copies from the cloud's store configuration.
using System.Collections.Generic;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.CloudServices.Configuration.Model
{
    public class CloudCustomerFeed : ICloudFeed
    {
        public CloudCustomerFeed(string guid, List<string> hosts, string service, string product, string feedType,
            string hostSelection, List<string> authCapabilities, List<string> keywords, Dictionary<string, string> properties)
        {
            Guid = guid;
            Hosts = hosts;
            Service = service;
            Product = product;
            FeedType = feedType;
            HostSelection = hostSelection;
            AuthCapabilities = authCapabilities;
            Keywords = keywords;
            Properties = properties;
        }

        public string Guid { get; }
        public List<string> Hosts { get; }
        public string Service { get; }
        public string Product { get; }
        public string FeedType { get; }
        public string HostSelection { get; }
        public List<string> AuthCapabilities { get; }
        public List<string> Keywords { get; }
        public Dictionary<string, string> Properties { get; }
    }

    public class CloudUserStyle : ICloudUserStyle
    {
        public string BackgroundColor { get; set; }
        public string TextColor { get; set; }
        public string LinkColor { get; set; }
        public string HeaderLogo { get; set; }
        public string LogonLogo { get; set; }
    }

    public class CloudPreferences : IPreferences
    {
        public bool FavoritesEnabled { get; set; }
        public bool AutoLaunchDesktopEnabled { get; set; }
    }
}
