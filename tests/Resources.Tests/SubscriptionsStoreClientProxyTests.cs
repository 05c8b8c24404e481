using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using Obrotro.DeliveryServices.DazzleResources.Subscription.Interfaces;
using Obrotro.DeliveryServices.SubscriptionsStore.Client;
using Obrotro.DeliveryServices.SubscriptionsStore.Contract;
using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
using Xunit;

namespace Resources.Tests.SubscriptionsStoreClient
{
    // Part 263: the subscriptions store proxy that SubscriptionsStoreClient calls through (the client itself needs
    // System.ServiceModel.CacheSetting, which Mono's WCF lacks), against an in-process store service on a free port,
    // streamed as 280's installer configures the store client.
    public class SubscriptionsStoreClientProxyTests
    {
        [Fact]
        public void ProxyCarriesEachCallToItsOperation()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            var endpoint = new ClientEndpointBase
            {
                AuthenticationMode = AuthenticationMode.none, PortSharingEnabled = false, TransferMode = TransferMode.Streamed,
                OpenTimeout = TimeSpan.FromSeconds(30), CloseTimeout = TimeSpan.FromSeconds(30), SendTimeout = TimeSpan.FromSeconds(30),
                Uri = new Uri($"net.tcp://127.0.0.1:{port}/subscriptionsStore")
            };
            var host = new ServiceHost(new Store());
            host.AddServiceEndpoint(typeof(IRemoteSubscriptionsManager), endpoint.GetBinding(), endpoint.Uri);
            host.Open();
            var proxy = new SubscriptionsStoreClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
            try
            {
                var user = new UserData("S-1-5-21-7");
                var added = proxy.AddSubscription(user, "app1", "subscribed",
                    new SubscriptionProperties(new Dictionary<string, List<string>> { { "k", new List<string> { "v1", "v2" } } }));
                Assert.Equal(new[] { "S-1-5-21-7:app1", "app1", "subscribed" }, new[] { added.SubscriptionId, added.ResourceId, added.Status });
                Assert.Equal(new[] { "v1", "v2" }, added.Properties.GetValue("k"));

                Assert.Equal("S-1-5-21-7:app1", proxy.GetSubscriptions(user).Single().SubscriptionId);
                Assert.Equal("app1", proxy.GetSubscriptionsById(new[] { "S-1-5-21-7:app1" }).Single().ResourceId);
                Assert.Null(proxy.GetSubscription(user, "app2"));
                Assert.Equal(OperationResult.Success, proxy.UpdateSubscription(user, "app1", new SubscriptionUpdateData { Status = "unsubscribed" }));
                Assert.Equal(OperationResult.Missing, proxy.UpdateSubscriptionById("S-1-5-21-7:app2", new SubscriptionUpdateData { Status = "x" }));
                Assert.Equal("unsubscribed", proxy.GetSubscription(user, "app1").Status);
                Assert.Equal(1, proxy.GetSubscriptionsCount());
                using (var reader = new StreamReader(proxy.GetAllSubscriptionsKeysUpdatedSince(DateTime.UtcNow.AddDays(-1))))
                    Assert.Equal("S-1-5-21-7:app1", reader.ReadToEnd().TrimEnd());
                Assert.Equal(OperationResult.Missing, proxy.RemoveSubscription(user, "app2"));
                Assert.Equal(OperationResult.Success, proxy.RemoveSubscription(user, "app1"));
                Assert.Equal(0, proxy.GetSubscriptionsCount());
            }
            finally
            {
                proxy.Abort();
                host.Abort();
            }
        }

        // A store keyed "user:resource"; the bulk members not called here throw.
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class Store : IRemoteSubscriptionsManager
        {
            readonly Dictionary<string, SubscriptionInfo> saved = new Dictionary<string, SubscriptionInfo>();

            public void SaveChanges() { }
            public IList<SubscriptionInfo> GetSubscriptions(UserData userData) => saved.Values.Where(s => s.SubscriptionId.StartsWith(userData.UserId + ":")).ToList();
            public IList<SubscriptionInfo> GetSubscriptionsById(IEnumerable<string> ids) => ids.Select(i => saved[i]).ToList();
            public SubscriptionInfo GetSubscription(UserData userData, string resourceId) => saved.TryGetValue(userData.UserId + ":" + resourceId, out var s) ? s : null;
            public SubscriptionInfo AddSubscription(UserData userData, string resourceId, string status, SubscriptionProperties properties) =>
                saved[userData.UserId + ":" + resourceId] = new SubscriptionInfo { SubscriptionId = userData.UserId + ":" + resourceId, ResourceId = resourceId, Status = status, Properties = properties };
            public OperationResult RemoveSubscription(UserData userData, string resourceId) => saved.Remove(userData.UserId + ":" + resourceId) ? OperationResult.Success : OperationResult.Missing;
            public OperationResult UpdateSubscription(UserData userData, string resourceId, SubscriptionUpdateData updateData) => UpdateSubscriptionById(userData.UserId + ":" + resourceId, updateData);
            public OperationResult UpdateSubscriptionById(string id, SubscriptionUpdateData updateData)
            {
                if (!saved.ContainsKey(id)) return OperationResult.Missing;
                saved[id].Status = updateData.Status;
                return OperationResult.Success;
            }
            public int GetSubscriptionsCount() => saved.Count;
            public Stream GetAllSubscriptionsKeysUpdatedSince(DateTime lastUpdated) => new MemoryStream(Encoding.UTF8.GetBytes(string.Join("\n", saved.Keys) + "\n"));
            public Stream GetAllSubscriptionsKeys() => throw new NotImplementedException();
            public void AddOrUpdateSubscriptions(IList<SubscriptionInfoWithUserName> subscriptions) => throw new NotImplementedException();
            public void MarkSubscriptionsDeleted() => throw new NotImplementedException();
            public IList<SubscriptionInfoWithUserName> GetSubscriptionsByKeys(IList<string> keys) => throw new NotImplementedException();
        }
    }
}
