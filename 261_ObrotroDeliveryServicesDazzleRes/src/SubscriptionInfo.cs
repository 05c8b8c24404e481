/*
 * A subscription record made of ids, a status string and optional properties.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionInfo
    {
        public string SubscriptionId { get; set; }
        public string ResourceId { get; set; }
        public string Status { get; set; }
        public SubscriptionProperties Properties { get; set; }

        /// <summary>
        /// Properties go through the SubscriptionProperties copy constructor, which clones each
        /// property and its value list, so edits to the clone's properties leave the original
        /// unchanged.
        /// </summary>
        public SubscriptionInfo Clone()
        {
            return new SubscriptionInfo
            {
                SubscriptionId = SubscriptionId, ResourceId = ResourceId, Status = Status,
                Properties = Properties == null ? null : new SubscriptionProperties(Properties)
            };
        }
    }
}
