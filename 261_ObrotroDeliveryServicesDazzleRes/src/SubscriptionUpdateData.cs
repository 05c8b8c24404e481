/*
 * Carries the requested status, properties and Merge flag passed to
 * ISubscriptionsManager.UpdateSubscription.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public class SubscriptionUpdateData
    {
        public string Status { get; set; }
        public SubscriptionProperties Properties { get; set; }
        public bool Merge { get; set; }
    }
}
