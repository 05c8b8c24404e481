using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.Framework.FileBased;
using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.SubscriptionsStore;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Castle.MicroKernel.Registration;
using Xunit;

namespace Tools.Tests.SubscriptionsStore
{
    // Part 273: the subscriptions store service of the service host (146) and its replicated manager (over 158 and
    // the Esent.Collections stand-in), here without replication (PNRP is missing on Mono).
    public class SubscriptionsStoreServiceTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "substore-" + Guid.NewGuid().ToString("N"));

        public SubscriptionsStoreServiceTests()
        {
            Directory.CreateDirectory(dir);
        }

        // The host's container, where the store's startup module registers the id generator that each manager
        // resolves; the service host's module (146) has registered the hosted services' settings by then. This
        // process has no subscriptionStores section, so no hosted service matches a store.
        static void RunStartupModule()
        {
            WindsorServiceLocatorInitializer.Initialize();
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            if (container.Kernel.HasComponent("subscriptionsIdGenerator"))
                return;
            container.Register(Component.For<ServiceControlsSettings>().Named("hostedServices-" + Guid.NewGuid()).Instance(new ServiceControlsSettings { new ServiceControlSettings { Name = "Store1" } }));
            new SubscriptionStoresStartupModule().RegisterComponents();
            Assert.False(container.Kernel.HasComponent("Store1"));
        }

        public void Dispose() => Directory.Delete(dir, true);

        PersistentDictionarySettings Store(string name) => new PersistentDictionarySettings
        {
            Location = Path.Combine(dir, name),
            ReplicationSettings = new ReplicationSettings { Replicate = false }
        };

        static SubscriptionProperties Props(string key, params string[] values) =>
            new SubscriptionProperties(new Dictionary<string, List<string>> { { key, values.ToList() } });

        void SetHostBaseUrl(string url)
        {
            using (var file = File.Create(Path.Combine(dir, "Framework.xml")))
                new FrameworkMultiTenantDTO { Features = new FeaturesDTO(), FrameworkProperties = new List<FrameworkPropertyDTO> { new FrameworkPropertyDTO { Name = "HostBaseUrl", Value = url } } }.Write(file);
            DSRegistry.SetRegistry(new DSRegistry { LightweightFrameworkController = new LightweightFrameworkController(new Dictionary<string, object> { { "DirectoryPath", dir } }) });
        }

        [Fact]
        public void ServiceRefusesCallsUntilItsHostCreatesTheStoreUnderTheServiceAccount()
        {
            var settings = new ServiceControlSettings
            {
                Name = "Store1",
                Enabled = false,
                Endpoint = new EndpointBase { Uri = new Uri("net.tcp://127.0.0.1/Store1"), AuthenticationSettings = new AuthenticationSettingsBase(), ThrottlingSettings = new ThrottlingSettings() }
            };
            var service = new SubscriptionStoreServiceService("Store1", Store("Store1"), settings);
            Assert.Throws<SecurityException>(() => service.GetSubscriptionsCount());

            try
            {
                // The store is created with the StoreFront host's name, read from the framework's HostBaseUrl ...
                SetHostBaseUrl("Citrix/Store");
                Assert.Equal("Invalid StoreFront base Url", Assert.Throws<Exception>(() => service.OnServiceHostCreated(new ServiceHost(service))).Message);
                // ... and its folder is owned by the service's virtual account, which only Windows maps.
                SetHostBaseUrl("https://sf.example.test/Citrix/");
                Assert.Throws<System.Security.Principal.IdentityNotMappedException>(() => service.OnServiceHostCreated(new ServiceHost(service)));
                Assert.Null(service.SubscriptionsManager);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        [Fact]
        public void ManagerAddsUpdatesAndRemovesAUsersSubscriptions()
        {
            RunStartupModule();
            using (var manager = new ReplicatedSubscriptionManager("host1", "Store2", Store("Store2")))
            {
                var user = new UserData("S-1-5-21-7");
                var added = manager.AddSubscription(user, "app1", "subscribed", Props("k", "v1"));
                Assert.Equal(32, added.SubscriptionId.Length);
                Assert.Null(manager.AddSubscription(user, "app1", "subscribed", Props("k", "v1")));
                Assert.Equal(new[] { "v1" }, manager.GetSubscription(user, "app1").Properties.GetValue("k"));

                Assert.Equal(OperationResult.Success, manager.UpdateSubscription(user, "app1", new SubscriptionUpdateData { Status = "unsubscribed", Properties = Props("j", "w"), Merge = true }));
                var updated = manager.GetSubscriptions(user).Single();
                Assert.Equal("unsubscribed", updated.Status);
                Assert.Equal(new[] { "v1" }, updated.Properties.GetValue("k"));
                Assert.Equal(new[] { "w" }, updated.Properties.GetValue("j"));
                Assert.Equal(OperationResult.Success, manager.UpdateSubscription(added.SubscriptionId, new SubscriptionUpdateData { Status = "x", Properties = Props("k", "v2") }));
                Assert.Equal(new[] { "v2" }, manager.GetSubscriptions(new[] { added.SubscriptionId }).Single().Properties.GetValue("k"));

                Assert.Equal(OperationResult.Success, manager.RemoveSubscription(user, "app1"));
                Assert.Equal(OperationResult.Missing, manager.RemoveSubscription(user, "app1"));
                Assert.Equal(OperationResult.Missing, manager.UpdateSubscription(user, "app1", new SubscriptionUpdateData { Status = "s", Properties = Props("k") }));
                Assert.Null(manager.GetSubscription(user, "app1"));
                Assert.Empty(manager.GetSubscriptions(user));
            }
        }
    }
}
