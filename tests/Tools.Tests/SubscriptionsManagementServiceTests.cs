using System;
using System.IO;
using System.Linq;
using System.Security;
using System.ServiceModel;
using Castle.MicroKernel.Registration;
using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
using Obrotro.DeliveryServices.Security.Authorization.Abstractions;
using Obrotro.DeliveryServices.Security.Authorization.Interfaces;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.SubscriptionsManagement;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
using Obrotro.DeliveryServices.SubscriptionsStore;
using Obrotro.DeliveryServices.SubscriptionsStore.Replication;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Obrotro.DeliveryServices.WindsorServiceLocator;
using Xunit;

namespace Tools.Tests.SubscriptionsManagement
{
    // Part 141: the subscriptions management service of the service host (146), through which the store cmdlets
    // (091, over 236's client) read and write a store's subscriptions by the store service's name (273).
    [Collection("DeliveryServicesConfiguration")]
    public sealed class SubscriptionsManagementServiceTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "submgmt-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // The host's container, where the host's module (146) has registered the hosted services' settings.
        static SubscriptionManagementService StartModule()
        {
            WindsorServiceLocatorInitializer.Initialize();
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            if (!container.Kernel.HasComponent("subscriptionsManagementService"))
            {
                if (!container.Kernel.HasComponent(typeof(ServiceControlsSettings)))
                    container.Register(Component.For<ServiceControlsSettings>().Named("hostedServices-141").Instance(new ServiceControlsSettings()));
                var roles = new AuthorizationManagerBase(new System.Collections.Generic.List<IRoleDefinition> { new RoleDefinitionBase { Name = "serverAdministrators", WindowsGroupSid = "S-1-5-32-544" } });
                ServiceLocation.GetInstance<ServiceControlsSettings>().Add(new ServiceControlSettings
                {
                    Name = "subscriptionsManagementService",
                    Enabled = true,
                    Endpoint = new EndpointBase { Uri = new Uri("net.pipe://localhost/Obrotro/SubscriptionsManagement"), TransferMode = TransferMode.Streamed, AuthenticationSettings = new AuthenticationSettingsBase { Mode = AuthenticationMode.windows }, AuthorizationManager = roles, ThrottlingSettings = new ThrottlingSettings() }
                });
                new SubscriptionsManagementStartupModule().RegisterComponents();
            }
            return Assert.IsType<SubscriptionManagementService>(ServiceLocation.GetInstance<IWcfServiceControl>("subscriptionsManagementService"));
        }

        [Fact]
        public void StartupModuleHostsTheServiceWhichServesAdministratorsOnly()
        {
            var service = StartModule();
            Assert.True(service.Enabled);
            Assert.Throws<SecurityException>(() => service.GetSubscriptionsCount("1__Citrix_Store"));

            var host = new ServiceHost(service);
            service.OnServiceHostCreated(host);
            var endpoint = host.Description.Endpoints.Single();
            Assert.Equal(typeof(ISubscriptionsManagement), endpoint.Contract.ContractType);
            Assert.Equal("net.pipe://localhost/Obrotro/SubscriptionsManagement", endpoint.Address.Uri.ToString());
        }

        [Fact]
        public void CallsReachTheStoreServiceOfTheGivenNameAndNoOtherService()
        {
            var service = StartModule();
            var container = WindsorServiceLocatorInitializer.Locator.Container;
            if (!container.Kernel.HasComponent("subscriptionsIdGenerator"))
                new SubscriptionStoresStartupModule().RegisterComponents();
            using (var manager = new ReplicatedSubscriptionManager("host1", "Store141", new PersistentDictionarySettings { Location = Path.Combine(dir, "store"), ReplicationSettings = new ReplicationSettings { Replicate = false } }))
            {
                var name = "store141-" + Guid.NewGuid().ToString("N");
                container.Register(Component.For<IWcfServiceControl>().Named(name).Instance(new SubscriptionStoreServiceService("Store141", manager, new ServiceControlSettings { Name = name })));
                Assert.Same(manager, service.GetSubscriptionsManager(name));
            }

            Assert.Throws<InvalidOperationException>(() => service.GetSubscriptionsManager("subscriptionsManagementService"));
            // A store service whose host has not created its store yet.
            var unopened = "store141-" + Guid.NewGuid().ToString("N");
            container.Register(Component.For<IWcfServiceControl>().Named(unopened).Instance(new SubscriptionStoreServiceService("Store141", new PersistentDictionarySettings { Location = dir }, new ServiceControlSettings { Name = unopened })));
            Assert.Equal("The subscriptions manager has not been created", Assert.Throws<InvalidOperationException>(() => service.GetSubscriptionsManager(unopened)).Message);
        }
    }
}
