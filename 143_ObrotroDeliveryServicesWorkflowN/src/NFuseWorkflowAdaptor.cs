/*
 * Lets a resource's own workflow decide subscribe and unsubscribe requests, and feeds the
 * workflow's current states back into stored subscriptions. HandlesResource and IsForWorkflow
 * accept a resource only when it carries the WFS keyword and its workflow reports support.
 * DoSubscribe calls the workflow and parks its question, redirect URL, status message and id on
 * the shared WorkflowContext, and it may stop with a conflict that asks for a reason.
 * SubscribeExecuted later reads those same context fields to shape the result sent to the client.
 * The two update methods fetch states from the workflow and let SubscriptionUpdater persist status
 * changes, replacing entries in the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Workflow.Abstractions;
using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using Obrotro.DeliveryServices.ResourcesCommon;

namespace Obrotro.DeliveryServices.Workflow.NFuse
{
    public class NFuseWorkflowAdaptor : WorkflowAdaptorBase, IWorkflowInlineUpdate
    {
        /// <summary>
        /// Resource keyword that marks a resource as having a workflow; without it HandlesResource
        /// returns false before the workflow is fetched.
        /// </summary>
        public const string WorkflowEnabled = "WFS";
        /// <summary>
        /// Resource keyword that makes DoSubscribe report 'subscribed' at once instead of
        /// 'pending'.
        /// </summary>
        public const string WorkflowImmediate = "WFI";

        /// <summary>
        /// Property key under which the workflow question goes back to the client inside a
        /// WorkflowConflictException.
        /// </summary>
        public const string SubscriptionFormText = "SubscriptionQuestionText";
        /// <summary>
        /// Client property key for the workflow's redirect URL, which SubscribeExecuted adds.
        /// </summary>
        public const string SubscriptionRedirectUrl = "SubscriptionQuestionUrl";
        /// <summary>
        /// Subscription property holding the user's answer; DoSubscribe passes its first value to
        /// the workflow, and SubscribeExecuted removes it afterwards.
        /// </summary>
        public const string SubscriptionReason = "SubscriptionReasonText";
        /// <summary>
        /// Key for the workflow status message; SubscribeExecuted sets it on client properties, and
        /// SubscriptionUpdater rewrites it on every update.
        /// </summary>
        public const string SubscriptionResponseReason = "SubscriptionResponseReason";

        public const string InlineWorkflowId = "WorkflowSubscriptionId";

        /// <summary>
        /// Conflict reason raised when the workflow asks a question and the subscription has no
        /// answer yet.
        /// </summary>
        public const string MissingSubscriptionReasonAnswerConflictReason = "MissingSubscriptionReasonAnswer";

        /// <summary>
        /// Name and Priority are copied into the base properties, and the whole configuration is
        /// kept for trace and log messages.
        /// </summary>
        public NFuseWorkflowAdaptor(NFuseWorkflowAdaptorConfiguration workflowAdaptorConfig)
        {
            if (workflowAdaptorConfig == null)
            {
                throw new ArgumentNullException(nameof(workflowAdaptorConfig));
            }

            this.Name = workflowAdaptorConfig.Name;
            this.Priority = workflowAdaptorConfig.Priority;
            this.Configuration = workflowAdaptorConfig;
        }

        public NFuseWorkflowAdaptorConfiguration Configuration { get; private set; }

        /// <summary>
        /// Checks the keyword first, so a resource without it never has GetWorkflow called; a null
        /// resource or a null workflow also gives false.
        /// </summary>
        public override bool HandlesResource(ResourceWrapper resource)
        {
            if (resource == null || !resource.Resource.HasKeyword(WorkflowEnabled))
            {
                return false;
            }

            IMPSResourceWorkflow mpsResourceWorkflow = resource.Resource.GetWorkflow();

            return mpsResourceWorkflow != null && mpsResourceWorkflow.IsWorkflowSupported();
        }

        /// <summary>
        /// Delegates to HandlesResource and traces only on acceptance; context.Subscription is read
        /// only in that branch.
        /// </summary>
        public override bool IsForWorkflow(WorkflowContext context)
        {
            var result = this.HandlesResource(context.Resource);

            if (result)
            {
                TraceHelper.Tracer.WriteVerbose(
                    "NFuseFWorkflowAdaptor: '{0}' accepted subscription '{1}'",
                    this.Configuration.Name,
                    context.Subscription.SubscriptionId);
            }

            return result;
        }

        /// <summary>
        /// The workflow is called before the form check, so the question it returns decides whether
        /// HandleWorkflowForm throws. Any failure in the call is logged and replaced by
        /// WorkflowUnavailableException, which does not carry the original exception.
        /// </summary>
        public override SubscriptionResult DoSubscribe(WorkflowContext context)
        {
            // The user's answer, or null when the subscription has no properties or no value under
            // the reason key.
            var subscriptionReason = this.GetFirstPropertyValue(context.Subscription.Properties, SubscriptionReason);

            try
            {
                IMPSResourceWorkflow mpsResourceWorkflow = context.Resource.Resource.GetWorkflow();

                var response = mpsResourceWorkflow.PerformSubscriptionAction(context.Request.Context, SubscriptionAction.Subscribe, subscriptionReason);

                // These context fields are handed to SubscribeExecuted, which runs later on the
                // same context.
                context.WorkflowQuestion = response.WorkflowQuestion;
                context.WorkflowQuestionUrl = response.WorkflowQuestionUrl;
                context.SubscriptionStatusMessage = response.StatusMessage;

                context.WorkflowSubscriptionId = response.SubscriptionId;
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteWarning(
                    "DoSubscribe: workflow for {0} not available when attempting subscribe for '{1}': {2}",
                    this.Configuration.Name,
                    context.Subscription.SubscriptionId,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
                throw new WorkflowUnavailableException();
            }

            // Runs outside the try, so its WorkflowConflictException reaches the caller instead of
            // becoming WorkflowUnavailableException.
            HandleWorkflowForm(context);

            // Example: a resource with keywords WFS and WFI ends as 'subscribed'; with only WFS it
            // stays 'pending'.
            var resultStatus = "pending";
            if (context.Resource.Keywords.Contains(WorkflowImmediate))
            {
                TraceHelper.Tracer.WriteVerbose(
                    "DoSubscribe: '{0}' setting status to subscribed immediately for resource '{1}'",
                    this.Configuration.Name,
                    context.Resource.Id);
                resultStatus = "subscribed";
            }

            return CreateSuccessSubscriptionResult(resultStatus, context.Subscription);
        }

        /// <summary>
        /// Returns only the first value of a multi-valued property; a null property set or a
        /// missing list gives null.
        /// </summary>
        private string GetFirstPropertyValue(SubscriptionProperties properties, string name)
        {
            if (properties == null)
            {
                return null;
            }

            var propertyList = properties.GetValue(name);

            return propertyList?.FirstOrDefault();
        }

        /// <summary>
        /// Turns the context fields set in DoSubscribe into client properties and skips a URL or
        /// message that is blank or whitespace only. The answer property is stripped from the
        /// stored subscription whenever the workflow returned an id or a question.
        /// </summary>
        public override SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result)
        {
            if (context.WorkflowQuestionUrl != null && context.WorkflowQuestionUrl.Trim() != string.Empty)
            {
                TraceHelper.Tracer.WriteVerbose("SubscribeExecuted: '{0}' returning redirect url", this.Configuration.Name);
                result.ClientProperties.AddProperty(SubscriptionRedirectUrl, context.WorkflowQuestionUrl);
            }

            if (context.SubscriptionStatusMessage != null && context.SubscriptionStatusMessage.Trim() != string.Empty)
            {
                result.ClientProperties.AddProperty(SubscriptionResponseReason, context.SubscriptionStatusMessage);
            }

            if (IsNotNullOrWhitespace(context.WorkflowSubscriptionId))
            {
                result.Subscription.Properties.RemoveProperty(SubscriptionReason);
            }

            if (IsNotNullOrWhitespace(context.WorkflowQuestion))
            {
                result.Subscription.Properties.RemoveProperty(SubscriptionReason);
            }

            return result;
        }

        /// <summary>
        /// Throws only when the workflow asked a question and the subscription carries no reason
        /// property. The question goes back under SubscriptionFormText so the client can ask it and
        /// resubmit with an answer. Once the property is present, the method returns without
        /// looking at its value.
        /// </summary>
        private void HandleWorkflowForm(WorkflowContext context)
        {
            if (IsNotNullOrWhitespace(context.WorkflowQuestion))
            {
                TraceHelper.Tracer.WriteVerbose("SubscribeExecuting: '{0}' requires form question", this.Configuration.Name);

                if (context.Subscription.Properties.HasProperty(SubscriptionReason) == false)
                {
                    TraceHelper.Tracer.WriteVerbose("SubscribeExecuting: '{0}' form input missing, send question", this.Configuration.Name);

                    var properties = new Dictionary<string, List<string>>
                    {
                        {NFuseWorkflowAdaptor.SubscriptionFormText, new List<string>{context.WorkflowQuestion}},
                    };

                    var conflictException = new WorkflowConflictException()
                    {
                        Reason = NFuseWorkflowAdaptor.MissingSubscriptionReasonAnswerConflictReason,
                        Properties = new SubscriptionProperties(properties),
                    };

                    throw conflictException;
                }
            }
        }

        /// <summary>
        /// Example: null, empty and '   ' give false; ' x ' gives true.
        /// </summary>
        private static bool IsNotNullOrWhitespace(string stringValue)
        {
            return stringValue != null && stringValue.Trim() != string.Empty;
        }

        /// <summary>
        /// Passes no reason to the workflow and does not read its response. Success yields status
        /// 'unsubscribed'; any failure is logged and becomes WorkflowUnavailableException.
        /// </summary>
        public override SubscriptionResult DoUnsubscribe(WorkflowContext context)
        {
            try
            {
                IMPSResourceWorkflow mpsResourceWorkflow = context.Resource.Resource.GetWorkflow();

                var response = mpsResourceWorkflow.PerformSubscriptionAction(context.Request.Context, SubscriptionAction.Unsubscribe, null);

                return CreateSuccessSubscriptionResult("unsubscribed", context.Subscription);
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteWarning(
                    "DoSubscribe: workflow for {0} not available when attempting unsubscribe for '{1}': {2}",
                    this.Configuration.Name,
                    context.Subscription.SubscriptionId,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
                throw new WorkflowUnavailableException();
            }
        }

        /// <summary>
        /// Sets the status on the passed subscription object itself before wrapping it, so the
        /// context's subscription carries the new status too.
        /// </summary>
        private static SubscriptionResult CreateSuccessSubscriptionResult(string status, SubscriptionInfo subscription)
        {
            subscription.Status = status;
            return new SubscriptionResult(subscription, new SubscriptionProperties());
        }

        /// <summary>
        /// Updates a single resource. Empty input returns before the request check, so a null
        /// request is rejected only when there is something to update. Every exception inside the
        /// try, including a WorkflowConflictException from SubscriptionUpdater.Update, is logged
        /// and swallowed, leaving the list unchanged.
        /// </summary>
        public void UpdateSubscriptionState(
            IRequestWrapper request,
            ResourceWrapper resource,
            List<SubscriptionInfo> subscriptionInfo)
        {
            if (resource == null || CollectionUtils.IsNullOrEmpty(subscriptionInfo))
            {
                return;
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // Checked after argument validation; when the subscriptions manager is disabled,
            // nothing is fetched from the workflow.
            if (SubscriptionUpdater.Enabled == false)
            {
                return;
            }

            try
            {
                TraceHelper.Tracer.WriteInformation(
                    "UpdateSubscriptionState: Workflow for {0} getting update status for resource '{1}'",
                    this.Configuration.Name,
                    resource.Id);

                IMPSResourceWorkflow mpsResourceWorkflow = resource.Resource.GetWorkflow();

                SubscriptionState subscriptionStatus = mpsResourceWorkflow.GetSubscriptionState(request.Context);

                // Only the first subscription whose ResourceId equals the resource id is
                // considered; any later matches are left as they are.
                var existingSubscription = subscriptionInfo.FirstOrDefault(sub => sub.ResourceId.Equals(resource.Id));
                if (existingSubscription != null)
                {
                    var nfuseUpdateResult = SubscriptionUpdater.Update(
                        existingSubscription,
                        subscriptionStatus);

                    if (nfuseUpdateResult.SubscriptionUpdateResult == SubscriptionUpdateResult.Updated)
                    {
                        var subscriptionIndex = subscriptionInfo.IndexOf(existingSubscription);
                        // Replaced in place so the caller's list reflects the new status; NoChange
                        // and UpdateFailed leave the entry as is.
                        subscriptionInfo[subscriptionIndex] = nfuseUpdateResult.UpdatedSubscription;
                    }
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError(
                    "UpdateSubscriptionState: workflow for {0} not available when attempting status update for resource '{1}': {2} Resources",
                    this.Configuration.Name,
                    resource.Id,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
            }
        }

        /// <summary>
        /// Batch form: resources are grouped by source name, so GetSubscriptionStates is called
        /// once per source using that source's first resource. Each returned state is then matched
        /// back to a resource by its id at source. Any exception ends the whole loop, so sources
        /// after a failing one are not updated.
        /// </summary>
        public void UpdateSubscriptionStates(
            IRequestWrapper request,
            List<ResourceWrapper> resources,
            List<SubscriptionInfo> subscriptions)
        {
            if (CollectionUtils.IsNullOrEmpty(resources) || CollectionUtils.IsNullOrEmpty(subscriptions))
            {
                return;
            }

            if (SubscriptionUpdater.Enabled == false)
            {
                return;
            }

            try
            {
                // Example: resources from sources A, A and B give two workflow calls, one for A
                // and one for B.
                var farms = resources.Select(res => res.Resource.GetNameOfSource()).Distinct().ToList();

                foreach (var farm in farms)
                {
                    var resource = resources.FirstOrDefault(res => res.Resource.GetNameOfSource().Equals(farm, StringComparison.CurrentCultureIgnoreCase));

                    if (resource != null)
                    {
                        // Thrown inside the try, so the catch below logs it and it does not reach
                        // the caller.
                        if (request.Context == null)
                        {
                            throw new ArgumentOutOfRangeException(nameof(request));
                        }

                        var mpsResourceWorkflow = resource.Resource.GetWorkflow();

                        var subscriptonStatus = mpsResourceWorkflow.GetSubscriptionStates(request.Context);
                        foreach (var subscriptionState in subscriptonStatus)
                        {
                            {
                                // The state's InName is compared with each resource's id at
                                // source, ignoring case; a state with no matching resource is
                                // skipped.
                                var resourseForSubscriptionState = resources.FirstOrDefault(res => res.Resource.GetIdAtSource().Equals(subscriptionState.InName,
                                                                              StringComparison.OrdinalIgnoreCase));
                                if (resourseForSubscriptionState != null)
                                {
                                    var existingSubscription =
                                        subscriptions.FirstOrDefault(
                                            sub => sub.ResourceId.Equals(resourseForSubscriptionState.Id));
                                    if (existingSubscription != null)
                                    {
                                        var nfuseUpdateResult = SubscriptionUpdater.Update(
                                            existingSubscription,
                                            subscriptionState);

                                        if (nfuseUpdateResult.SubscriptionUpdateResult == SubscriptionUpdateResult.Updated)
                                        {
                                            // Same in-place replacement as the single-resource
                                            // method; NoChange and UpdateFailed leave the entry
                                            // untouched.
                                            var subscriptionIndex = subscriptions.IndexOf(existingSubscription);
                                            subscriptions[subscriptionIndex] = nfuseUpdateResult.UpdatedSubscription;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceHelper.Tracer.WriteError(
                    "UpdateSubscriptionStates: workflow for {0} not available when attempting status update for '{1}' resources : {2}",
                    this.Configuration.Name,
                    resources.Count,
                    ex);
                LogHelper.WorkflowUnavailableWarning(this.Configuration.Name, ex);
            }
        }
    }
}
