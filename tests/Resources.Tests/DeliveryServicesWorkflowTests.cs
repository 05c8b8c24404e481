using System;
using System.Collections.Generic;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using Obrotro.DeliveryServices.Workflow.Abstractions;
using Xunit;

namespace Resources.Tests.DeliveryServicesWorkflow
{
    /// <summary>
    /// Part 079 (Obrotro.DeliveryServices.Workflow): the adaptor base that runs a workflow's
    /// subscribe and unsubscribe hooks.
    /// </summary>
    public class WorkflowAdaptorBaseTests
    {
        private sealed class TestRequest : IRequestWrapper
        {
            public Context Context => null;
            public bool IsSmartcard => false;
            public IProvider Engine => null;
            public List<string> GetAggregationFarmNames(string aggregationGroup) => new List<string>();
            public List<string> GetAggregationPrimaryFarmNames(string aggregationGroup) => new List<string>();
            public bool IsPassthrough => false;
            public string RADESessionUrl => null;
        }

        /// <summary>Handles every resource, records its hooks and wraps the result in SubscribeExecuted.</summary>
        private sealed class RecordingAdaptor : WorkflowAdaptorBase
        {
            public readonly List<string> Steps = new List<string>();
            public override bool HandlesResource(ResourceWrapper resource) => true;
            public override void SubscribeExecuting(WorkflowContext context) { Steps.Add("executing"); context.WorkflowSubscriptionId = "wf1"; }
            public override SubscriptionResult DoSubscribe(WorkflowContext context) { Steps.Add("do:" + context.WorkflowSubscriptionId); return DefaultWorkflowAdaptor.CreateSubscribeResult(context.Subscription); }
            public override SubscriptionResult SubscribeExecuted(WorkflowContext context, SubscriptionResult result) { Steps.Add("executed:" + result.Subscription.Status); return new SubscriptionResult(result.Subscription, new SubscriptionProperties()); }
            public override void UnsubscribeExecuting(WorkflowContext context) { Steps.Add("executing"); context.WorkflowSubscriptionId = "wf1"; }
            public override SubscriptionResult DoUnsubscribe(WorkflowContext context) { Steps.Add("do:" + context.WorkflowSubscriptionId); return DefaultWorkflowAdaptor.CreateUnsubscribeResult(context.Subscription); }
            public override SubscriptionResult UnsubscribeExecuted(WorkflowContext context, SubscriptionResult result) { Steps.Add("executed:" + result.Subscription.Status); return new SubscriptionResult(result.Subscription, new SubscriptionProperties()); }
        }

        private static ResourceWrapper Resource()
        {
            var resource = new ResourceImpl();
            resource.SetId("Farm1.Calc");
            resource.SetNameOfSource("Farm1");
            return new ResourceWrapper(resource);
        }

        private static readonly SubscriptionInfo Subscription = new SubscriptionInfo { SubscriptionId = "s1", ResourceId = "Farm1.Calc", Status = "pending", Properties = new SubscriptionProperties() };

        [Theory]
        [InlineData(true, "subscribed")]
        [InlineData(false, "unsubscribed")]
        public void HandledResourceRunsTheHooksInOrderOnOneContextAndReturnsTheExecutedResult(bool subscribe, string status)
        {
            var adaptor = new RecordingAdaptor();

            SubscriptionResult result = subscribe
                ? adaptor.HandleSubscribe(new TestRequest(), Resource(), Subscription)
                : adaptor.HandleUnsubscribe(new TestRequest(), Resource(), Subscription);

            Assert.Equal(new[] { "executing", "do:wf1", "executed:" + status }, adaptor.Steps);
            Assert.Equal(status, result.Subscription.Status);
        }

        [Fact]
        public void UnhandledResourceGivesNullAndMissingArgumentsThrow()
        {
            IWorkflowAdaptor adaptor = new WorkflowAdaptorBase();

            Assert.Equal("_", adaptor.Name);
            Assert.Null(adaptor.HandleSubscribe(new TestRequest(), Resource(), Subscription));
            Assert.Null(adaptor.HandleUnsubscribe(new TestRequest(), Resource(), Subscription));
            Assert.False(new RecordingAdaptor().IsForWorkflow(new WorkflowContext()));
            Assert.Equal("request", Assert.Throws<ArgumentNullException>(() => adaptor.HandleSubscribe(null, Resource(), Subscription)).ParamName);
            Assert.Equal("resource", Assert.Throws<ArgumentNullException>(() => adaptor.HandleUnsubscribe(new TestRequest(), null, Subscription)).ParamName);
            Assert.Equal("subscription", Assert.Throws<ArgumentNullException>(() => adaptor.HandleSubscribe(new TestRequest(), Resource(), null)).ParamName);
        }
    }
}
