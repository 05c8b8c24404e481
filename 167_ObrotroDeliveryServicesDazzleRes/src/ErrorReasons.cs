/*
 * Error reason strings for subscription status and availability; each value is spelled the same as
 * its member name.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Contract
{
    public class ErrorReasons
    {
        public const string SubscriptionStatusInvalid = "SubscriptionStatusInvalid";

        public const string SubscriptionStatusUnknown = "SubscriptionStatusUnknown";

        public const string SubscriptionsDisabled = "SubscriptionsDisabled";
        public const string SubscriptionsReadOnly = "SubscriptionsReadOnly";
    }
}
