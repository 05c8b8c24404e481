/*
 * Accepts every resource and answers subscribe and unsubscribe calls without any workflow step.
 * Each instance handler ignores the request and resource and delegates to a public static builder.
 * The builder returns the incoming subscription's ids with only the status changed, so other code
 * can build the same results directly.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public class DefaultWorkflowAdaptor : IWorkflowAdaptor
    {
        public string Name => "Default Workflow Adaptor";

        public int Priority => 0;

        /// <summary>
        /// Returns true for any resource, including null, so this adaptor never declines one.
        /// </summary>
        public bool HandlesResource(ResourceWrapper resource)
        {
            return true;
        }

        /// <summary>
        /// Keeps the subscription and resource ids, sets the status to subscribed, builds new
        /// Properties from the incoming ones and pairs them with empty client properties. A null
        /// subscription throws NullReferenceException on the first read.
        /// </summary>
        public static SubscriptionResult CreateSubscribeResult(SubscriptionInfo subscription)
        {
            var subscriptionInfo = new SubscriptionInfo
            {
                SubscriptionId = subscription.SubscriptionId,
                ResourceId = subscription.ResourceId,
                Status = "subscribed",
                Properties = new SubscriptionProperties(subscription.Properties)
            };

            return new SubscriptionResult(subscriptionInfo, new SubscriptionProperties());
        }

        public SubscriptionResult HandleSubscribe(IRequestWrapper request, ResourceWrapper resource,
            SubscriptionInfo subscription)
        {
            return CreateSubscribeResult(subscription);
        }

        public SubscriptionResult HandleUnsubscribe(IRequestWrapper request, ResourceWrapper resource,
            SubscriptionInfo subscription)
        {
            return CreateUnsubscribeResult(subscription);
        }

        /// <summary>
        /// Same as CreateSubscribeResult except that the status is unsubscribed.
        /// </summary>
        public static SubscriptionResult CreateUnsubscribeResult(SubscriptionInfo subscription)
        {
            var subscriptionInfo = new SubscriptionInfo
            {
                SubscriptionId = subscription.SubscriptionId,
                ResourceId = subscription.ResourceId,
                Status = "unsubscribed",
                Properties = new SubscriptionProperties(subscription.Properties)
            };

            return new SubscriptionResult(subscriptionInfo, new SubscriptionProperties());
        }
    }
}
