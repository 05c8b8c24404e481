/*
 * Contract for a component that applies subscription state to one resource or to a list of
 * resources in place, returns nothing, and says which resources it handles.
 */
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.DazzleResources.Workflow
{
    public interface IWorkflowInlineUpdate
    {
        void UpdateSubscriptionState(IRequestWrapper request, ResourceWrapper resource, List<SubscriptionInfo> subscriptionInfo);
        void UpdateSubscriptionStates(IRequestWrapper request, List<ResourceWrapper> resources, List<SubscriptionInfo> subscriptionInfo);
        bool HandlesResource(ResourceWrapper resource);
    }
}
