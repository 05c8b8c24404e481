/*
 * Defines the outcome values for a subscription update, a context object that carries one
 * request's data, and a base adaptor that runs subscribe and unsubscribe as fixed pipelines.
 * HandleSubscribe and HandleUnsubscribe check their arguments and build a new WorkflowContext for
 * each call. They then ask IsForWorkflow whether this adaptor takes the resource. If it does, they
 * call the Executing hook, the Do step and the Executed hook, in that order, on that same context.
 * Derived classes override HandlesResource and the hooks, and the base versions do nothing or pass
 * values through.
 */
using System;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Workflow.Abstractions;

namespace Obrotro.DeliveryServices.Workflow
{
    public enum SubscriptionUpdateResult
    {
        Updated,
        UpdateFailed,
        TransitionDisallowed,
        SubscriptionNotFound,
        SecurityDataMismatch,
        NoChange
    }
}

namespace Obrotro.DeliveryServices.Workflow.Abstractions
{
    /// <summary>
    /// The same instance goes to every hook of one Handle call, so a hook can set these public
    /// fields for the steps after it.
    /// </summary>
    public class WorkflowContext
    {
        public IRequestWrapper Request { get; set; }
        public ResourceWrapper Resource { get; set; }
        public SubscriptionInfo Subscription;
        public string WorkflowQuestion;
        public string WorkflowQuestionUrl;
        public string SubscriptionStatusMessage;
        public string WorkflowSubscriptionId;
    }

    public interface IWorkflowExecutor
    {
        bool IsForWorkflow(WorkflowContext context);

        void SubscribeExecuting(WorkflowContext context);

        SubscriptionResult DoSubscribe(WorkflowContext context);

        SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result);

        void UnsubscribeExecuting(WorkflowContext context);

        SubscriptionResult DoUnsubscribe(WorkflowContext context);

        SubscriptionResult UnsubscribeExecuted(WorkflowContext context, SubscriptionResult result);
    }

    /// <summary>
    /// Name starts as "_" and Priority as 0; derived classes change them through the protected
    /// setters.
    /// </summary>
    public class WorkflowAdaptorBase : IWorkflowAdaptor, IWorkflowExecutor
    {
        public WorkflowAdaptorBase()
        {
            Name = "_";
        }

        public string Name { get; protected set; }

        public int Priority { get; protected set; }

        public SubscriptionResult HandleSubscribe(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription)
        {
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            WorkflowContext c = new WorkflowContext
            {
                Request = request,
                Resource = resource,
                Subscription = subscription
            };

            // A null return here means the adaptor declines the resource, and no hook runs;
            // callers cannot tell this apart from a Do step that itself returns null.
            if (!IsForWorkflow(c))
            {
                return null;
            }
            
            SubscribeExecuting(c);

            SubscriptionResult result = DoSubscribe(c);

            // Whatever SubscribeExecuted returns replaces DoSubscribe's result, so a derived class
            // can adjust or swap the outcome after the work is done.
            return SubscribeExecuted(c, result);
        }

        /// <summary>
        /// Follows the same order as HandleSubscribe: argument checks, then IsForWorkflow, then
        /// UnsubscribeExecuting, DoUnsubscribe and UnsubscribeExecuted.
        /// </summary>
        public SubscriptionResult HandleUnsubscribe(IRequestWrapper request, ResourceWrapper resource, SubscriptionInfo subscription)
        {

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            if (resource == null)
            {
                throw new ArgumentNullException("resource");
            }

            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            WorkflowContext c = new WorkflowContext
            {
                Request = request,
                Resource = resource,
                Subscription = subscription
            };

            if (!IsForWorkflow(c))
            {
                return null;
            }

            UnsubscribeExecuting(c);

            SubscriptionResult result = DoUnsubscribe(c);

            return UnsubscribeExecuted(c, result);
        }

        /// <summary>
        /// Determines whether the resource is handled by this workflow. Derived classes should override
        /// this.
        /// </summary>
        public virtual bool HandlesResource(ResourceWrapper resource)
        {
            return false;
        }

        public virtual bool IsForWorkflow(WorkflowContext context)
        {
            // A null context or resource yields false instead of throwing. Because HandlesResource
            // returns false unless overridden, the base class declines every resource.
            return context != null && context.Resource != null && HandlesResource(context.Resource);
        }

        public virtual void SubscribeExecuting(WorkflowContext context)
        {
            return;
        }

        /// <summary>
        /// By default no subscription work is done and null flows into SubscribeExecuted.
        /// </summary>
        public virtual SubscriptionResult DoSubscribe(WorkflowContext context)
        {
            return null;
        }

        public virtual SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result)
        {
            return result;
        }

        public virtual void UnsubscribeExecuting(WorkflowContext context)
        {
            return;
        }

        public virtual SubscriptionResult DoUnsubscribe(WorkflowContext context)
        {
            return null;
        }

        /// <summary>
        /// The default passes DoUnsubscribe's result back unchanged, so HandleUnsubscribe returns
        /// exactly what the Do step produced.
        /// </summary>
        public virtual SubscriptionResult UnsubscribeExecuted(WorkflowContext context, SubscriptionResult result)
        {
            return result;
        }
    }
}
