using System;
using System.Collections.Generic;
using System.Linq;
using Castle.DynamicProxy;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.Cluster.PowerShell.Interfaces;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Controls;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models;
using Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Properties;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.Logging;
using Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.Framework.Utilities;
using Xunit;

namespace AdminConsole.Tests.Cluster
{
    /// <summary>The server group node's refresh, overview and propagation (its node and dialogs are WPF types, which Mono lacks); IoC is static.</summary>
    [Collection("AdminUtil statics")]
    public class ClusterScopeNodeTests : IDisposable
    {
        /// <summary>Answers the business logic's calls by method name and records them.</summary>
        class Fake : IInterceptor
        {
            public readonly List<string> Calls = new List<string>();
            public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();
            public void Intercept(IInvocation invocation)
            {
                lock (Calls) Calls.Add(invocation.Method.Name);
                Func<object[], object> answer;
                if (Answers.TryGetValue(invocation.Method.Name, out answer)) invocation.ReturnValue = answer(invocation.Arguments);
                else if (invocation.Method.ReturnType.IsValueType && invocation.Method.ReturnType != typeof(void)) invocation.ReturnValue = Activator.CreateInstance(invocation.Method.ReturnType);
            }
            public T Register<T>() where T : class
            {
                var proxy = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<T>(this);
                IoC.RegisterInstance<T>(proxy);
                return proxy;
            }
        }

        readonly Fake cluster = new Fake(), replication = new Fake(), utilities = new Fake();
        readonly EventAggregator events = new EventAggregator();
        readonly ServerInfo local = ServerInfo.LocalServer;

        public ClusterScopeNodeTests()
        {
            Logger.SetLogger(new NullLogger());
            IoC.SetContainer(new UnityContainer());
            IoC.RegisterInstance<IEventAggregator>(events);
            cluster.Register<IClusterConfigurationBL>();
            replication.Register<IConfigurationReplicationBL>();
            utilities.Register<IUtilitiesBL>();
            utilities.Answers["get_LocalServer"] = a => local;
        }

        public void Dispose() { IoC.SetContainer(null); }

        static SynchronisationState State(UpdateStatus current, DateTime end, params ServerSynchronisationState[] servers)
        {
            return new SynchronisationState("ds1", current, 0, current, "ds1", end, end, null, Guid.Empty, servers, 100, end);
        }

        // A refresh publishes its start and the summary under "Cluster"; a failure reaches the view model's
        // error state instead of being thrown.
        [Fact]
        public void RefreshPublishesTheSummaryOrTheFailure()
        {
            var summary = new ClusterNodeSummary();
            cluster.Answers["GetSummary"] = a => summary;
            var seen = new List<object>();
            events.GetEvent<ServiceRefreshStartedEvent>().Subscribe(e => seen.Add(e.ServiceName), true);
            events.GetEvent<ServiceChangedNotificationEvent>().Subscribe(e => seen.Add(e.Payload), true);
            var viewModel = new ClusterViewModel();

            ClusterController.RefreshClusterDetails();
            Assert.Equal(new object[] { "Cluster", summary }, seen);

            cluster.Answers["GetSummary"] = a => { throw new InvalidOperationException("no service"); };
            ClusterController.RefreshClusterDetails();
            Assert.NotNull(viewModel.RefreshErrorViewModel);
        }

        // The overview marks this server in a group of two, gives the source's and the target's status
        // lines and names the configuration source; no summary empties it.
        [Fact]
        public void OverviewShowsMembersTheirStatusAndTheSource()
        {
            var today = DateTime.Today.AddHours(9);
            var summary = new ClusterNodeSummary();
            summary.Members.Add(new ClusterMember { ServerInfo = local, IsSourceServer = true, SyncStatus = SynchronizationStatus.Success,
                SyncState = State(UpdateStatus.Idle, today) });
            summary.Members[0].SyncState.LastSourceServerName = local.Hostname;
            summary.Members.Add(new ClusterMember { ServerInfo = new ServerInfo("DS2", "ds2.example.com"), SyncStatus = SynchronizationStatus.Offline });
            var viewModel = new ClusterViewModel();

            viewModel.SetSummary(summary, "https://ds.example.com/");

            Assert.Equal(new[] { string.Format(Resources.ClusterMemberStatus_ThisServer_Format, local.Hostname), "ds2.example.com" },
                viewModel.Members.Select(m => m.DisplayName));
            Assert.Equal(string.Format(Resources.ClusterMember_SyncStatus_SourceSuccess_Today, today.ToShortTimeString()), viewModel.Members[0].StatusMessage);
            Assert.Equal(Resources.ClusterMember_SyncStatus_TargetFail_ServerOffline, viewModel.Members[1].StatusMessage);
            Assert.Equal(string.Format(Resources.ClusterOverviewDialog_ConfigurationSourceFormat, local.Hostname), viewModel.ConfigurationSource);
            Assert.True(viewModel.IsServerStatusDisplayed && viewModel.ShowConfigurationSource);

            viewModel.SetSummary(null, "https://ds.example.com/");
            Assert.Empty(viewModel.Members);
            Assert.Equal(string.Empty, viewModel.HostBaseUrl);
            Assert.Equal(Resources.ClusterOverviewDialog_ConfigurationSourceUnknown, viewModel.ConfigurationSource);
        }

        // Propagating pushes the configuration, shows a row for each other member and waits until the local
        // run ends; a member whose update faulted makes the run errored.
        [Theory]
        [InlineData(UpdateStatus.Complete, false, "SummarySynchronizationState_Completed")]
        [InlineData(UpdateStatus.Faulted, true, "SummarySynchronizationState_Errored")]
        public void PropagationReportsEachMemberAndTheOutcome(UpdateStatus memberResult, bool errored, string rowText)
        {
            var before = DateTime.Now.AddHours(-1);
            var states = new Queue<SynchronisationState>(new[]
            {
                State(UpdateStatus.Idle, before),
                State(UpdateStatus.InProgress, before, new ServerSynchronisationState("ds2", 0, UpdateStatus.InProgress, null, before, before, null, before)),
            });
            var done = State(UpdateStatus.Idle, DateTime.Now, new ServerSynchronisationState("ds2", 0, memberResult, null, before, DateTime.Now, null, before));
            replication.Answers["GetLocalSynchronisationState"] = a => states.Count > 0 ? states.Dequeue() : done;
            cluster.Answers["GetClusterMembersName"] = a => new List<string> { local.Hostname, "ds2" };
            var progress = new PropagationProgressViewModel();

            new ClusterPropagateController { ProgressViewModel = progress }.DoPropagateConfiguration(40);

            Assert.Contains("PushConfigurationToCluster", replication.Calls);
            Assert.Equal(Resources.ResourceManager.GetString(rowText), progress.Items.Single(i => i.Key == "DS2").Value);
            Assert.Equal(100, progress.ProgressPercent);
            Assert.True(progress.IsCompleted);
            Assert.Equal(errored, progress.IsErrored);
        }
    }
}
