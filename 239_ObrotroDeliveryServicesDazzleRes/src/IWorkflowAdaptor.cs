/*
 * Contract for a pluggable handler that has a name and an integer priority, says whether it takes
 * a given resource, and turns a subscribe or unsubscribe call into a SubscriptionResult.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public interface IWorkflowAdaptor
    {
        string Name { get; }
        int Priority { get; }
        bool HandlesResource(ResourceWrapper resource);
        SubscriptionResult HandleSubscribe(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription);
        SubscriptionResult HandleUnsubscribe(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription);
    }
}
