/*
 * Filters resources and checks single resources against a user's subscriptions, but only when the
 * subscriptions manager reported itself enabled at construction. Resources that the workflow
 * adaptors support are treated as needing a subscription, and all other resources pass through
 * unchanged. Every subscription lookup creates a new subscriptions manager from a service-located
 * factory and disposes of it when the call returns. A resource counts as subscribed only when its
 * status string is exactly "subscribed".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Web.Controllers;
using Obrotro.DeliveryServices.DazzleResources.Web.Extensions;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources
{
    /// <summary>
    /// Contains Pna resource filtering functionality with respect to subscribed resources
    /// for a user.
    /// </summary>
    public class PnaResourceSubscriptionUtilities
    {
        /// <summary>
        /// Reads Enabled once from a short-lived manager, so SubscriptionsEnabled stays fixed for
        /// the life of this instance and only new instances see a changed setting.
        /// </summary>
        public PnaResourceSubscriptionUtilities()
        {
            using (var subscriptionsManager = GetSubscriptionsManager())
            {
                TraceHelper.Tracer.WriteInformation("PnaResourcesLogic: subscriptions enabled?: {0}", subscriptionsManager.Enabled);

                SubscriptionsEnabled = subscriptionsManager.Enabled;
            }
        }

        public bool SubscriptionsEnabled { get; private set; }

        /// <summary>
        /// Pare down the resources enumerated based on subscription status.
        /// </summary>
        /// <param name="resources">Origin of resources.</param>
        /// <param name="userData"></param>
        /// <param name="requestWrapper"></param>
        /// <returns>Resources launchable for the user.</returns>
        public IEnumerable<ResourceWrapper> GetLaunchableResources(ResourcesEnumerationResult resources, UserData userData, IRequestWrapper requestWrapper)
        {
            if (resources == null)
                throw new ArgumentNullException("resources");
            TraceHelper.Tracer.WriteInformation("PnaResourcesLogic: filtering {0} resources for subscription", resources.Resources.Count);
            // With subscriptions off, the caller gets back the same collection it passed in, with
            // no user check.
            if (!SubscriptionsEnabled)
            {
                return resources.Resources;
            }

            // First filter those resources that are "workflow" resources and would have a subscription status.
            var isWorkflowResourcePredicate = GetIsWorkflowResourcePredicate();
            // This set decides which resources must pass the subscription test in the final
            // filter, and it uses ResourceWrapper's own equality.
            var resourcesRequiringSubscription = new HashSet<ResourceWrapper>(resources.Resources.Where(isWorkflowResourcePredicate));
            // With no workflow resources there is nothing to look up, so a missing user id is
            // tolerated on this path.
            if (resourcesRequiringSubscription.Count == 0)
            {
                return resources.Resources;
            }

            // The user is required only once a lookup is needed: a null userData or an empty
            // UserId throws here.
            if (string.IsNullOrEmpty(userData?.UserId))
            {
                throw new ArgumentOutOfRangeException(nameof(userData));
            }

            // Now for these resources, query the subscription manager for the user's status of these resources.
            var subscriptionInfos = new HashSet<string>(
                GetResourceSubscriptionInfos(resources.Resources.ToList(), userData)
                    .Where(info => info.Status == "subscribed")
                    .Select(info => info.ResourceId),
                StringComparer.Ordinal);

            // Now exclude all the resources that have a subscription status and are their not subscribed.
            var validResources = resources.Resources
                .Where(resource => !resourcesRequiringSubscription.Contains(resource) || subscriptionInfos.Contains(resource.Id));

            // The result is a deferred LINQ query evaluated when enumerated. For example, with A
            // (workflow, subscribed), B (workflow, any other status) and C (not workflow), A and C
            // are returned.
            return validResources;
        }

        /// <summary>
        /// Validates both arguments before any subscription check, so a null resource or a missing
        /// user id throws even when subscriptions are disabled.
        /// </summary>
        public void VerifyResourceHasSubscriptionIfRequired(ResourceWrapper resource, UserData userData, IRequestWrapper requestWrapper)
        {
            if (resource == null)
                throw new ArgumentNullException("resource");
            if (string.IsNullOrEmpty(userData?.UserId))
            {
                throw new ArgumentOutOfRangeException(nameof(userData));
            }

            // If required, check that the resource has a valid subscription
            var isWorkflowResourcePredicate = GetIsWorkflowResourcePredicate();
            if (!ResourceHasSubscriptionIfRequired(resource, userData, requestWrapper))
            {
                TraceHelper.Tracer.WriteVerbose("PnaResourcesLogic: resource {0} not subscribed for user sid {1}", resource.Id, userData);
                // An unsubscribed resource is reported to the caller as a PnaResourcesException
                // carrying "AppRemoved".
                throw new PnaResourcesException("AppRemoved");
            }
        }

        /// <summary>
        /// Returns true when subscriptions are off or the resource is not a workflow resource, and
        /// otherwise true only for a "subscribed" status. Unlike the verify method, it performs no
        /// argument checks.
        /// </summary>
        public bool ResourceHasSubscriptionIfRequired(ResourceWrapper resource, UserData userData, IRequestWrapper requestWrapper)
        {
            // If required, check that the resource has a valid subscription
            var isWorkflowResourcePredicate = GetIsWorkflowResourcePredicate();
            bool requiresSubscription = SubscriptionsEnabled && isWorkflowResourcePredicate(resource);
            if (!requiresSubscription)
            {
                return true;
            }

            var subscriptionInfo = GetResourceSubscriptionInfo(resource, userData);
            // A null result from the manager is treated as not subscribed.
            bool isSubscribed = subscriptionInfo != null && subscriptionInfo.Status == "subscribed";

            return isSubscribed;
        }

        /// <summary>
        /// The adaptor list is fetched once and captured by the returned closure, so repeated calls
        /// to one predicate reuse the same list.
        /// </summary>
        private static Func<ResourceWrapper, bool> GetIsWorkflowResourcePredicate()
        {
            var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();

            return resourceWrapper => WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resourceWrapper);
        }

        private static SubscriptionInfo GetResourceSubscriptionInfo(ResourceWrapper resource, UserData userData)
        {
            // If it does require a subscription, lookup the subscription status
            using (var sm = GetSubscriptionsManager())
            {
                var status = sm.GetSubscription(userData, resource.Id);
                return status;
            }
        }

        private static IEnumerable<SubscriptionInfo> GetResourceSubscriptionInfos(IEnumerable<ResourceWrapper> resources, UserData userData)
        {
            using (var sm = GetSubscriptionsManager())
            {
                var infos = sm.GetSubscriptionsInfo(userData, resources);
                return infos;
            }
        }

        /// <summary>
        /// Each call resolves the factory and creates a new manager. The caller owns that manager
        /// and disposes of it with a using block.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }
    }
}
