using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Stores.Properties;

namespace Obrotro.DeliveryServices.Admin.Stores.Pages.Stores.OptimalHDXGateways
{
    /// <summary>
    /// Either a named gateway or a placeholder entry. The placeholder's display name comes from
    /// resources according to its type.
    /// </summary>
    public class HDXGatewayItem
    {

        private readonly string name;

        public HDXGatewayItem(string name)
        {
            this.name = name;
            ActionType = HDXGatewayItemType.Gateway;
        }

        /// <summary>
        /// NotSet and NoGateway get their own text, and every other type shows the new-gateway
        /// text.
        /// </summary>
        public HDXGatewayItem(HDXGatewayItemType type)
        {
            ActionType = type;

            switch (ActionType)
            {
                case HDXGatewayItemType.NotSet:
                    name = Resources.HDXGateways_NotSet_Text;
                    break;
                case HDXGatewayItemType.NoGateway:
                    name = Resources.HDXGateways_NoGatewayDirectAccess_Text;
                    break;
                default:
                    name = Resources.HDXGateways_NewGateway_Text;
                    break;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public HDXGatewayItemType ActionType
        {
            get;
            private set;
        }
    }

    public static class HDXGatewayItemExtension
    {
        
        /// <summary>
        /// Get a particular item by type and optionally name from list.
        /// </summary>
        /// <param name="gateways">The list of gateways to search</param>
        /// <param name="itemType">The item to look for.</param>
        /// <param name="gatewayName">The gateway name if type is gateway is specified.</param>
        /// <returns>The item if found, otherwise null</returns>
        public static HDXGatewayItem GetItem(this IEnumerable<object> gateways, HDXGatewayItemType itemType, string gatewayName = "")
        {
            // Reuses the list when the source already is one, so the sequence is not enumerated
            // twice.
            var items = gateways as IList<object> ?? gateways.ToList();
            if (!items.Any())
            {
                return null;
            }

            if (!string.IsNullOrEmpty(gatewayName) && itemType == HDXGatewayItemType.Gateway)
            {
                return items.OfType<HDXGatewayItem>().FirstOrDefault(x => x.ActionType == HDXGatewayItemType.Gateway &&
                    x.Name.Equals(gatewayName, System.StringComparison.OrdinalIgnoreCase));
            }

            return items.OfType<HDXGatewayItem>().FirstOrDefault(x => x.ActionType == itemType);
        }

        /// <summary>
        /// Get the index of an item in the list.
        /// </summary>
        /// <param name="gateways">The list to look for.</param>
        /// <param name="item">The item to find the index of.</param>
        /// <returns>The index if found, otherwise -1.</returns>
        public static int GetIndex(this IEnumerable<object> gateways, HDXGatewayItem item)
        {
            var items = gateways as IList<object> ?? gateways.ToList();
            if (!items.Any() || item == null)
            {
                return -1;
            }

            for (int i = 0; i < items.Count; i++)
            {
                var gateway = items[i] as HDXGatewayItem;
                if (gateway != null &&
                    gateway.ActionType == item.ActionType &&
                    gateway.Name.Equals(item.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
