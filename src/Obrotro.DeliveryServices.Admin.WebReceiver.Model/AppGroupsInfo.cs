// The admin web site model's app groups (bundles): each group's title, description, tile and the
// contents it matches by content type.
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public class AppGroupsInfo
    {
        private readonly List<AppGroup> appGroups = new List<AppGroup>();

        public List<AppGroup> AppGroups { get { return appGroups; } }
    }

    public class AppGroup
    {
        private readonly List<string> contents = new List<string>();

        public string Title { get; set; }
        public string Description { get; set; }
        public string TileId { get; set; }
        public string ContentType { get; set; }
        public List<string> Contents { get { return contents; } }
    }
}
