namespace Framework.Tests.CredentialWalletClientProxy
{
    using System;
    using System.Collections.Concurrent;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using System.Threading;
    using Obrotro.DeliveryServices.CredentialWallet.ClientProxy;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;

    // The wallet service's WCF client proxy, which the web application's (075) CredentialWalletServiceAdapter calls through
    // (the adapter itself needs System.ServiceModel.CacheSetting, which Mono's WCF lacks).
    public sealed class CredentialWalletClientProxyTests
    {
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private sealed class Wallet : ICredentialWalletService
        {
            private readonly ConcurrentDictionary<string, WalletRecord> records = new ConcurrentDictionary<string, WalletRecord>();

            public WalletRecord Store(byte[] encryptedPassword, TimeSpan suggestedLifetime)
            {
                var record = new WalletRecord(new Entry(suggestedLifetime, encryptedPassword), new Index());
                records[record.Index.ToString()] = record;
                return record;
            }

            public WalletRecord Retrieve(byte[] index)
            {
                WalletRecord record;
                return records.TryRemove(new Index(index).ToString(), out record) ? record : null;
            }

            public void Delete(byte[] index)
            {
                WalletRecord record;
                records.TryRemove(new Index(index).ToString(), out record);
            }

            public long NumberOfEntries()
            {
                return records.Count;
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ProxyStoresRetrievesOnceDeletesAndCountsThroughTheService()
        {
            var endpoint = new ClientEndpointBase { Uri = new Uri("http://127.0.0.1:" + FreePort() + "/CredentialWallet"), AuthenticationMode = AuthenticationMode.none, OpenTimeout = TimeSpan.FromSeconds(5), CloseTimeout = TimeSpan.FromSeconds(5), SendTimeout = TimeSpan.FromSeconds(5) };
            var host = new ServiceHost(new Wallet());
            host.AddServiceEndpoint(typeof(ICredentialWalletService), endpoint.GetBinding(), endpoint.Uri);
            host.Open();
            var proxy = new CredentialWalletServiceProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri));
            try
            {
                var first = proxy.Store(new byte[] { 1, 2, 3 }, TimeSpan.FromMinutes(5));
                var second = proxy.Store(new byte[] { 4 }, TimeSpan.FromMinutes(5));
                Assert.Equal(2L, proxy.NumberOfEntries());

                var record = proxy.Retrieve(first.RawIndex);
                Assert.Equal(new byte[] { 1, 2, 3 }, record.EncryptedPassword);
                Assert.Equal(first.Expires, record.Expires);
                Assert.Null(proxy.Retrieve(first.RawIndex));

                // Delete is one-way: the service may still be working on it when the call returns.
                proxy.Delete(second.RawIndex);
                for (var i = 0; i < 50 && proxy.NumberOfEntries() != 0; i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Equal(0L, proxy.NumberOfEntries());
            }
            finally
            {
                proxy.Abort();
                host.Abort();
            }
        }
    }
}
