using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using Castle.MicroKernel.Registration;
using com.obrotro.wing.core;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.types;
using InternalAPI.MPSSourceApi;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Workflow;
using Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors;
using ServiceLocation = Obrotro.DeliveryServices.ServiceLocator.ServiceLocation;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Workflow.NFuse;
using Obrotro.DeliveryServices.Workflow.NFuse.Configuration;
using Xunit;
using NFuseSection = Obrotro.DeliveryServices.Workflow.NFuse.Configuration.NFuseWorkflowSection;

namespace Resources.Tests.DeliveryServicesWorkflowNFuse
{
    /// <summary>
    /// Part 143 (Obrotro.DeliveryServices.Workflow.NFuse): the startup module that registers the configured
    /// adaptors, and the adaptor that routes subscriptions through the farm's workflow and stores its states.
    /// </summary>
    [Collection("NFuseWorkflow")]
    public sealed class NFuseWorkflowTests : IDisposable
    {
        private sealed class Request : IRequestWrapper
        {
            public Context Context { get; set; }
            public bool IsSmartcard => false;
            public IProvider Engine => null;
            public List<string> GetAggregationFarmNames(string aggregationGroup) => new List<string>();
            public List<string> GetAggregationPrimaryFarmNames(string aggregationGroup) => new List<string>();
            public bool IsPassthrough => false;
            public string RADESessionUrl => null;
        }

        /// <summary>The farm's workflow: answers with the response and states it is given, or throws.</summary>
        private sealed class FarmWorkflow : IMPSResourceWorkflow
        {
            public SubscriptionEventResponse Response = new SubscriptionEventResponse();
            public List<SubscriptionState> States = new List<SubscriptionState>();
            public readonly List<string> Calls = new List<string>();
            public bool Fail;
            public SubscriptionEventResponse PerformSubscriptionAction(Context env, SubscriptionAction action, string answer = null)
            {
                Calls.Add(action + ":" + answer);
                if (Fail) throw new InvalidOperationException("farm down");
                return Response;
            }
            public SubscriptionState GetSubscriptionState(Context env) => States[0];
            public List<SubscriptionState> GetSubscriptionStates(Context env) => States;
            public bool IsWorkflowSupported() => true;
        }

        /// <summary>The local subscription store: records updates and answers with the given result.</summary>
        private sealed class Store : ISubscriptionsManagerFactory, ISubscriptionsManager
        {
            public OperationResult Result = OperationResult.Success;
            public readonly List<string> Calls = new List<string>();
            public ISubscriptionsManager Create() => this;
            public bool Enabled => true;
            public void SaveChanges() => Calls.Add("save");
            public OperationResult UpdateSubscription(string subscriptionId, SubscriptionUpdateData updateData)
            {
                Calls.Add(subscriptionId + ":" + updateData.Status + ":" + updateData.Properties.GetValue(NFuseWorkflowAdaptor.SubscriptionResponseReason).Single());
                return Result;
            }
            public List<SubscriptionInfo> GetSubscriptions(UserData userData) => throw new NotSupportedException();
            public List<SubscriptionInfo> GetSubscriptions(IEnumerable<string> subscriptionIds) => throw new NotSupportedException();
            public SubscriptionInfo GetSubscription(UserData userData, string resourceId) => throw new NotSupportedException();
            public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties) => throw new NotSupportedException();
            public OperationResult RemoveSubscription(UserData userData, string resourceId) => throw new NotSupportedException();
            public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData) => throw new NotSupportedException();
            public bool IsReadOnly => false;
            public bool SupportsBulkFetch => false;
            public void Dispose() { }
        }

        private static readonly Store SubscriptionStore = new Store();
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-nfuse-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly FarmWorkflow farm = new FarmWorkflow();
        private readonly NFuseWorkflowAdaptor adaptor;

        public NFuseWorkflowTests()
        {
            File.WriteAllText(file,
                "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\"><sectionGroup name=\"workflow\">" +
                "<section name=\"nfuseWorkflowAdaptors\" type=\"" + typeof(NFuseSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></sectionGroup></configSections><obrotro.deliveryservices><workflow><nfuseWorkflowAdaptors>" +
                "<add name=\"Farm1\" priority=\"2\" /><add name=\"Farm2\" />" +
                "</nfuseWorkflowAdaptors></workflow></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            // A new container for each test: other tests register their own subscriptions managers.
            typeof(WindsorServiceLocatorInitializer).GetField("locator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, new Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocator());
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<ISubscriptionsManagerFactory>().Instance(SubscriptionStore));
            SubscriptionStore.Calls.Clear();
            SubscriptionStore.Result = OperationResult.Success;
            adaptor = (NFuseWorkflowAdaptor)new NFuseWorkflowConfigurationParser().CreateAdaptors().First();
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        private ResourceWrapper Resource(string id, params string[] keywords)
        {
            var resource = new ResourceImpl();
            resource.SetId(id);
            resource.SetNameOfSource("Farm1");
            resource.SetIdAtSource("Calc");
            resource.SetKeywords(keywords);
            resource.SetWorkflow(farm);
            return new ResourceWrapper(resource);
        }

        private static SubscriptionInfo Subscription(string status, string reason = null)
        {
            var properties = new SubscriptionProperties();
            if (reason != null) properties.AddProperty(NFuseWorkflowAdaptor.SubscriptionReason, reason);
            return new SubscriptionInfo { SubscriptionId = "s1", ResourceId = "Farm1.Calc", Status = status, Properties = properties };
        }

        [Fact]
        public void StartupModuleRegistersTheConfiguredAdaptorsForTheStoreAndABadSectionFails()
        {
            new NFuseWorkflowStartupModule().RegisterComponents();

            var adaptors = ServiceLocation.GetAllInstances<IWorkflowAdaptorCollection>().SelectMany(collection => collection).ToList();

            Assert.Equal(new[] { "Farm1:2", "Farm2:0" }, adaptors.Select(a => a.Name + ":" + a.Priority));
            Assert.All(adaptors, a => Assert.IsType<NFuseWorkflowAdaptor>(a));
            Assert.Throws<ConfigurationErrorsException>(() => new NFuseWorkflowConfigurationParser().CreateAdaptorsFromSection("obrotro.deliveryservices/workflow/missing"));
        }

        [Fact]
        public void SubscribeSendsTheReasonToTheFarmAndKeepsItOnlyUntilTheFarmIssuesAnId()
        {
            farm.Response = new SubscriptionEventResponse { SubscriptionId = "wf1", StatusMessage = "Awaiting approval" };

            var pending = adaptor.HandleSubscribe(new Request(), Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled), Subscription("unsubscribed", "need it"));
            var immediate = adaptor.HandleSubscribe(new Request(), Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled, NFuseWorkflowAdaptor.WorkflowImmediate), Subscription("unsubscribed"));
            var unsubscribed = adaptor.HandleUnsubscribe(new Request(), Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled), Subscription("subscribed"));

            Assert.Equal(new[] { "Subscribe:need it", "Subscribe:", "Unsubscribe:" }, farm.Calls);
            Assert.Equal("pending", pending.Subscription.Status);
            Assert.False(pending.Subscription.Properties.HasProperty(NFuseWorkflowAdaptor.SubscriptionReason));
            Assert.Equal("Awaiting approval", pending.ClientProperties.GetValue(NFuseWorkflowAdaptor.SubscriptionResponseReason).Single());
            Assert.Equal("subscribed", immediate.Subscription.Status);
            Assert.Equal("unsubscribed", unsubscribed.Subscription.Status);
        }

        [Fact]
        public void FarmQuestionWithoutAnAnswerIsAConflictAndAFailingFarmIsUnavailable()
        {
            farm.Response = new SubscriptionEventResponse { WorkflowQuestion = "Why?" };

            var conflict = Assert.Throws<WorkflowConflictException>(() => adaptor.HandleSubscribe(new Request(), Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled), Subscription("unsubscribed")));
            Assert.Equal(NFuseWorkflowAdaptor.MissingSubscriptionReasonAnswerConflictReason, conflict.Reason);
            Assert.Equal("Why?", conflict.Properties.GetValue(NFuseWorkflowAdaptor.SubscriptionFormText).Single());

            farm.Fail = true;
            Assert.Throws<WorkflowUnavailableException>(() => adaptor.HandleUnsubscribe(new Request(), Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled), Subscription("subscribed")));
            Assert.Null(adaptor.HandleSubscribe(new Request(), Resource("Farm1.Calc"), Subscription("unsubscribed")));
            Assert.Equal(2, farm.Calls.Count);
        }

        [Fact]
        public void FarmStatesAreStoredAndReplaceTheSubscriptionOnlyWhenTheStoreTookThem()
        {
            var request = new Request { Context = new Castle.DynamicProxy.ProxyGenerator().CreateInterfaceProxyWithoutTarget<Context>() };
            var resources = new List<ResourceWrapper> { Resource("Farm1.Calc", NFuseWorkflowAdaptor.WorkflowEnabled) };
            farm.States.Add(new SubscriptionState { InName = "Calc", Status = "subscribed", StatusMessage = "Approved" });
            var subscriptions = new List<SubscriptionInfo> { Subscription("pending") };

            adaptor.UpdateSubscriptionStates(request, resources, subscriptions);

            Assert.Equal(new[] { "s1:subscribed:Approved", "save" }, SubscriptionStore.Calls);
            Assert.Equal("subscribed", subscriptions[0].Status);

            SubscriptionStore.Calls.Clear();
            SubscriptionStore.Result = OperationResult.Missing;
            farm.States[0].Status = "denied";
            adaptor.UpdateSubscriptionState(request, resources[0], subscriptions);
            adaptor.UpdateSubscriptionState(request, resources[0], new List<SubscriptionInfo> { Subscription("denied") });

            Assert.Equal(new[] { "s1:denied:Approved" }, SubscriptionStore.Calls);
            Assert.Equal("subscribed", subscriptions[0].Status);
        }
    }
}
