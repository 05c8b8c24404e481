using System;
using System.Collections.Generic;
using System.IO;
using Framework.Tests.DeliveryServicesFramework;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Web.Deployment;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;
using Obrotro.DeliveryServices.ConfigurationApi.Interfaces;
using Obrotro.DeliveryServices.ConfigurationApi.Provider;
using Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.StoreFront.ConfigurationManager;
using Obrotro.StoreFront.ConfigurationManager.Interfaces;
using Obrotro.StoreFront.Model;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Framework.Tests.ConfigurationApiProvider
{
    /// <summary>The configuration API's deployment summary (235's SdkDeploymentDataProvider).</summary>
    [Collection("DeliveryServicesFramework")]
    public class ObrotroDeliveryServicesConfigurationApiProviderTests
    {
        private sealed class Replication : IConfigurationReplicationServiceDataProvider
        {
            public bool IsLocalServiceRunning { get; set; }

            public UpdateStatus? Status { get; set; }

            public SynchronisationState GetUpdateState()
            {
                if (Status == null)
                {
                    throw new TimeoutException("no answer");
                }

                return new SynchronisationState("sf1", Status.Value, 0, UpdateStatus.Complete, null, DateTime.MinValue, DateTime.MinValue, null,
                    Guid.Empty, new List<ServerSynchronisationState>(), 0, DateTime.MinValue);
            }
        }

        private sealed class FailingFactory : IFrameworkManagementFactory
        {
            public IFrameworkManagement Create() => throw new InvalidOperationException("no framework");
        }

        private static IDeploymentDataProvider Provider(IFrameworkManagementFactory factory, Replication replication)
            => new SdkDeploymentDataProvider(factory, replication, new List<IDeploymentCapabilityVisitor>(),
                new List<IStoreCapabilityVisitor>(), new List<IReceiverWebCapabilityVisitor>());

        // A framework holding one store's web application, on site 2 (/Citrix/Store), whose configuration is the given file.
        private sealed class StoreFramework : FrameworkControllerBase
        {
            public StoreFramework(string configLocation)
            {
                var web = new WebApplicationInstance(Guid.NewGuid(), WebApplicationConstants.WebApplicationClassID, Guid.Empty,
                    new InstanceProperties(new Dictionary<string, string> { { "SiteID", "2" }, { "VirtualPath", "/Citrix/Store" }, { "Friendly Name", "Store" }, { "ConfigLocation", configLocation } },
                        new Obrotro.DeliveryServices.CoreUtilities.ReadOnlyDictionary<string, string>(new Dictionary<string, string> { { "Tenant", Guid.Empty.ToString() } })), true, null);
                var store = new RecordingInstance(Guid.NewGuid(), FeatureConstants.StoreFeatureType, web.Id, new InstanceProperties(), true, null);
                featureInstances[web.Id] = web;
                featureInstances[store.Id] = store;
            }

            public override void Load() { }
            public override void Save() { }
            protected override void CreateInStorage(FeatureClass featureClass) { }
            protected override void DeleteFromStorage(FeatureClass featureClass) { }
            protected override void CreateInStorage(IFeatureInstance instance) { }
            protected override void DeleteFromStorage(IFeatureInstance instance) { }
        }

        // The summary lists the stores of every site, read through the framework, with the replication state.
        [Fact]
        public void GetSummary_ReportsTheStoresAndTheReplicationState()
        {
            string config = Path.Combine(Path.GetTempPath(), "cfgapi-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration />");
            try
            {
                DSRegistry.SetRegistry(new DSRegistry { FrameworkController = new StoreFramework(config) });
                var factory = new DefaultFrameworkManagementFactory();
                factory.Create().AddSite(1, "https://sf.example/", null);

                var summary = Provider(factory, new Replication { IsLocalServiceRunning = true, Status = UpdateStatus.Complete }).GetSummary();

                Assert.Equal("ready", summary.status);
                Assert.Equal("1.0", summary.version);
                Assert.Equal(string.Empty, summary.error.id);
                var store = Assert.Single(summary.result.stores);
                Assert.Equal("2__Citrix_Store", store.id);
                Assert.Equal("Store", store.storeName);
                Assert.Equal("https://sf.example/Citrix/Store", store.url);
                Assert.Empty(store.receiverForWebSites);
                Assert.Equal(string.Empty, summary.result.storefront.accountServiceUrl);
            }
            finally
            {
                DSRegistry.Close();
                File.Delete(config);
            }
        }

        // A replication service that is stopped, busy or unreachable leaves the summary "updating", with its error.
        [Theory]
        [InlineData(false, UpdateStatus.Complete, "ConfigReplicationNotRunning")]
        [InlineData(true, null, "ConfigReplicationComms")]
        [InlineData(true, UpdateStatus.InProgress, "")]
        public void GetSummary_ReplicationNotReady(bool running, UpdateStatus? status, string errorId)
        {
            using (new FrameworkFixture())
            {
                var summary = Provider(new DefaultFrameworkManagementFactory(), new Replication { IsLocalServiceRunning = running, Status = status }).GetSummary();

                Assert.Equal("updating", summary.status);
                Assert.Equal(errorId, summary.error.id);
                Assert.Equal(errorId.Length == 0, string.IsNullOrEmpty(summary.error.message));
                Assert.NotNull(summary.result.stores);
            }
        }

        // A failure while collecting gives an empty summary with status "error".
        [Fact]
        public void GetSummary_CollectionFailureIsReportedAsError()
        {
            var summary = Provider(new FailingFactory(), new Replication { IsLocalServiceRunning = true, Status = UpdateStatus.Complete }).GetSummary();

            Assert.Equal("error", summary.status);
            Assert.Equal(SdkDeploymentDataProviderErrors.FatalCollectionException, summary.error.id);
            Assert.Empty(summary.result.stores);
        }
    }
}
