namespace Framework.Tests.CredentialWallet
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using Castle.DynamicProxy;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CredentialWallet.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Contract;
    using Obrotro.DeliveryServices.CredentialWallet.InMemory.Replication;
    using Obrotro.DeliveryServices.CredentialWallet.Metrics;
    using Obrotro.DeliveryServices.WindsorServiceLocator;
    using Xunit;

    /// <summary>
    /// The in-memory wallet as the wallet service's startup module builds it: settings from the host's
    /// inMemoryCredentialWallet section, the replication factory resolved by the name the section gives.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class InMemoryCredentialWalletTests : IDisposable
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ds-imw-" + Guid.NewGuid().ToString("N") + ".config");
        private readonly string factoryName = "meshReplicationFactory-" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(file);
        }

        private InMemoryCredentialWalletSettings Settings(string attributes, string endpoint)
        {
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections><sectionGroup name=\"obrotro.deliveryservices\">" +
                "<section name=\"inMemoryCredentialWallet\" type=\"Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration.InMemoryWalletConfigSection, Obrotro.DeliveryServices.CredentialWallet.InMemory.Configuration\" />" +
                "</sectionGroup></configSections><obrotro.deliveryservices><inMemoryCredentialWallet replicationFactory=\"" + factoryName + "\" " + attributes + ">" +
                endpoint + "</inMemoryCredentialWallet></obrotro.deliveryservices></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            return new InMemoryConfigurationParser().CreateInMemoryCredentialWalletSettings();
        }

        private static void Register(IReplicationChannelFactory factory, string name)
        {
            WindsorServiceLocatorInitializer.Initialize();
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<IReplicationChannelFactory>().Named(name).Instance(factory));
        }

        [Fact]
        public void WalletStoresRetrievesAndDeletesEntries()
        {
            var wallet = new InMemoryWallet(new CredentialWalletMetrics(), new InMemoryCredentialWalletSettings());

            var record = wallet.Store(new byte[] { 1, 2, 3 }, TimeSpan.FromMinutes(5));

            Assert.IsType<ConcurrentWallet>(wallet.InnerWallet);
            Assert.Equal(new byte[] { 1, 2, 3 }, wallet[record.Index].EncryptedPassword);
            Assert.Equal(1, wallet.NumberOfEntries);
            Assert.Null(wallet.Store(new byte[0], TimeSpan.FromMinutes(5)));

            wallet.Delete(record.Index);
            Assert.Throws<KeyNotFoundException>(() => wallet[record.Index]);
            Assert.Throws<KeyNotFoundException>(() => wallet[new Index()]);
        }

        [Fact]
        public void ExpiredEntriesAreRefusedAndPurged()
        {
            var wallet = new InMemoryWallet(new CredentialWalletMetrics(), new InMemoryCredentialWalletSettings());
            var live = wallet.Store(new byte[] { 1 }, TimeSpan.FromMinutes(5));
            var expired = ((ConcurrentWallet)wallet.InnerWallet).Store(new Entry(DateTime.UtcNow.AddDays(-1), new byte[] { 2 }));

            Assert.Throws<KeyNotFoundException>(() => wallet[expired]);
            Assert.Equal(2, wallet.NumberOfEntries);

            wallet.Purge();
            Assert.Equal(1, wallet.NumberOfEntries);
            Assert.Equal(new byte[] { 1 }, wallet[live.Index].EncryptedPassword);
        }

        [Fact]
        public void ReplicatedWalletsSynchroniseOnStartAndCopyWrites()
        {
            var settings = Settings("replicateOnWrite=\"true\" delayStart=\"00:00:00\"",
                "<endpoint uri=\"net.p2p://Obrotro/CredentialWallet\"><authentication mode=\"none\" /></endpoint>");
            Register(new Mesh(), factoryName);

            var first = new InMemoryWallet(new CredentialWalletMetrics(), settings);
            var held = first.Store(new byte[] { 7 }, TimeSpan.FromMinutes(5));
            var second = new InMemoryWallet(new CredentialWalletMetrics(), settings);

            // The second wallet fetched what the first held when it joined the mesh.
            Assert.IsType<ReplicatedWallet>(second.InnerWallet);
            Assert.Equal(new byte[] { 7 }, second[held.Index].EncryptedPassword);

            var written = second.Store(new byte[] { 8 }, TimeSpan.FromMinutes(5));
            Assert.Equal(new byte[] { 8 }, first[written.Index].EncryptedPassword);

            first.Delete(held.Index);
            Assert.Throws<KeyNotFoundException>(() => second[held.Index]);
        }

        [Fact]
        public void WalletStillServesWhenTheMeshCannotStart()
        {
            // The feature's endpoint as merged, without authentication: windows, which net.p2p refuses.
            var settings = Settings("replicateOnWrite=\"true\" delayStart=\"00:00:00\"",
                "<endpoint uri=\"net.p2p://Obrotro/CredentialWallet\" />");
            Register(new MeshReplicationFactory(settings), factoryName);

            var wallet = new InMemoryWallet(new CredentialWalletMetrics(), settings);

            Assert.Null(((ReplicatedWallet)wallet.InnerWallet).Channel);
            var record = wallet.Store(new byte[] { 9 }, TimeSpan.FromMinutes(5));
            Assert.Equal(new byte[] { 9 }, wallet[record.Index].EncryptedPassword);
        }

        /// <summary>
        /// An in-process mesh (the peer channel doesn't run under Mono): each call goes to every other node.
        /// </summary>
        private sealed class Mesh : IReplicationChannelFactory, IInterceptor
        {
            private readonly List<IReplicationNode> nodes = new List<IReplicationNode>();
            private readonly Dictionary<object, IReplicationNode> senders = new Dictionary<object, IReplicationNode>();

            public IReplicationChannel Create(IReplicationNode replicationNode)
            {
                var channel = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IReplicationChannel>(this);
                nodes.Add(replicationNode);
                senders[channel] = replicationNode;
                return channel;
            }

            public void Intercept(IInvocation invocation)
            {
                if (invocation.Method.DeclaringType == typeof(IReplicationService))
                {
                    foreach (var node in nodes.Where(node => node != senders[invocation.Proxy]).ToList())
                    {
                        invocation.Method.Invoke(node, invocation.Arguments);
                    }
                }
                else if (invocation.Method.Name == "get_State")
                {
                    invocation.ReturnValue = CommunicationState.Opened;
                }
            }
        }
    }
}
