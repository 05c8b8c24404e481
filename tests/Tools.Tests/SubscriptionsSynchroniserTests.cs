using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.SubscriptionsStore;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Configuration.Factories;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Contract;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Helpers;
using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Replication;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Tools.Tests.SubscriptionsSynchroniser
{
    // Part 237: the subscriptions synchroniser of the service host (146), which pulls the subscriptions changed on
    // remote server groups (070's client) into the local stores (273), keeping its state in a replicated dictionary
    // (over 158 and the Esent.Collections stand-in), here without replication (PNRP is missing on Mono).
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SubscriptionsSynchroniserTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ssync-" + Guid.NewGuid().ToString("N"));
        readonly int port = new Random().Next(20000, 40000);

        public SubscriptionsSynchroniserTests()
        {
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "host.config");
            File.WriteAllText(file, "<configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"subscriptionsSynchronisation\" type=\"" + typeof(SubscriptionsSynchroniserConfigSection).AssemblyQualifiedName + "\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><subscriptionsSynchronisation serviceName=\"SubscriptionsSynchroniser\">" +
                "<remoteClusters><add name=\"East\" address=\"127.0.0.1:" + port + "\" authenticationMode=\"none\"><stores><add name=\"Store1\" /></stores></add></remoteClusters>" +
                "<localCluster><synchronisationStateData name=\"State\" location=\"" + Path.Combine(dir, "state") + "\" /></localCluster>" +
                "</subscriptionsSynchronisation></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            Register("hostedServices-237", new ServiceControlsSettings { new ServiceControlSettings { Name = "SubscriptionsSynchroniser", Enabled = true, Endpoint = Endpoint("net.tcp://127.0.0.1:" + port + "/Obrotro/Subscriptions/SubscriptionsSynchroniser") } });
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            DSRegistry.Close();
            Directory.Delete(dir, true);
        }

        static PersistentDictionarySettings Dictionary(string location) =>
            new PersistentDictionarySettings { Location = location, ReplicationSettings = new ReplicationSettings { Replicate = false } };

        static EndpointBase Endpoint(string uri) =>
            new EndpointBase { Uri = new Uri(uri), AuthenticationSettings = new AuthenticationSettingsBase(), ThrottlingSettings = new ThrottlingSettings() };

        // The host's container, where the host's module (146) has registered the hosted services' settings.
        static void Register(string name, object component)
        {
            WindsorServiceLocatorInitializer.Initialize();
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            if (!container.Kernel.HasComponent(name))
                container.Register(Component.For(component is ServiceControlsSettings ? typeof(ServiceControlsSettings) : typeof(IWcfServiceControl)).Named(name).Instance(component).IsDefault());
        }

        [Fact]
        public void StartupModuleHostsTheServiceNamedInTheSectionWhichRefusesCallsUntilItsHostCreatesIt()
        {
            new SubscriptionsSynchroniserStartupModule().RegisterComponents();

            var service = Assert.IsType<SubscriptionsSynchronisationService>(ServiceLocation.GetInstance<IWcfServiceControl>("SubscriptionsSynchroniser"));
            Assert.Equal(Path.Combine(dir, "state"), service.SubscriptionsSynchroniserSettings.DictionarySettings.Location);
            Assert.Throws<SecurityException>(() => service.NotifySynchronisationStart());
            // Its state's folder is owned by the store's virtual account, which only Windows maps.
            Assert.Throws<System.Security.Principal.IdentityNotMappedException>(() => service.OnServiceHostCreated(new ServiceHost(service)));
        }

        // A remote server group's synchroniser, as 070's client reaches it.
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        class RemoteGroup : ISubscriptionsSynchronise
        {
            public readonly List<DateTime> Asked = new List<DateTime>();

            public Stream GetChangedSubscriptionKeys(DateTime updatedSince, string storeName)
            {
                Asked.Add(updatedSince);
                return new MemoryStream(System.Text.Encoding.UTF8.GetBytes("k1\nk2\n"));
            }

            public IList<SubscriptionInfoWithUserName> GetSubscriptions(IList<string> subscriptionKeys, string storeName) =>
                subscriptionKeys.Select(key => new SubscriptionInfoWithUserName(new SubscriptionInfo { ResourceId = "app-" + key, SubscriptionId = key, Status = "subscribed", Properties = new SubscriptionProperties() }, "S-1-5-21-9")).ToList();

            public void NotifySynchronisationStart() { }
        }

        static readonly Guid WebApplication = new Guid("1a6f66d6-1128-4c79-ad96-a7a0589f2d58");

        [Fact]
        public void RunPullsTheRemoteGroupsChangesIntoTheLocalStoreAndAsksNextTimeFromItsLastRun()
        {
            var repository = new Dictionary<string, object> { { "DirectoryPath", dir } };
            using (var file = File.Create(Path.Combine(dir, "Framework.xml")))
                new FrameworkMultiTenantDTO
                {
                    FrameworkProperties = new List<FrameworkPropertyDTO> { new FrameworkPropertyDTO { Name = "HostBaseUrl", Value = "https://sf.example.test/" } },
                    Features = new FeaturesDTO { FeatureClasses = new List<Obrotro.DeliveryServices.Framework.Feature.FeatureClass> { new Obrotro.DeliveryServices.Framework.Feature.FeatureClass { Type = WebApplication, Name = "WebApplication", DirectoryPath = dir, InstanceFactoryType = "none" } }, FeatureInstances = new List<FeatureInstanceDTO> { new FeatureInstanceDTO { Id = Guid.NewGuid(), ClassType = WebApplication, Data = new List<FeatureInstanceDataDTO> {
                        new FeatureInstanceDataDTO { Name = "Friendly Name", Value = "store1" }, new FeatureInstanceDataDTO { Name = "SiteID", Value = "1" }, new FeatureInstanceDataDTO { Name = "VirtualPath", Value = "/Citrix/Store1" } } } } }
                }.Write(file);
            var controller = new FrameworkController(repository);
            controller.Load();
            DSRegistry.SetRegistry(new DSRegistry { FrameworkController = controller, LightweightFrameworkController = new LightweightFrameworkController(repository) });

            WindsorServiceLocatorInitializer.Initialize();
            if (!WindsorServiceLocatorInitializer.Locator.Container.Kernel.HasComponent("subscriptionsIdGenerator"))
                new SubscriptionStoresStartupModule().RegisterComponents();
            var remote = new RemoteGroup();
            using (var store = new ReplicatedSubscriptionManager("host1", "Store1", Dictionary(Path.Combine(dir, "store"))))
            using (var state = new ReplicatedSettingsManager(Dictionary(Path.Combine(dir, "state"))))
            using (var host = new ServiceHost(remote))
            {
                Register("1__Citrix_Store1", new SubscriptionStoreServiceService("Store1", store, new ServiceControlSettings { Name = "1__Citrix_Store1" }));
                host.AddServiceEndpoint(typeof(ISubscriptionsSynchronise), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/Obrotro/Subscriptions/SubscriptionsSynchroniser");
                host.Open();

                var settings = new SubscriptionsSynchroniserSettingsConfigurationParser().CreateSubscriptionsSynchroniserSettings();
                var synchroniser = new Obrotro.DeliveryServices.SubscriptionsSynchroniser.SubscriptionsSynchroniser(settings.Clusters, new SynchronisationState(state));
                synchroniser.StartSynchronise();

                Assert.Equal(new[] { "app-k1", "app-k2" }, store.GetSubscriptions(new UserData("S-1-5-21-9")).Select(sub => sub.ResourceId).OrderBy(id => id));
                var lastRun = synchroniser.SynchronisationState.GetLastClusterSynchronisationTime("east");
                Assert.NotEqual(DateTime.MinValue, lastRun);

                synchroniser.StartSynchronise();
                Assert.Equal(new[] { DateTime.MinValue, lastRun.AddMinutes(-5) }, remote.Asked);
            }
        }

        [Fact]
        public void StateIsKeptAcrossARestart()
        {
            var location = Path.Combine(dir, "kept");
            var ran = new DateTime(2026, 1, 2, 3, 4, 5);
            using (var settings = new ReplicatedSettingsManager(Dictionary(location)))
            {
                var state = new SynchronisationState(settings);
                state.SetLastClusterSynchronisationTime("East", ran);
                state.WriteData("counts", new List<int> { 1, 2 });
                state.WriteData("counts", new List<int> { 3 });
                settings.Stop();
            }

            using (var settings = new ReplicatedSettingsManager(Dictionary(location)))
            {
                var state = new SynchronisationState(settings);
                Assert.Equal(ran, state.GetLastClusterSynchronisationTime("EAST"));
                Assert.Equal(DateTime.MinValue, state.GetLastClusterSynchronisationTime("West"));
                Assert.Equal(new List<int> { 3 }, state.ReadData("counts"));
                Assert.Null(state.ReadData("missing"));
            }
        }
    }
}
