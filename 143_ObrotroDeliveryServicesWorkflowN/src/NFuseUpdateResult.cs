using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    /// <summary>
    /// The status update result
    /// </summary>
    public class NFuseUpdateResult
    {
        public SubscriptionUpdateResult SubscriptionUpdateResult { get; private set; }
        public SubscriptionInfo UpdatedSubscription { get; private set; }

        /// <summary>
        /// UpdatedSubscription stays null with this constructor, so callers read it only when the
        /// result is Updated.
        /// </summary>
        public NFuseUpdateResult(SubscriptionUpdateResult subscriptionUpdateResult)
        {
            this.SubscriptionUpdateResult = subscriptionUpdateResult;
        }

        /// <summary>
        /// Used when the store update was attempted; carries the rebuilt subscription that callers
        /// swap into their list.
        /// </summary>
        public NFuseUpdateResult(SubscriptionUpdateResult subscriptionUpdateResult, SubscriptionInfo updatedSubscription) : this(subscriptionUpdateResult)
        {
            this.UpdatedSubscription = updatedSubscription;
        }
    }
}
