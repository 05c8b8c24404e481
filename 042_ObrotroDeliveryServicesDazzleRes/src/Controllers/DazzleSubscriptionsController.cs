/*
 * Handles POSTed XML requests that subscribe a user to a resource, unsubscribe them, or change the
 * properties of their existing subscription. The public action validates input, builds the request
 * wrapper, looks up the resource when workflow is enabled, checks that the subscriptions store is
 * enabled and writable, resolves the caller's user data, then dispatches on the update type to one
 * of three private handlers. The subscribe and unsubscribe handlers run the stored subscription
 * through workflow adaptors, taken in turn until one gives a result, then write the resulting
 * status and properties back and save. Outcomes go back as subscription-result XML, conflict XML
 * carrying a reason string, or a bare HTTP status, with store and workflow exceptions mapped onto
 * these.
 */
namespace Obrotro.DeliveryServices.DazzleResources.Web.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Web.Mvc;

    using Obrotro.DeliveryServices.DazzleResources.Contract;
    using Obrotro.DeliveryServices.DazzleResources.Subscription;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
    using Obrotro.DeliveryServices.DazzleResources.Subscription.Models;
    using Obrotro.DeliveryServices.DazzleResources.Workflow;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Logging.Common;
    using Obrotro.DeliveryServices.Mvc.Controllers;
    using Obrotro.DeliveryServices.Mvc.Controllers.ActionResults;
    using Obrotro.DeliveryServices.Mvc.Controllers.Attributes;
    using Obrotro.DeliveryServices.Mvc.ModelBinders;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.ControllerAspects;
    using Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers;
    using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
    using Obrotro.DeliveryServices.Security.ObneZo;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.ServiceLocator.ServiceContainerExtension;

    [OutputCache(CacheProfile = "NoCache")]
    public class DazzleSubscriptionsController : BaseMvcController, IUsernameHolder, IRequestWrapperConsumer, IRequestContentTypeHolder
    {
        /// <summary>
        /// Shared static tracer used by every method here, including the static helpers.
        /// </summary>
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        /// <summary>
        ///     Gets or sets the request wrapper.
        /// </summary>
        public IRequestWrapper RequestWrapper { get; set; }

        /// <summary>
        ///     Gets or sets the canonical user.
        /// </summary>
        public UserData Username { get; set; }

        /// <summary>
        ///     Gets or sets the request content type.
        /// </summary>
        public string RequestContentType { get; set; }

        /// <summary>
        /// The filters run in their Order values, 1 to 5, before the action body; resourceId is
        /// bound through a sanitising string binder and the body is deserialised from the posted
        /// XML.
        /// </summary>
        [AcceptVerbs(HttpVerbs.Post)]
        [ActionName("Subscriptions")]
        [StoreAnonymousAuthentication(Order = 1)]
        [ClaimsAuthRequired(Order = 2)]
        [AcceptResponseContentTypes("application/vnd.obrotro.subscriptionresult+xml", "application/vnd.obrotro.subscriptionconflict+xml", Order = 3)]
        [AcceptRequestContentTypes("application/vnd.obrotro.subscriptionupdate+xml", Order = 4)]
        [ControllerExceptionHandler(Order = 5)]
        public ActionResult Subscribe(
            [ModelBinder(typeof(SanitisedStringBinder))] string resourceId,
            [ModelBinder(typeof(XmlPostedDataModelBinder))] SubscriptionUpdateDto subscriptionUpdate)
        {
            // Both checks run before any other work, so a malformed body or missing id is rejected
            // with 400 without touching the store or workflow; note the body is checked before the
            // id.
            if (subscriptionUpdate == null || !subscriptionUpdate.IsValid())
            {
                Tracer.WriteWarning("Invalid or missing subscription properties supplied: {0}", subscriptionUpdate);
                return BadRequest();
            }

            if (string.IsNullOrEmpty(resourceId))
            {
                Tracer.WriteWarning("Missing or invalid resource id");
                return BadRequest();
            }

            // The request wrapper is needed later by FindSubscribeableResource and by the workflow
            // adaptors, which read this.RequestWrapper, so it must be built before either runs; a
            // non-null result is an error response to return as is.
            var actionResult = RequestWrapperControllerUtilities.EnsureRequestWrapperConstructed(this, subscriptionUpdate);
            if (actionResult != null)
            {
                return actionResult;
            }

            // Stays null when workflow is disabled; the handlers then take their no-resource
            // paths, using DefaultWorkflowAdaptor results directly instead of running the adaptor
            // chain.
            ResourceWrapper resource = null;

            if (WorkflowUtilities.WorkflowEnabled)
            {
                var subscribeableResource = FindSubscribeableResource(resourceId);

                resource = subscribeableResource.ResourceWrapper;

                // A non-null ActionResult (for example 503 when no farms are available) takes
                // priority over the resource.
                if (subscribeableResource.ActionResult != null)
                {
                    return subscribeableResource.ActionResult;
                }

                // Only reached with workflow enabled: a lookup that found nothing ends the request
                // with a not-found result, so with workflow on the handlers always receive a
                // non-null resource.
                if (resource == null)
                {
                    Tracer.WriteInformation("Resource not found with internal id: {0}", resourceId);
                    return NotFound("ResourceNotFound");
                }
            }

            // Check subscriptions are enabled and are not read only
            using (var subscriptionsManager = GetSubscriptionsManager())
            {
                // The manager is disposed when the using block ends, including on each early
                // return and on exceptions that escape.
                if (!subscriptionsManager.Enabled)
                {
                    Tracer.WriteWarning("Subscriptions is disabled.");
                    return NotFound("SubscriptionsDisabled");
                }

                if (subscriptionsManager.IsReadOnly)
                {
                    Tracer.WriteWarning("Subscriptions is Read-Only.");
                    return NotFound("SubscriptionsReadOnly");
                }

                // Resolved only after the store checks pass; the handlers below read
                // this.Username, so this assignment must come first. On failure it throws a
                // ControllerActionException carrying 403, which sits outside the try and so is not
                // caught by the catches below.
                this.Username = this.GenerateCanonicalUserString();

                try
                {
                    // Only UpdateSubscription omits the resource, since it never runs workflow;
                    // any other enum value is logged as an error and answered with 400.
                    switch (subscriptionUpdate.UpdateType)
                    {
                        case SubscriptionUpdateTypeDto.Subscribe:
                            return this.SubscribeInternal(subscriptionsManager, resourceId, resource, subscriptionUpdate);
                        case SubscriptionUpdateTypeDto.Unsubscribe:
                            return this.UnsubscribeInternal(subscriptionsManager, resourceId, resource, subscriptionUpdate);
                        case SubscriptionUpdateTypeDto.UpdateSubscription:
                            return this.UpdateSubscriptionInternal(subscriptionsManager, resourceId, subscriptionUpdate);
                        default:
                            Tracer.WriteError("Unexpected subscription update type: {0}", subscriptionUpdate.UpdateType);
                            return HttpStatus(HttpStatusCode.BadRequest);
                    }
                }
                catch (SubscriptionsDataSourceUnavailableException)
                {
                    return HttpStatus(HttpStatusCode.ServiceUnavailable);
                }
                catch (SubscriptionConflictReasonException conflictException)
                {
                    // A conflict with no reason string falls back to the general data-store
                    // reason.
                    var reason = conflictException.ConflictReason ?? ConflictReasons.GeneralDataStoreConflict;
                    return CreateConflictResponse(reason);
                }
                catch (WorkflowUnavailableException)
                {
                    return HttpStatus(HttpStatusCode.ServiceUnavailable);
                }
                catch (WorkflowConflictException conflictException)
                {
                    // When the workflow conflict carries properties, they are converted to DTOs
                    // and returned in the conflict body so the client can see them; otherwise the
                    // body has an empty property list.
                    var reason = conflictException.Reason ?? ConflictReasons.GeneralWorkflowConflict;
                    return conflictException.Properties == null
                        ? CreateConflictResponse(reason)
                        : CreateConflictResponse(reason, SubscriptionDataUtilities.ConvertToDtos(conflictException.Properties));
                }
                catch (WorkflowException)
                {
                    return HttpStatus(HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Has two paths. With no stored subscription and no resource, the subscription is added
        /// directly as "subscribed" with the request's properties and no workflow runs. Otherwise
        /// an existing or freshly added "unsubscribed" entry gets the request's properties, goes
        /// through workflow, and is updated with the status and properties the workflow returns;
        /// either path saves and returns the result.
        /// </summary>
        private ActionResult SubscribeInternal(
            ISubscriptionsManager subscriptionsManager,
            string resourceId,
            ResourceWrapper resource, 
            SubscriptionUpdateDto subscriptionUpdate)
        {
            var resourceFound = resource != null;

            try
            {
                // Only the direct-add path keeps this value and the empty workflowProperties; the
                // workflow path overwrites both from the workflow result.
                var status = "subscribed";

                var workflowProperties = new SubscriptionProperties();

                // Looked up per user and resource id, so the same user subscribing twice finds the
                // first subscription and takes the workflow path.
                var existingSubscription = subscriptionsManager.GetSubscription(Username, resourceId);
                SubscriptionInfo subscription;
                // Example: workflow disabled (resource null) and no stored row gives this branch;
                // workflow disabled with a stored row, or any found resource, gives the else
                // branch.
                if (existingSubscription == null && !resourceFound)
                {
                    // This is a new subscription
                    var subscriptionProperties = SubscriptionDataUtilities.ConvertToModel(subscriptionUpdate.Properties) ?? new SubscriptionProperties();

                    // A null return from the add is treated as a store conflict rather than an
                    // exception.
                    subscription = subscriptionsManager.AddSubscription(Username, resourceId, "subscribed", subscriptionProperties);
                    if (subscription == null)
                    {
                        return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
                    }
                }
                else
                {
                    // A new entry starts as "unsubscribed" so that the status change to subscribed
                    // is decided by the workflow result, not assumed here.
                    if (existingSubscription == null)
                    {
                        // First create an "unsubscribed" entry
                        subscription = subscriptionsManager.AddSubscription(Username, resourceId, "unsubscribed", new SubscriptionProperties());
                        if (subscription == null)
                        {
                            return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
                        }
                    }
                    else
                    {
                        subscription = existingSubscription;
                    }

                    // - If the update supplies properties, apply them according to the update mode
                    UpdateProperties(subscription, subscriptionUpdate.Properties, subscriptionUpdate.UpdateDataMode);

                    // With workflow disabled the default adaptor builds the result from the
                    // subscription without consulting any configured adaptor.
                    var subscriptionResult = resource != null
                        ? SubscribeWorkflow(this.RequestWrapper, resource, subscription)
                        : DefaultWorkflowAdaptor.CreateSubscribeResult(subscription);

                    status = subscriptionResult.Subscription.Status;
                    // Client properties from the workflow go back in the response, while the
                    // subscription's own properties are what get stored.
                    workflowProperties = new SubscriptionProperties(ToDictionary(subscriptionResult.ClientProperties));
                    var updateData = new SubscriptionUpdateData
                    {
                        Status = subscriptionResult.Subscription.Status,
                        Properties = new SubscriptionProperties(ToDictionary(subscriptionResult.Subscription.Properties)),
                        Merge = IsMerge(subscriptionUpdate)
                    };
                    // The update must report Success before SaveChanges runs; Missing and any
                    // other result return a conflict body without saving.
                    switch (subscriptionsManager.UpdateSubscription(Username, resourceId, updateData))
                    {
                        case OperationResult.Missing:
                            return CreateConflictResponse(ConflictReasons.MissingSubscription);
                        case OperationResult.Success:
                            break;
                        default:
                            return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);
                    }
                }

                // Reached by both paths; the direct-add path relies on this single save for its
                // AddSubscription call.
                subscriptionsManager.SaveChanges();

                // The subscription id comes from the stored or newly added entry, not from the
                // workflow result.
                return CreateSubscriptionResult(resourceId, subscription.SubscriptionId, status, workflowProperties);
            }
            catch (SubscriptionsDataConflictException ex)
            {
                // Data conflict indicates that the data store may be in an inconsistent state
                Tracer.WriteWarning("Data conflict attempting to subscribe to resource '{0}' : {1}", resourceId, ex);
                // The reason returned to the client is the general store conflict, whatever the
                // exception's details.
                SubscriptionLogger.LogDataConflictSubscribe(MessageType.Warning, resourceId, ex);

                return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
            }
        }

        /// <summary>
        /// Null properties leave the subscription untouched, even when the mode is not recognised.
        /// Merge replaces only the keys supplied and keeps the rest; TakeNew replaces the whole
        /// property set with the converted request properties; any other mode with properties
        /// present throws ArgumentException.
        /// </summary>
        private static void UpdateProperties(SubscriptionInfo subscription, List<SubscriptionPropertyDto> properties, DataUpdateModeDto mode)
        {
            if (properties != null)
            {
                switch (mode)
                {
                    case DataUpdateModeDto.Merge:
                        // Builds a fresh dictionary from the current properties and merges into
                        // it, then assigns a new SubscriptionProperties from it.
                        var props = ToDictionary(subscription.Properties);
                        MergeProperties(props, ToDictionary(properties));
                        subscription.Properties = new SubscriptionProperties(props);
                        break;
                    case DataUpdateModeDto.TakeNew:
                        subscription.Properties = SubscriptionDataUtilities.ConvertToModel(properties);
                        break;
                    default:
                        throw new ArgumentException("mode");
                }
            }
        }

        /// <summary>
        /// Needs an existing subscription for this user and resource; a missing one is reported as
        /// a MissingSubscription conflict instead of being created.
        /// </summary>
        private ActionResult UnsubscribeInternal(
            ISubscriptionsManager subscriptionsManager,
            string resourceId,
            ResourceWrapper resource,
            SubscriptionUpdateDto subscriptionUpdate)
        {
            try
            {
                var subscription = subscriptionsManager.GetSubscription(this.Username, resourceId);
                if (subscription == null)
                {
                    return CreateConflictResponse(ConflictReasons.MissingSubscription);
                }

                // Mandatory resources are never unsubscribed: the reply reports "subscribed" with
                // empty properties and nothing is changed or saved in the store.
                if (resource != null
                    && resource.IsMandatoryResource)
                {
                    Tracer.WriteWarning("Cannot unsubscribe a mandatory resource.");
                    return CreateSubscriptionResult(resourceId, subscription.SubscriptionId, "subscribed", new SubscriptionProperties());
                }

                // - If the update supplies properties, apply them according to the update mode
                UpdateProperties(subscription, subscriptionUpdate.Properties, subscriptionUpdate.UpdateDataMode);

                // Same adaptor choice as in subscribe: the chain only when a resource was found,
                // the default adaptor's result otherwise.
                var subscriptionResult = resource != null
                    ? UnsubscribeWorkflow(this.RequestWrapper, resource, subscription)
                    : DefaultWorkflowAdaptor.CreateUnsubscribeResult(subscription);

                // Update the subscription status (and properties)
                var updateData = new SubscriptionUpdateData
                {
                    Status = subscriptionResult.Subscription.Status,
                    Properties = new SubscriptionProperties(ToDictionary(subscriptionResult.Subscription.Properties)),
                    Merge = IsMerge(subscriptionUpdate)
                };
                // SaveChanges is called only when the update reports Success; otherwise the
                // conflict body is returned without saving.
                switch (subscriptionsManager.UpdateSubscription(this.Username, resourceId, updateData))
                {
                    case OperationResult.Success:
                        subscriptionsManager.SaveChanges();
                        break;
                    case OperationResult.Missing:
                        return CreateConflictResponse(ConflictReasons.MissingSubscription);
                    default:
                        return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);
                }

                // Status and client properties come from the workflow result, so the client sees
                // whatever status the adaptor settled on.
                return CreateSubscriptionResult(
                    resourceId,
                    subscription.SubscriptionId,
                    subscriptionResult.Subscription.Status,
                    new SubscriptionProperties(ToDictionary(subscriptionResult.ClientProperties)));
            }
            catch (SubscriptionsDataConflictException ex)
            {
                // Data conflict indicates that the data store may be in an inconsistent state
                Tracer.WriteWarning("Data conflict attempting to unsubscribe from resource '{0}' : {1}", resourceId, ex);
                // Unlike the update handler, a store conflict here is reported with the general
                // data-store reason.
                SubscriptionLogger.LogDataConflictUnsubscribe(MessageType.Warning, resourceId, ex);

                return CreateConflictResponse(ConflictReasons.GeneralDataStoreConflict);
            }
        }

        /// <summary>
        /// Updates properties only: no workflow runs and the resource is not used. Status is not
        /// set on the update data, and the response reports the status read before the update.
        /// </summary>
        private ActionResult UpdateSubscriptionInternal(ISubscriptionsManager subscriptionsManager, string resourceId, SubscriptionUpdateDto subscriptionUpdate)
        {
            try
            {
                var subscription = subscriptionsManager.GetSubscription(this.Username, resourceId);
                if (subscription == null)
                {
                    return CreateConflictResponse(ConflictReasons.MissingSubscription);
                }

                // Merge follows the request's update mode, so Merge keeps stored keys the request
                // does not mention.
                var updateData = new SubscriptionUpdateData
                {
                    Properties = SubscriptionDataUtilities.ConvertToModel(subscriptionUpdate.Properties),
                    Merge = IsMerge(subscriptionUpdate)
                };
                switch (subscriptionsManager.UpdateSubscription(this.Username, resourceId, updateData))
                {
                    case OperationResult.Missing:
                        return CreateConflictResponse(ConflictReasons.MissingSubscription);
                    case OperationResult.Success:
                        subscriptionsManager.SaveChanges();
                        // The subscription's status is the one loaded at the start of this method,
                        // not re-read after saving.
                        return CreateSubscriptionResult(resourceId, subscription.SubscriptionId, subscription.Status);
                    default:
                        return CreateConflictResponse(ConflictReasons.ConflictingSubscriptionState);
                }
            }
            catch (SubscriptionsDataConflictException ex)
            {
                // Data conflict indicates that the data store may be in an inconsistent state
                Tracer.WriteWarning("Data conflict attempting to update properties for subscription to resource '{0}' : {1}", resourceId, ex);
                SubscriptionLogger.LogDataConflictUpdateSubscription(MessageType.Warning, resourceId, ex);

                // A store conflict here is reported to the client as a missing subscription, not
                // as a general data-store conflict.
                return CreateConflictResponse(ConflictReasons.MissingSubscription);
            }
        }

        private static SubscriptionResult SubscribeWorkflow(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription)
        {
            // Runs HandleSubscribe on each adaptor in turn and returns the first non-null result.
            return FirstWorkflowAdaptorNonNullResult<SubscriptionResult>(workflowAdaptor => workflowAdaptor.HandleSubscribe(request, resource, subscription));
        }

        /// <summary>
        ///     Handle unsubscribe by executing all of the configured workflow resource adaptors.
        /// </summary>
        private static SubscriptionResult UnsubscribeWorkflow(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription)
        {
            // Mirrors SubscribeWorkflow with HandleUnsubscribe.
            return FirstWorkflowAdaptorNonNullResult<SubscriptionResult>(workflowAdaptor => workflowAdaptor.HandleUnsubscribe(request, resource, subscription));
        }

        /// <summary>
        /// Handle subscription (Subscribe or Unsubscribe) by executing the first adaptor that returns non-null result.
        /// </summary>
        private static TResult FirstWorkflowAdaptorNonNullResult<TResult>(Func<IWorkflowAdaptor, TResult> workflowAdaptorFunction) where TResult : class
        {
            // Configured adaptors come first and a DefaultWorkflowAdaptor is appended last, so it
            // is consulted only if every configured adaptor returns null; if it also returns null
            // the method returns null.
            var workflowAdaptors = new List<IWorkflowAdaptor>();
            workflowAdaptors.AddRange(WorkflowUtilities.GetWorkflowAdaptors());
            workflowAdaptors.Add(new DefaultWorkflowAdaptor());

            foreach (var adaptor in workflowAdaptors)
            {
                // The first exception from any adaptor ends the loop; later adaptors are not
                // tried.
                try
                {
                    var subscriptionResult = workflowAdaptorFunction(adaptor);

                    if (subscriptionResult != null)
                    {
                        return subscriptionResult;
                    }
                }
                catch (WorkflowUnavailableException ex)
                {
                    // Unavailability is logged per adaptor name and rethrown; the action maps it
                    // to 503.
                    Tracer.WriteWarning("workflow engine unavailable for adaptor '{0}': {1}", adaptor.Name, ex);
                    DazzleResourcesLogger.LogWorkflowAdaptorUnavailable(adaptor.Name);
                    throw;
                }
                catch (WorkflowConflictException ex)
                {
                    // Suppress logging of exceptions that are from bad user input (client side errors)
                    Tracer.WriteInformation("Workflow conflict for adaptor '{0}': {1}", adaptor.Name, ex);
                    throw;
                }
                catch (WorkflowException ex)
                {
                    Tracer.WriteError("Exception thrown by adaptor '{0}': {1}", adaptor.Name, ex);
                    DazzleResourcesLogger.LogWorkflowAdaptorException(adaptor.Name, ex);

                    throw;
                }
                catch (Exception ex)
                {
                    Tracer.WriteError("workflow engine error: {0}", ex);
                    DazzleResourcesLogger.LogWorkflowAdaptorException(adaptor.Name, ex);

                    throw new WorkflowException(ex);
                }
            }

            return null;
        }

        /// <summary>
        /// A null property set becomes an empty dictionary, so callers can merge or wrap the result
        /// without null checks.
        /// </summary>
        private static Dictionary<string, List<string>> ToDictionary(SubscriptionProperties properties)
        {
            if (properties != null)
            {
                return properties.ToDictionary();
            }

            return new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Converts property DTOs to a key-to-values map. A repeated key keeps its last entry:
        /// [("a",["1"]),("a",["2"])] gives {"a":["2"]}. Null value lists become empty lists, and a
        /// null sequence gives an empty map.
        /// </summary>
        private static Dictionary<string, List<string>> ToDictionary(IEnumerable<SubscriptionPropertyDto> properties)
        {
            var result = new Dictionary<string, List<string>>();

            if (properties != null)
            {
                foreach (var property in properties)
                {
                    if (result.ContainsKey(property.PropertyKey))
                    {
                        result[property.PropertyKey] = property.Values ?? new List<string>();
                    }
                    else
                    {
                        result.Add(property.PropertyKey, property.Values ?? new List<string>());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Mutates the first dictionary in place: each incoming key replaces the whole list for
        /// that key rather than appending to it. Example: {a:[1], b:[2]} merged with {b:[3], c:[4]}
        /// becomes {a:[1], b:[3], c:[4]}.
        /// </summary>
        private static void MergeProperties(IDictionary<string, List<string>> initialProperties, IEnumerable<KeyValuePair<string, List<string>>> mergeProperties)
        {
            foreach (var mergeProperty in mergeProperties)
            {
                if (initialProperties.ContainsKey(mergeProperty.Key))
                {
                    initialProperties[mergeProperty.Key] = mergeProperty.Value;
                }
                else
                {
                    initialProperties.Add(mergeProperty.Key, mergeProperty.Value);
                }
            }
        }

        private static bool IsMerge(SubscriptionUpdateDto subscriptionUpdate)
        {
            // Any mode other than Merge, including TakeNew, yields false.
            return DataUpdateModeDto.Merge.Equals(subscriptionUpdate.UpdateDataMode);
        }

        /// <summary>
        ///     This method determines if a resource exists and is actually available to the subscribing user
        /// </summary>
        /// <param name="resourceId">
        /// The resource Id to check.
        /// </param>
        /// <returns>
        /// The resource found, or a suitable error response if the resource could not be looked up
        /// </returns>
        private SubscribeableResourceResult FindSubscribeableResource(string resourceId)
        {
            try
            {
                // A null result is traced here, not turned into an error; the caller answers
                // not-found when the wrapped resource is null.
                var findResourceResult = ResourceUtilities.FindResourceById(this.RequestWrapper, resourceId, false);
                if (findResourceResult == null)
                {
                    Tracer.WriteInformation("Failed to find resource with id: {0}", resourceId);
                }

                return new SubscribeableResourceResult(findResourceResult);
            }
            catch (FarmUnavailableException ex)
            {
                Tracer.WriteError("No farms available: {0}", ex);
                return new SubscribeableResourceResult(new HttpStatusActionResult(HttpStatusCode.ServiceUnavailable));
            }
        }

        /// <summary>
        /// Conflict responses always carry a property list, empty when none is given, with the
        /// conflict content type the action declares it can return.
        /// </summary>
        private static ActionResult CreateConflictResponse(string reason)
        {
            return CreateConflictResponse(reason, new List<SubscriptionPropertyDto>());
        }

        private static ActionResult CreateConflictResponse(string reason, List<SubscriptionPropertyDto> properties)
        {
            return new XmlResult
            {
                Data = new SubscriptionConflictDto
                {
                    Reason = reason,
                    Properties = properties,
                },
                ContentType = "application/vnd.obrotro.subscriptionconflict+xml"
            };
        }

        /// <summary>
        ///     Gets the user data required for subscriptions from the current claims principal.
        /// </summary>
        private UserData GenerateCanonicalUserString()
        {
            // The user data comes from the current claims principal through the located provider;
            // missing user data or an empty user id both end the request with 403.
            var userStringProvider = ServiceLocation.GetInstance<IUserStringProvider>();
            var userData = userStringProvider.GetUserData(this.ClaimsPrincipal);

            var userName = userData?.UserId;

            if (string.IsNullOrEmpty(userName))
            {
                Tracer.WriteError("Unable to calculate user string required for subscriptions");
                DazzleResourcesLogger.LogFailedToGenerateUserString();

                throw new ControllerActionException(HttpStatus(HttpStatusCode.Forbidden));
            }

            return userData;
        }

        /// <summary>
        /// A new manager is created per call; the action disposes it with a using block.
        /// </summary>
        private static ISubscriptionsManager GetSubscriptionsManager()
        {
            var subscriptionsManagerFactory = ServiceLocation.GetInstance<ISubscriptionsManagerFactory>();
            return subscriptionsManagerFactory.Create();
        }

        /// <summary>
        /// Sends an empty property set, so the response still carries a property list.
        /// </summary>
        private static ActionResult CreateSubscriptionResult(string resourceId, string subscriptionId, string status)
        {
            return CreateSubscriptionResult(resourceId, subscriptionId, status, new SubscriptionProperties());
        }

        private static ActionResult CreateSubscriptionResult(string resourceId, string subscriptionId, string status, SubscriptionProperties properties)
        {
            // The status string is converted to its DTO form, and the property list is taken from
            // the converted properties.
            var subscriptionResultDto = new SubscriptionResultDto
            {
                ResourceId = resourceId,
                SubscriptionId = subscriptionId,
                Status = SubscriptionDataUtilities.ConvertStatusStringToDto(status),
                Properties = SubscriptionDataUtilities.ConvertToDto(properties).Properties,
            };

            return Xml(subscriptionResultDto, "application/vnd.obrotro.subscriptionresult+xml", null);
        }

        /// <summary>
        /// Carries the outcome of the resource lookup to the action: either a resource (possibly
        /// null when none was found) or an ActionResult to return at once, which the action checks
        /// first.
        /// </summary>
        public class SubscribeableResourceResult {

            public SubscribeableResourceResult(ActionResult actionResult)
            {
                this.ActionResult = actionResult;
            }

            public SubscribeableResourceResult(ResourceWrapper resourceWrapper)
            {
                this.ResourceWrapper = resourceWrapper;
            }

            public SubscribeableResourceResult(ResourceWrapper resourceWrapper, ActionResult actionResult)
            {
                this.ResourceWrapper = resourceWrapper;
                this.ActionResult = actionResult;
            }

            public ResourceWrapper ResourceWrapper{get;private set;}
            public ActionResult ActionResult{get;set;}
        }
    }
}
