using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsManagement.Client;
using Obrotro.DeliveryServices.SubscriptionsManagement.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Resources.Tests.SubscriptionsManagement
{
    // The subscriptions management client (a fresh proxy per call) against an in-process service on a free port.
    public class SubscriptionsManagementClientTests : IDisposable
    {
        readonly ServiceHost host;
        readonly SubscriptionsManagementClient client;

        public SubscriptionsManagementClientTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var endpoint = new ClientEndpointBase
            {
                AuthenticationMode = AuthenticationMode.none,
                PortSharingEnabled = false,
                OpenTimeout = TimeSpan.FromSeconds(30),
                CloseTimeout = TimeSpan.FromSeconds(30),
                SendTimeout = TimeSpan.FromSeconds(30),
                Uri = new Uri($"net.tcp://127.0.0.1:{port}/subscriptions")
            };
            host = new ServiceHost(new Service());
            host.AddServiceEndpoint(typeof(ISubscriptionsManagement), endpoint.GetBinding(), endpoint.Uri);
            host.Open();
            client = new SubscriptionsManagementClient(endpoint);
        }

        public void Dispose() => host.Close();

        [Fact]
        public void CallsReachTheStoreTheyName()
        {
            Assert.Equal(2, client.GetSubscriptionsCount("store1"));
            using (var reader = new StreamReader(client.GetAllSubscriptionsKeys("store1")))
                Assert.Equal("store1:a\nstore1:b", reader.ReadToEnd().TrimEnd());

            client.AddOrUpdateSubscriptions("store1", new List<SubscriptionInfoWithUserName>
            {
                new SubscriptionInfoWithUserName(new SubscriptionInfo { SubscriptionId = "c", ResourceId = "r", Status = "subscribed",
                    Properties = new SubscriptionProperties(new Dictionary<string, List<string>> { { "k", new List<string> { "v" } } }) }, "u")
            });
            var got = client.GetSubscriptionsByKeys("store1", new List<string> { "c" }).Single();
            Assert.Equal("u\tr\tc\tsubscribed\tk\tv", got.Serialize());
        }

        [Fact]
        public void ServiceFaultsBecomeDataSourceExceptions()
        {
            var ex = Assert.Throws<SubscriptionsManagementDataSourceException>(() => client.MarkSubscriptionsDeleted("missing"));
            Assert.IsAssignableFrom<FaultException>(ex.InnerException);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class Service : ISubscriptionsManagement
        {
            readonly Dictionary<string, SubscriptionInfoWithUserName> saved = new Dictionary<string, SubscriptionInfoWithUserName>();

            public int GetSubscriptionsCount(string store) => store == "store1" ? 2 : 0;
            public int GetUpdatedSubscriptionsCount(string store, DateTime since) => throw new NotImplementedException();
            public Stream GetAllSubscriptionsKeys(string store) => new MemoryStream(Encoding.UTF8.GetBytes($"{store}:a\n{store}:b\n"));
            public Stream GetUpdatedSubscriptionsKeys(string store, DateTime since) => throw new NotImplementedException();
            public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(string store, IList<string> keys) => keys.Select(k => saved[store + k]).ToList();
            public void AddOrUpdateSubscriptions(string store, IList<SubscriptionInfoWithUserName> subscriptions)
            {
                foreach (var s in subscriptions) saved[store + s.SubscriptionId] = s;
            }
            public void MarkSubscriptionsDeleted(string store) => throw new FaultException("The requested service does not exist.");
        }
    }
}
