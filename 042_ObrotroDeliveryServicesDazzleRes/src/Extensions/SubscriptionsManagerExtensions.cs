namespace Obrotro.DeliveryServices.DazzleResources.Web.Extensions
{
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

    /// <summary>
    /// Reads a user's subscriptions for a set of resources: in one call where the store supports it,
    /// else one resource at a time.
    /// </summary>
    public static class SubscriptionsManagerExtensions
    {
        public static List<SubscriptionInfo> GetSubscriptionsInfo(this ISubscriptionsManager manager, UserData userData, IEnumerable<ResourceWrapper> resources)
        {
            if (manager.SupportsBulkFetch)
            {
                return manager.GetSubscriptions(userData);
            }

            return resources.Select(r => manager.GetSubscription(userData, r.Id)).Where(s => s != null).ToList();
        }
    }
}
