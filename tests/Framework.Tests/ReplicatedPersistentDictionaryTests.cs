namespace Framework.Tests.ReplicatedPersistentDictionary
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.PeerResolvers;
    using Castle.DynamicProxy;
    using Obrotro.DeliveryServices.Configuration.Helpers;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary;
    using Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration;
    using Obrotro.StoreFront.Model.WindowsServices.SubscriptionStore;
    using Xunit;

    /// <summary>
    /// The replicated stores as a host configures them (a collection of stores in a section), and the
    /// persistent dictionary that a store's service derives from the replicated dictionary base.
    /// </summary>
    [Collection("DeliveryServicesConfiguration")]
    public sealed class ReplicatedPersistentDictionaryTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ds-rpd-" + Guid.NewGuid().ToString("N"));

        public ReplicatedPersistentDictionaryTests()
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("DS_RPD_TEST", folder);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            Directory.Delete(folder, true);
        }

        private PersistentDictionaryCollection Stores()
        {
            var file = Path.Combine(folder, "host.config");
            File.WriteAllText(file,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><configSections>" +
                "<section name=\"replicatedStores\" type=\"Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration.PersistentDictionariesConfigSection, Obrotro.DeliveryServices.ReplicatedPersistentDictionary.Configuration\" />" +
                "</configSections><replicatedStores>" +
                "<add name=\"Store1\" location=\"%DS_RPD_TEST%/Store1\"><replication replicate=\"true\" chunkSize=\"0\" periodicSync=\"00:00:00\">" +
                "<endpoint uri=\"net.p2p://Obrotro/Store1\"><authentication mode=\"none\" /></endpoint></replication></add>" +
                "<add name=\"Store2\" location=\"%DS_RPD_TEST%/Store2\" flush=\"00:01:00\" />" +
                "</replicatedStores></configuration>");
            ConfigurationUtil.ReadConfigurationFromFile(file);
            return ((PersistentDictionariesConfigSection)ConfigurationUtil.GetSection("replicatedStores")).Dictionaries;
        }

        [Fact]
        public void StoreSettingsComeFromTheStoresSection()
        {
            var settings = Stores().PersistentDictionarySettingsDictionary;

            var first = settings["Store1"];
            Assert.Equal(folder + "/Store1", first.Location);
            Assert.Equal(TimeSpan.FromMinutes(15), first.FlushInterval);
            Assert.True(first.ReplicationSettings.Replicate);
            Assert.Equal(100, first.ReplicationSettings.ChunkSize);
            Assert.True(first.ReplicationSettings.IsReplicationStartDelayed);
            Assert.False(first.ReplicationSettings.IsPeriodicallySynchronising);
            Assert.Equal(new Uri("net.p2p://Obrotro/Store1"), first.ReplicationSettings.Endpoint.Uri);
            Assert.Equal(PeerResolverMode.Pnrp, first.ReplicationSettings.ResolverSettings.Mode);

            Assert.Equal(TimeSpan.FromMinutes(1), settings["Store2"].FlushInterval);
            Assert.False(settings["Store2"].ReplicationSettings.Replicate);
            Assert.Throws<ConfigurationErrorsException>(() => new PersistentDictionarySettingsParser("noSuchSection").CreateSettings());
        }

        [Fact]
        public void StoresRoundTripThroughTheConfigurationModel()
        {
            var stores = (ReplicatedDataStores)Stores().Get();
            Assert.Equal("%DS_RPD_TEST%/Store1", stores[0].Location);
            Assert.Equal(0, stores[0].Replication.ChunkSize);

            var copy = new PersistentDictionaryCollection();
            copy.Set(stores);

            var again = (ReplicatedDataStores)copy.Get();
            Assert.Equal(new[] { "Store1", "Store2" }, again.Select(store => store.Name));
            Assert.Equal(TimeSpan.FromMinutes(1), again[1].Flush);
            Assert.Equal(new Uri("net.p2p://Obrotro/Store1"), again[0].Replication.Endpoint.Uri);
            Assert.Throws<NullReferenceException>(() => copy.Set(new ReplicatedDataStore()));
        }

        private PersistentDictionarySettings Settings(string name, TimeSpan flush)
        {
            return new PersistentDictionarySettings { Location = Path.Combine(folder, name), FlushInterval = flush, ReplicationSettings = new ReplicationSettings() };
        }

        [Fact]
        public void StoreKeepsItsEntriesOnDisk()
        {
            var store = new Store(Settings("a", TimeSpan.FromMilliseconds(100)));
            store.Add("written", 1);
            System.Threading.Thread.Sleep(1000);

            // Flushed by the periodic writer while the store is open, and by Stop.
            Assert.Equal(1, new Microsoft.Isam.Esent.Collections.Generic.PersistentDictionary<string, int>(store.Settings.Location)["written"]);
            store.Add("stopped", 2);
            store.Stop();

            var reopened = new Store(Settings("a", TimeSpan.Zero));
            Assert.Equal(new[] { "stopped", "written" }, reopened.Items.Keys);
            reopened.Dispose();
        }

        [Fact]
        public void StoresFetchWhatTheirPeersHoldWhenTheySynchronise()
        {
            var first = new Store(Settings("first", TimeSpan.Zero));
            var second = new Store(Settings("second", TimeSpan.Zero));
            first.Add("k1", 1);

            // Without a mesh node nothing is asked.
            second.Synchronise();
            Assert.False(second.FirstSynchroniseStarted);

            var mesh = new Mesh();
            mesh.Join(first);
            mesh.Join(second);

            // The first synchronisation runs while the mesh is still offline; later ones wait for it.
            second.Synchronise();
            Assert.Equal(1, second.Items["k1"]);
            first.Add("k2", 2);
            second.Synchronise();
            Assert.False(second.Items.ContainsKey("k2"));

            mesh.IsOnline = true;
            second.Synchronise();
            Assert.Equal(2, second.Items["k2"]);
            first.Dispose();
            second.Dispose();
        }

        [ServiceContract(CallbackContract = typeof(IEntrySync))]
        public interface IEntrySync
        {
            [OperationContract(IsOneWay = true)]
            void RequestContent(Guid syncId);

            [OperationContract(IsOneWay = true)]
            void Content(Guid syncId, string[] keys, int[] values);
        }

        public interface IEntrySyncChannel : IEntrySync, IClientChannel
        {
        }

        /// <summary>
        /// A store as a service derives one: it asks its peers for their entries and adds those it lacks.
        /// </summary>
        public sealed class Store : ReplicatedPersistentDictionary<IEntrySyncChannel, string, int>, IEntrySync
        {
            public Store(PersistentDictionarySettings settings) : base(settings, "TestStore")
            {
            }

            public IDictionary<string, int> Items
            {
                get { return Entries; }
            }

            public void Add(string key, int value)
            {
                Entries[key] = value;
                LastUpdate = SystemTime.Now;
            }

            public void Join(IEntrySyncChannel node)
            {
                MeshNode = node;
            }

            protected override void RequestEntryInfo()
            {
                MeshNode.RequestContent(SynchronisationId);
            }

            public void RequestContent(Guid syncId)
            {
                if (syncId != SynchronisationId)
                {
                    MeshNode.Content(SynchronisationId, Entries.Keys.ToArray(), Entries.Values.ToArray());
                }
            }

            public void Content(Guid syncId, string[] keys, int[] values)
            {
                for (var i = 0; syncId != SynchronisationId && i < keys.Length; i++)
                {
                    Add(keys[i], values[i]);
                }
            }
        }

        /// <summary>
        /// An in-process mesh (the peer channel doesn't run under Mono): each call goes to every other store.
        /// </summary>
        private sealed class Mesh : IInterceptor, IOnlineStatus
        {
            private readonly Dictionary<object, Store> stores = new Dictionary<object, Store>();

            public event EventHandler Online
            {
                add { }
                remove { }
            }

            public event EventHandler Offline
            {
                add { }
                remove { }
            }

            public bool IsOnline { get; set; }

            public void Join(Store store)
            {
                var node = new ProxyGenerator().CreateInterfaceProxyWithoutTarget<IEntrySyncChannel>(this);
                stores[node] = store;
                store.Join(node);
            }

            public void Intercept(IInvocation invocation)
            {
                if (invocation.Method.DeclaringType == typeof(IEntrySync))
                {
                    foreach (var store in stores.Where(pair => pair.Key != invocation.Proxy).Select(pair => pair.Value).ToList())
                    {
                        invocation.Method.Invoke(store, invocation.Arguments);
                    }
                }
                else if (invocation.Method.Name == "get_State")
                {
                    invocation.ReturnValue = CommunicationState.Opened;
                }
                else if (invocation.Method.Name == "GetProperty")
                {
                    invocation.ReturnValue = invocation.GenericArguments[0] == typeof(IOnlineStatus) ? this : null;
                }
            }
        }
    }
}
