using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;
using Newtonsoft.Json;
using Obrotro.DeliveryServices.CloudServices.Configuration.Model;
using Obrotro.DeliveryServices.DazzleResources.DocumentDbConfiguration;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces.Exceptions;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Models.Data;
using Obrotro.DeliveryServices.DazzleResources.SubscriptionDocDb;
using Obrotro.StoreFrontConfiguration.Interfaces;
using Xunit;

namespace Resources.Tests.DazzleResourcesSubscriptionDocDb
{
    /// <summary>
    /// Part 218: the DocumentDB subscriptions store, as the dazzle resources startup module registers
    /// it (documentDbSubscriptionsFactoryFactory). The store itself needs a DocumentDB server.
    /// </summary>
    public class DocumentDbSubscriptionsManagerFactoryTests : IDisposable
    {
        private readonly Locator locator = new Locator();

        public DocumentDbSubscriptionsManagerFactoryTests()
        {
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        public void Dispose()
        {
            ServiceLocator.SetLocatorProvider(null);
        }

        // Without settings, or without a customer who has favourites on, the factory hands out the
        // disabled manager rather than failing.
        [Fact]
        public void Create_WithoutSettingsOrFavourites_GivesDisabledManager()
        {
            var customer = new CloudCustomerSettings { ObrotroCloudCustomerId = "c1" };
            customer.Preferences.FavoritesEnabled = true;
            locator.Services[typeof(ICloudCustomer)] = customer;

            var factory = new DocumentDbSubscriptionsManagerFactoryFactory(new CryptoServiceProviderRandomIdGenerator()).Create();

            Assert.IsType<DisabledSubscriptionsManager>(factory.Create());
            customer.Preferences.FavoritesEnabled = false;
            Assert.IsType<DisabledSubscriptionsManager>(factory.Create());
        }

        // With settings, the database is prepared when the factory is built; an unreachable
        // server is reported as the data source being unavailable.
        [Fact]
        public void Create_WithUnreachableServer_ThrowsDataSourceUnavailable()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            locator.Services[typeof(DocumentDbSubscriptionsSection)] = new DocumentDbSubscriptionsSection
            {
                Uri = "https://127.0.0.1:" + port + "/",
                PrivateKey = Convert.ToBase64String(new byte[64]),
                DeploymentId = "d1"
            };

            Assert.Throws<SubscriptionsDataSourceUnavailableException>(
                () => new DocumentDbSubscriptionsManagerFactoryFactory(new CryptoServiceProviderRandomIdGenerator()).Create());
        }

        private sealed class Locator : ServiceLocatorImplBase
        {
            public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();

            protected override object DoGetInstance(Type serviceType, string key)
            {
                object service;
                if (!Services.TryGetValue(serviceType, out service))
                {
                    throw new ActivationException(serviceType.Name);
                }

                return service;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return Services.Where(s => s.Key == serviceType).Select(s => s.Value);
            }
        }
    }

    public class DocDbSubscriptionDocumentTests
    {
        // A user's document keeps its subscriptions and their properties through the JSON the
        // database stores, and maps back to the same subscriptions.
        [Fact]
        public void UserEntry_RoundTripsThroughStoredJson()
        {
            var properties = new SubscriptionProperties();
            properties.AddProperty("pinned", new List<string> { "true" });
            var sub = new SubscriptionInfo { ResourceId = "app1", Status = "subscribed", SubscriptionId = "s1", Properties = properties };
            var entry = new UserEntry("d1", "c1", "u1", "2024-05-01", "2024-05-01", "user one", new List<SubscriptionInfo> { sub });

            var json = JsonConvert.SerializeObject(entry);
            var read = JsonConvert.DeserializeObject<UserEntry>(json);

            Assert.Contains("\"resourceId\":\"app1\"", json);
            Assert.True(entry.Equals(read));
            var back = SubEntry.FromDataObject(read.Subscriptions).Single();
            Assert.Equal("s1", back.SubscriptionId);
            Assert.Equal(new[] { "true" }, back.Properties.GetValue("pinned"));
        }

        // Merging a property with a key already present replaces it (moved to the end), so each
        // key stays once; keys compare case-sensitively.
        [Fact]
        public void AddProperty_ReplacesSameKeyOnly()
        {
            var sub = new SubEntry { Properties = new List<PropertyEntry>
            {
                new PropertyEntry { Key = "a", Values = new List<string> { "1" } },
                new PropertyEntry { Key = "b", Values = new List<string> { "2" } },
            } };

            sub.AddProperty(new PropertyEntry { Key = "a", Values = new List<string> { "3" } });
            sub.AddProperty(new PropertyEntry { Key = "B", Values = new List<string> { "4" } });

            Assert.Equal(new[] { "b", "a", "B" }, sub.Properties.Select(p => p.Key));
            Assert.Equal("3", sub.Properties[1].Values.Single());
            Assert.Throws<ArgumentNullException>(() => sub.AddProperty(null));
        }
    }
}
