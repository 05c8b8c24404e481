namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
    using Obrotro.DeliveryServices.DazzleResources.Web.SubscriptionOrdering;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.ServiceLocator;

    /// <summary>
    /// Represents helper methods for AutoProvision.
    /// </summary>
    public static class AutoProvisionUtilities
    {
        /// <summary>
        /// The tracer.
        /// </summary>
        private static readonly Tracer Tracer = Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers.TraceHelper.Tracer;

        /// <summary>
        /// Non-visible statuses.
        /// </summary>
        private static readonly HashSet<string> NonVisibleStatuses = new HashSet<string>(new[] { "unsubscribed" }, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Property key used to token user preferred ordering.
        /// </summary>
        private const string PositionKey = "dazzle:position";

        /// <summary>
        /// Invokes auto provisioning for list of wing resources and given user.
        /// Auto-provisioning means subscribing mandatory and auto provisioned app with proper position.
        /// </summary>
        /// <param name="username">User name.</param>
        ///   <param name="resources">List of wing resources.</param>
        /// <returns>True if subscriptions database is available, false otherwise.</returns>
        /// <param name="requestWrapper">Request wrapper.</param>
        public static bool SubscribeAutoProvisionedResources(
            UserData username,
            IList<ResourceWrapper> resources,
            IRequestWrapper requestWrapper)
        {
            // Adaptors are fetched once here and reused for every resource in the filter below,
            // instead of being looked up per resource.
            var allWorkflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();

            // This first pass uses only resource flags, so a user with no mandatory or
            // auto-provisioned apps never reaches the subscriptions database. Resources that a
            // workflow adaptor supports are skipped.
            var autoProvisionApps =
                resources.Where(r => IsAutoProvisioningPotentiallyRequired(r, allWorkflowAdaptors))
                    .ToList();

            if (autoProvisionApps.Count == 0)
            {
                // This returns false even though the database was never checked, so false here
                // means "nothing was provisioned" as well as "database not used".
                return false;
            }

            try
            {
                using (var subscriptionsManager = GetSubscriptionsManager())
                {
                    // A disabled or read-only store cannot take writes, so provisioning is skipped
                    // without touching any subscription.
                    if (!subscriptionsManager.Enabled || subscriptionsManager.IsReadOnly)
                    {
                        return false;
                    }

                    // ToDictionary throws if two subscriptions share a ResourceId, and the key
                    // comparison is the default case-sensitive one. The HashSet below ignores
                    // case, so the two lookups can disagree on IDs that differ only in case.
                    var resourceIdToStatus =
                        subscriptionsManager.GetSubscriptions(username)
                            .ToDictionary(
                                subscription => subscription.ResourceId,
                                subscription => subscription);

                    // Resources with no stored subscription pair with a null subscription.
                    // IsAutoProvisioningRequired treats a null subscription the same as one with
                    // an empty status.
                    var resourceAndSubscriptions =
                        autoProvisionApps.Select(
                                resource =>
                                new ResourceAndSubscription(
                                    resource,
                                    resourceIdToStatus.GetOrDefault(resource.Id)))
                            .Where(x => IsAutoProvisioningRequired(x.Resource, x.Subscription))
                            .ToList();

                    if (resourceAndSubscriptions.Count == 0)
                    {
                        return false;
                    }

                    // Resources with IDs in this set are already handled by the above code and should be ignored below:
                    // no reprovisioning and no position updating.
                    var resourceIdsNeedingAutoProvision =
                        new HashSet<string>(
                            resourceAndSubscriptions.Select(x => x.Resource.Id),
                            StringComparer.OrdinalIgnoreCase);

                    // These are the user's other resources that already have a subscription record
                    // of any status, including unsubscribed. They are included only so their
                    // positions count when free positions are assigned. They are never written
                    // back.
                    var subscribedOrPendingResourcesAndSubscriptions =
                        resources.Where(
                                r =>
                                resourceIdToStatus.ContainsKey(r.Id) && !resourceIdsNeedingAutoProvision.Contains(r.Id))
                            .Select(
                                r =>
                                new ResourceAndSubscription(
                                    r,
                                    resourceIdToStatus.GetOrDefault(r.Id)))
                            .ToList();

                    // Apps that need provisioning come first in this list, ahead of the existing
                    // subscriptions. InitSubscriptionPosition receives them in this order.
                    var allResourcesAndSubscriptions =
                        resourceAndSubscriptions.Concat(subscribedOrPendingResourcesAndSubscriptions)
                            .Cast<IPositionableResource>()
                            .ToList();

                    // Do NOT remove the following call:  it handles apps that don't have position property set
                    SubscriptionOrderingUtilities.InitSubscriptionPosition(allResourcesAndSubscriptions);

                    // The Position setter always flags PositionUpdated, so any existing
                    // subscription listed here had no stored position. It was given one in memory
                    // only, which is why this step only logs a warning.
                    var resourcesUpdatedWithPosition = subscribedOrPendingResourcesAndSubscriptions
                        .Where(r => r.PositionUpdated)
                        .ToList();
                    if (resourcesUpdatedWithPosition.Any())
                    {
                        Tracer.WriteWarning(
                            "Auto Provisioning found the following subscribed resources which are missing a position: {0}",
                            resourcesUpdatedWithPosition.Select(r => r.Resource.Id).ToArrayString(","));
                    }

                    // This records which resource was being processed so a data-source failure can
                    // be logged against that app. It stays null only if the failure happens before
                    // the loop body runs for the first time.
                    ResourceWrapper currentResource = null;
                    try
                    {
                        foreach (var resourceAndSubscription in resourceAndSubscriptions)
                        {
                            currentResource = resourceAndSubscription.Resource;
                            AutoProvisionResource(
                                subscriptionsManager,
                                username,
                                resourceAndSubscription);
                        }

                        // Changes are committed in a single call after the loop. If a data-source
                        // exception is thrown before this line, nothing is saved, and the failure
                        // is logged but not rethrown.
                        subscriptionsManager.SaveChanges();
                    }
                    catch (SubscriptionsDataSourceException ex)
                    {
                        if (currentResource != null)
                        {
                            LogAppAutoProvisionFailure(username.UserId, currentResource.Id, ex);
                        }
                        else
                        {
                            LogAppAutoProvisionFailure(username.UserId, ex);
                        }
                    }
                }

                // True is returned even after a caught SubscriptionsDataSourceException, because
                // that case is only logged.
                return true;
            }
            catch (SubscriptionsDataSourceUnavailableException e)
            {
                // This comes from the manager's creation or any call inside the using block that
                // throws this type. The caller still sees true, the same as when the database is
                // available.
                Tracer.WriteWarning("Subscriptions database unavailable, ignoring auto provision: {0}", e);

                // Not treated as a failure
                return true;
            }
        }

        /// <summary>
        /// Auto-provisions single resource for given user.
        /// </summary>
        /// <param name="subscriptionsManager">A subscriptions manager.</param>
        /// <param name="userData">User data.</param>
        /// <param name="resourceAndSubscription">A resource to be provisioned and subscription to test against.</param>
        private static void AutoProvisionResource(ISubscriptionsManager subscriptionsManager, UserData userData, ResourceAndSubscription resourceAndSubscription)
        {
            var resource = resourceAndSubscription.Resource;
            var subscription = resourceAndSubscription.Subscription;
            var resourceId = resource.Id;

            // Position comes from InitSubscriptionPosition, or from the stored value if it left it
            // alone. When it is null, empty properties are sent.
            var subscriptionProperties = CreateSubscriptionProperties(resourceAndSubscription.Position);

            if (subscription != null)
            {
                // Merge is set to true, presumably so the position is merged into the existing
                // properties rather than replacing them. The status is forced to subscribed, which
                // also re-subscribes a user who had unsubscribed from a mandatory app.
                var updateData = new SubscriptionUpdateData
                                     {
                                         Status = "subscribed",
                                         Merge = true,
                                         Properties = subscriptionProperties,
                                     };

                var result = subscriptionsManager.UpdateSubscription(userData, resourceId, updateData);
                if (result != OperationResult.Success)
                {
                    LogAppAutoProvisionFailure(userData.UserId, resourceId, null);
                }
            }
            else
            {
                var resourceSubscription = subscriptionsManager.AddSubscription(
                    userData,
                    resourceId,
                    "subscribed",
                    subscriptionProperties);

                // A null result is treated as a failed add. The failure is logged but not thrown,
                // so the remaining apps are still processed.
                if (resourceSubscription == null)
                {
                    LogAppAutoProvisionFailure(userData.UserId, resourceId, null);
                }
            }
        }

        /// <summary>
        /// Determines if the auto-provisioning is potentially required.
        /// This is done prior to attempting DB operations.
        /// </summary>
        /// <param name="resource">Wing resource.</param>
        /// <param name="workflowAdaptors">All workflow adaptors.</param>
        /// <returns>True if auto-provisioning is potentially required, false otherwise.</returns>
        private static bool IsAutoProvisioningPotentiallyRequired(ResourceWrapper resource, List<IWorkflowAdaptor> workflowAdaptors)
        {
            // Both flags are checked here, while IsAutoProvisioningRequired applies the stricter
            // per-status rules once subscriptions are known.
            return (resource.IsMandatoryResource || resource.IsAutoProvisionedResource) &&
                  !WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource);
        }

        /// <summary>
        /// Determines if the auto-provisioning is required.
        /// Auto-provisioning is required for auto-provisioned and mandatory resources.
        /// </summary>
        /// <param name="resource">The resource.</param>
        /// <param name="subscription">The subscription.</param>
        /// <returns>Value indicating whether auto provisioning is required.</returns>
        private static bool IsAutoProvisioningRequired(ResourceWrapper resource, SubscriptionInfo subscription)
        {
            string subscriptionStatus = subscription?.Status;
            // An auto-provisioned app is added only when the user has no record or the status is
            // empty. Any existing status, including unsubscribed, is respected.
            if (resource.IsAutoProvisionedResource && string.IsNullOrEmpty(subscriptionStatus))
            {
                // auto-provisioned resource
                return true;
            }

            // A mandatory app is forced back for any status other than the exact, case-sensitive
            // "subscribed". That includes null, "unsubscribed" and different casing.
            if (resource.IsMandatoryResource && subscriptionStatus != "subscribed")
            {
                // mandatory resource
                return true;
            }

            return false;
        }

        /// <summary>
        /// Logs auto provision failure.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="applicationId">Application id.</param>
        /// <param name="ex">Exception.</param>
        private static void LogAppAutoProvisionFailure(string username, string applicationId, Exception ex)
        {
            System.Diagnostics.Trace.TraceWarning(
                "The auto provisioned app with id {0} for user '{1}' has not been subscribed. Exception details: {2}",
                applicationId,
                username,
                ex);
            // This second log call records only the application ID, not the user.
            DazzleResourcesLogger.LogAutoProvisionedAppHasNotBeenSubscribedError(applicationId);
        }

        /// <summary>
        /// Logs auto provision database failure.
        /// The exception is logged at verbose level with full exception message.
        /// </summary>
        /// <param name="username">User name.</param>
        /// <param name="ex">The exception.</param>
        private static void LogAppAutoProvisionFailure(string username, Exception ex)
        {
            System.Diagnostics.Trace.TraceWarning("Auto provisioning for user '{0}' failed:  {1}", username, ex);
            DazzleResourcesLogger.LogAutoProvisionedFailure(ex);
        }

        /// <summary>
        /// Gets subscription manager.
        /// </summary>
        /// <returns>A subscription manager.</returns>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var factory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return factory.Create();
        }

        /// <summary>
        /// Gets position from a subscription; or null.
        /// </summary>
        /// <param name="subscription">A subscription.</param>
        /// <returns>User requested position or null; null for non-visible statuses.</returns>
        private static OrderMarker GetPosition(SubscriptionInfo subscription)
        {
            // Unsubscribed entries are matched case-insensitively and report no position, so they
            // behave like unordered apps.
            if (subscription == null
                || subscription.Properties == null
                || subscription.Status == null
                || NonVisibleStatuses.Contains(subscription.Status))
            {
                return null;
            }

            // Only the first value of the first position key is used, and the key is matched
            // case-insensitively. A key that is present but has no values gives a null position.
            var position = subscription.Properties.Properties
                .Where(p => p.Key.Equals(PositionKey, StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.Values.FirstOrDefault())
                .FirstOrDefault();

            if (position != null)
            {
                return new OrderMarker(position);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Creates subscription properties.
        /// </summary>
        /// <param name="position">An order marker.</param>
        /// <returns>Subscription properties.</returns>
        private static SubscriptionProperties CreateSubscriptionProperties(OrderMarker position)
        {
            var properties = new SubscriptionProperties();

            if (position != null)
            {
                // The key is written only when a position exists, so the stored properties never
                // hold an empty position entry.
                properties.AddProperty(PositionKey, position.ToString());
            }

            return properties;
        }

        /// <summary>
        /// Represents resource and subscription.
        /// </summary>
        private class ResourceAndSubscription : IPositionableResource
        {
            /// <summary>
            /// Position hold separately; this is so we do not write Properties if not changed.
            /// </summary>
            private OrderMarker position;

            /// <summary>
            /// Initializes a new instance of the <see cref="ResourceAndSubscription"/> class.
            /// </summary>
            public ResourceAndSubscription(ResourceWrapper resource, SubscriptionInfo subscription)
            {
                this.Resource = resource;
                this.Subscription = subscription;
                // This is loaded directly into the field instead of through the setter, so a
                // freshly read position does not count as an update.
                this.position = GetPosition(subscription);
                this.PositionUpdated = false;
            }

            /// <summary>
            /// Gets application.
            /// </summary>
            public ResourceWrapper Resource { get; private set; }

            /// <summary>
            /// Gets subscription.
            /// </summary>
            public SubscriptionInfo Subscription { get; private set; }

            /// <summary>
            /// Gets resource name.
            /// </summary>
            public string Name => this.Resource.DisplayName;

            /// <summary>
            /// Gets desktop host name; non-null for desktop apps only.
            /// </summary>
            public string DesktopHostName => this.Resource.DesktopHostname;

            /// <summary>
            /// Gets or sets current position.
            /// </summary>
            public OrderMarker Position
            {
                get
                {
                    return this.position;
                }

                set
                {
                    // Every assignment counts as an update, even when the value is unchanged, and
                    // the flag is never reset.
                    this.position = value;
                    this.PositionUpdated = true;
                }
            }

            /// <summary>
            /// Gets a value indicating whether position has changed since loaded.
            /// </summary>
            public bool PositionUpdated { get; private set; }
        }
    }
}
