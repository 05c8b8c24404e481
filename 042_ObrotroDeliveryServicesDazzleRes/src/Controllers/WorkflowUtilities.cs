using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.ResourcesCommon.Models;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public static class WorkflowUtilities
    {
        /// <summary>
        /// Gets or sets whether workflow is enabled.
        /// </summary>
        public static bool WorkflowEnabled { get; set; } = !ServerInfo.LocalServer.IsCloudServer;

        private static readonly List<IWorkflowAdaptor> DefaultWorkflowAdaptors = new List<IWorkflowAdaptor>();

        /// <summary>
        /// Gets the adaptors.
        /// </summary>
        /// <returns></returns>
        public static List<IWorkflowAdaptor> GetWorkflowAdaptors()
        {
            if (!WorkflowEnabled)
            {
                // The same static list instance is returned on every call while workflow is
                // disabled, so callers must not add to or change it.
                return DefaultWorkflowAdaptors;
            }

            List<IWorkflowAdaptor> workflowAdaptors = new List<IWorkflowAdaptor>();

            workflowAdaptors.AddRange(ServiceLocation.GetAllInstances<IWorkflowAdaptor>());
            workflowAdaptors.AddRange(ServiceLocation.GetAllInstances<IWorkflowAdaptorCollection>().SelectMany(collection => collection));

            // OrderBy is a stable sort, so adaptors with equal priority keep their gathering
            // order: directly registered ones come before those from collections.
            return workflowAdaptors.OrderBy(wfa => wfa.Priority).ToList();
        }

        /// <summary>
        /// Update inline workflow subscriptions
        /// </summary>
        /// <param name="requestWrapper">Request Wrapper</param>
        /// <param name="resources">Resource list</param>
        /// <param name="subscriptionInfo">Subscription Info</param>
        public static void UpdateInlineWorkflowSubscriptions(IRequestWrapper requestWrapper,
            List<ResourceWrapper> resources, List<SubscriptionInfo> subscriptionInfo)
        {
            // Only adaptors that implement IWorkflowInlineUpdate take part, and they run in
            // ascending priority order.
            List<IWorkflowInlineUpdate> workflowAdaptors = GetWorkflowAdaptors().OfType<IWorkflowInlineUpdate>().ToList();

            foreach (var workflowAdaptor in workflowAdaptors)
            {
                var relevantResources = resources.Where(res => workflowAdaptor.HandlesResource(res)).ToList();

                // This is called even when no resource matched, so each inline adaptor receives an
                // empty list rather than being skipped.
                workflowAdaptor.UpdateSubscriptionStates(requestWrapper, relevantResources, subscriptionInfo);
            }
        }

        /// <summary>
        /// Determines whether workflow is supported for the given resource.
        /// </summary>
        /// <param name="workflowAdaptors">The workflow adaptors.</param>
        /// <param name="resource">The resource.</param>
        /// <returns>
        ///   <c>true</c> if workflow is enabled and any adaptor handles the resource; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsWorkflowSupported(IEnumerable<IWorkflowAdaptor> workflowAdaptors, ResourceWrapper resource)
        {
            // When workflow is disabled, this returns false without enumerating the adaptors.
            return WorkflowEnabled && workflowAdaptors.Any(adaptor => adaptor.HandlesResource(resource));
        }
    }
}
