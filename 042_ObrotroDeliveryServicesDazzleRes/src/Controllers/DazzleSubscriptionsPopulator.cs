/*
 * Fills each resource DTO with the current user's subscription data and, for resources that
 * support workflow, removes the launch and power-off actions unless the subscription status allows
 * launching. The public Populate opens a subscriptions manager and records an overall
 * subscriptions status. When the manager is writable, it gives every resource a subscription
 * action URL. It then fetches the user's subscriptions, indexes them by resource id, and walks the
 * resource wrappers and their DTOs side by side, calling the private Populate for each pair. If
 * the subscriptions data source is unavailable, the status becomes Unavailable and the remaining
 * steps are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Obrotro.DeliveryServices.DazzleResources.Contract;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Web.Extensions;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Mvc.Route;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.DataTransferObjects;
using Obrotro.DeliveryServices.ResourcesCommon.Contract.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    public class DazzleSubscriptionsPopulator : ResourcePopulator
    {
        /// <summary>
        /// Controller and action names used to build the per-resource subscription action URL.
        /// </summary>
        private const string SubscriptionController = "DazzleSubscriptions";

        protected static readonly string SubscriptionAction = "Subscriptions";

        public IRequestWrapper RequestWrapper { private get; set; }

        private const string ResourceIdRouteKey = "resourceId";

        private static readonly Tracer Tracer = TraceHelper.Tracer;

        public DazzleSubscriptionsPopulator(string controllerName, IRouteResolver routeResolver)
            : base(controllerName, routeResolver)
        {
        }

        public override void Populate(ControllerContext controllerContext, List<ResourceWrapper> resources,
            ResourcesDto resourcesDto)
        {
            try
            {
                // The manager is created per call and disposed when the using block ends,
                // including on the early return and on a thrown exception.
                using (var subscriptionsManager = GetSubscriptionsManager())
                {
                    // The status is written before the enabled check, so a disabled manager still
                    // reports Disabled even though nothing else is filled in.
                    var subscriptionsStatus = subscriptionsManager.Enabled
                        ? SubscriptionsStatusDto.Populated
                        : SubscriptionsStatusDto.Disabled;
                    resourcesDto.SetSubscriptionsStatus(subscriptionsStatus);

                    if (!subscriptionsManager.Enabled)
                    {
                        return;
                    }

                    // The route is resolved once with the placeholder "__id__", and each resource
                    // then substitutes its own sanitised id into that string instead of resolving
                    // the route again.
                    var url = ActionUrl(RouteValuesWithResourceId(SubscriptionController, SubscriptionAction, "__id__"),
                        CreateActionHint(SubscriptionController, SubscriptionAction));
                    // A read-only manager gets no action URLs, but its subscription data is still
                    // applied below.
                    if (!subscriptionsManager.IsReadOnly)
                    {
                        foreach (var resource in resourcesDto.Resources)
                        {
                            var actionUrl = url.Replace("__id__", IdSanitiser.GetSanitisedId(resource.GetId()));
                            resource.SetSubscriptionActions(new SubscriptionActionsDto { Url = actionUrl});
                        }
                    }

                    var username = GetUsernameFromController(controllerContext);

                    // Exceptions thrown by GetSubscriptionsInfo might prevent resources display
                    var subscriptionsInfo = subscriptionsManager.GetSubscriptionsInfo(username, resources);
                    WorkflowUtilities.UpdateInlineWorkflowSubscriptions(RequestWrapper, resources, subscriptionsInfo);

                    // Keyed by resource id, and the first subscription seen for an id wins: if two
                    // entries share an id, the second is logged as a warning and dropped.
                    var subscriptionsLookup = new Dictionary<string, SubscriptionDto>();
                    if (subscriptionsInfo != null)
                    {
                        foreach (var subscription in subscriptionsInfo)
                        {
                            var resourceId = subscription.ResourceId;
                            if (!subscriptionsLookup.ContainsKey(resourceId))
                            {
                                subscriptionsLookup[resourceId] = CreateSubscriptionDto(subscription);
                            }
                            else
                            {
                                Tracer.WriteWarning("Ignoring duplicate subscription for user:{0} resourceId:{1}", username.UserId, resourceId);
                            }
                        }
                    }

                    // Workflow resources need special handling to make them non-launchable by default.
                    var workflowAdaptors = WorkflowUtilities.GetWorkflowAdaptors();
                    Predicate<ResourceWrapper> workflowEnabledChecker = (resource) => WorkflowUtilities.IsWorkflowSupported(workflowAdaptors, resource);

                    // Pairs wrappers and DTOs by position, so resourcesDto.Resources must be in
                    // the same order as resources and hold at least as many entries.
                    int count = resources.Count();
                    var resourceDtos = resourcesDto.Resources;
                    for (int i = 0; i < count; i++)
                    {
                        Populate(resources[i], resourceDtos[i], subscriptionsLookup, workflowEnabledChecker);
                    }
                }
            }
            catch (SubscriptionsDataSourceUnavailableException dex)
            {
                // Only this exception type is handled, and it overwrites the Populated status set
                // earlier. Action URLs or other DTO changes made before the throw stay in place.
                Tracer.WriteWarning("Subscriptions database unavailable: {0}", dex);
                resourcesDto.SetSubscriptionsStatus(SubscriptionsStatusDto.Unavailable);
                return;
            }
        }

        /// <summary>
        /// The subscription fields must be copied before the launch check. IsLaunchable reads the
        /// status back from the DTO, so a workflow resource with no matching subscription keeps
        /// whatever status the DTO already had; if that is null, its launch actions are cleared.
        /// </summary>
        private void Populate(ResourceWrapper resourceInfo, ResourceDto resourceDto, Dictionary<string, SubscriptionDto> subscriptionsLookup, Predicate<ResourceWrapper> workflowEnabledChecker)
        {
            SubscriptionDto subscription;
            if (subscriptionsLookup.TryGetValue(resourceInfo.Id, out subscription))
            {
                var subscriptionPropertiesDto = new SubscriptionPropertiesDto
                {
                    Properties = subscription.Properties
                };
                resourceDto.SetSubscriptionData(subscriptionPropertiesDto);
                resourceDto.SetSubscriptionId(subscription.SubscriptionId);
                resourceDto.SetSubscriptionStatus(subscription.Status);
                SetPropertiesFromSubscriptionProperties(resourceDto, subscription);
            }
            if (!IsLaunchable(resourceInfo, resourceDto, workflowEnabledChecker))
            {
                resourceDto.SetLaunchIca(null);
                resourceDto.SetLaunchRade(null);
                resourceDto.SetMachinePowerOff(null);
            }
        }

        /// <summary>
        /// Copies up to three optional properties onto the DTO, each only when it is present. A
        /// null or empty property list leaves the DTO unchanged.
        /// </summary>
        private static void SetPropertiesFromSubscriptionProperties(ResourceDto resourceDto, SubscriptionDto subscription)
        {
            if (subscription.Properties == null || subscription.Properties.Count == 0)
            {
                return;
            }

            var approvalRequestUrl = GetKeyword(subscription.Properties, SubscriptionExtensions.SubscriptionQuestionUrlElement);
            if (approvalRequestUrl != null)
            {
                resourceDto.SetSubscriptionQuestionUrl(approvalRequestUrl);
            }

            var approvalRequestReasonText = GetKeyword(subscription.Properties, SubscriptionExtensions.SubscriptionReasonTextElement);
            if (approvalRequestReasonText != null)
            {
                resourceDto.SetSubscriptionReasonText(approvalRequestReasonText);
            }

            var approvalResponseReason = GetKeyword(subscription.Properties, SubscriptionExtensions.SubscriptionResponseReasonElement);
            if (approvalResponseReason != null)
            {
                resourceDto.SetSubscriptionResponseReason(approvalResponseReason);
            }
        }

        private static string GetKeyword(IEnumerable<SubscriptionPropertyDto> properties, string keyword)
        {
            // Returns the first value of the first property whose key, lowercased, equals keyword,
            // or null if there is none. Entries with a null property, a null key, or no values are
            // skipped. The comparison lowercases only the property key, so keyword must already be
            // lowercase to match.
            return properties.Where(property => property != null && property.PropertyKey != null && property.PropertyKey.ToLower() == keyword && property.Values != null && property.Values.Count > 0).Select(property => property.Values[0]).FirstOrDefault();
        }

        /// <summary>
        /// Example: a resource without workflow support returns true at once; a workflow resource
        /// returns true only when its status is present and SubscriptionUtilities accepts it.
        /// </summary>
        private static bool IsLaunchable(ResourceWrapper resourceInfo, ResourceDto resourceDto, Predicate<ResourceWrapper> workflowEnabledChecker)
        {
            // Will be launchable by default unless it supports workflow.
            return !workflowEnabledChecker(resourceInfo) || IsLaunchable(resourceDto.GetSubscriptionStatus());
        }

        private static bool IsLaunchable(SubscriptionStatusDto? status)
        {
            // A missing status counts as not launchable.
            return status.HasValue && SubscriptionUtilities.IsLaunchable(status.Value);
        }

        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var subscriptionsManagerFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return subscriptionsManagerFactory.Create();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the controller does not implement
        /// IUsernameHolder.
        /// </summary>
        private static UserData GetUsernameFromController(ControllerContext controllerContext)
        {
            // The controllerContext.Controller is not necessarily the BaseService, as we may be in an Area-specific controller
            // (e.g. in an Apps-specific area).
            var usernameHolder = (IUsernameHolder)controllerContext.Controller;
            return usernameHolder.Username;
        }

        private static Dictionary<string, object> RouteValuesWithResourceId(string controller, string action, string resourceId)
        {
            return new Dictionary<string, object>
            {
                {RouteValueUtilities.ControllerKey, controller},
                {RouteValueUtilities.ActionKey, action},
                {ResourceIdRouteKey, resourceId}
            };
        }

        private static SubscriptionDto CreateSubscriptionDto(SubscriptionInfo subscriptionInfo)
        {
            // When ConvertToDto returns null, the resulting DTO carries null Properties, which
            // SetPropertiesFromSubscriptionProperties treats as empty.
            var subscriptionProperties = SubscriptionDataUtilities.ConvertToDto(subscriptionInfo.Properties);
            List<SubscriptionPropertyDto> properties = subscriptionProperties == null ? null : subscriptionProperties.Properties;
            return new SubscriptionDto
            {
                SubscriptionId = subscriptionInfo.SubscriptionId,
                Status = SubscriptionDataUtilities.ConvertStatusStringToDto(subscriptionInfo.Status),
                ResourceId = subscriptionInfo.ResourceId,
                Properties = properties
            };
        }
    }
}
