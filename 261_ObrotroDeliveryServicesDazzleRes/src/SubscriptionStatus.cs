/*
 * Named lower-case status strings; SubscriptionInfo and SubscriptionUpdateData hold status as a
 * plain string, so matching these values uses ordinary string equality.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces
{
    public static class SubscriptionStatus
    {
        public const string Unsubscribed = "unsubscribed";
        public const string Subscribed = "subscribed";
        public const string Pending = "pending";
        public const string Approved = "approved";
        public const string Denied = "denied";
    }
}
