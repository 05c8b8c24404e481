namespace Framework.Tests.DataStore
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using Obrotro.DeliveryServices.DataStore.BL;
    using Obrotro.DeliveryServices.DataStore.Contract;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Xunit;

    public class ObrotroDeliveryServicesDataStoreTests
    {
        [Fact]
        public void Manager_HandsOutMemberClientThatReachesItsService()
        {
            var port = FreePort();
            using (var host = new ServiceHost(new MemoryDataStore()))
            {
                host.AddServiceEndpoint(typeof(IRemoteDataStore), new BasicHttpBinding(), "http://127.0.0.1:" + port + "/Obrotro/DataStore");
                host.Open();
                var manager = new RemoteDataStoreManager(Endpoint("http://localhost:" + port + "/Obrotro/DataStore"), new Parser(1, Member("127.0.0.1", "node1")));

                Assert.False(manager.TryGetClient(manager.GetServiceKey("node2"), out _));
                Assert.True(manager.TryGetClient(manager.GetServiceKey("NODE1"), out var client));
                Assert.Equal(Status.Success, client.Update("k", "v").Status);
                Assert.Equal("v", client.Retrieve("k").Data);
            }
        }

        [Fact]
        public void Client_UnreachableServiceGivesNoResult()
        {
            var manager = new RemoteDataStoreManager(Endpoint("http://localhost:" + FreePort() + "/Obrotro/DataStore"), new Parser(1, Member("127.0.0.1", "node1")));
            Assert.True(manager.TryGetClient(manager.GetServiceKey("node1"), out var client));
            Assert.Null(client.Retrieve("k"));
        }

        [Fact]
        public void Update_RereadsOnlyNewerFileAndKeepsClientsWhenEmpty()
        {
            var parser = new Parser(5, Member("hostA", "node1"));
            var manager = new RemoteDataStoreManager(Endpoint("net.tcp://localhost:8090/Obrotro/DataStore"), parser);

            parser.Members = new List<ClusterMember> { Member("hostB", "node2") };
            manager.Update();
            Assert.True(manager.TryGetClient(manager.GetServiceKey("node1"), out _));

            parser.Time = 6;
            parser.Members = new List<ClusterMember>();
            manager.Update();
            Assert.True(manager.TryGetClient(manager.GetServiceKey("node1"), out _));

            parser.Time = 7;
            parser.Members = new List<ClusterMember> { Member("hostB", "node2") };
            manager.Update();
            Assert.False(manager.TryGetClient(manager.GetServiceKey("node1"), out _));
            Assert.True(manager.TryGetClient(manager.GetServiceKey("node2"), out var client));
            Assert.Equal("net.tcp://hostb:8090/Obrotro/DataStore", client.ToString());
        }

        private static ClientEndpointBase Endpoint(string uri)
        {
            var timeout = TimeSpan.FromSeconds(10);
            return new ClientEndpointBase { Uri = new Uri(uri), AuthenticationMode = AuthenticationMode.none, OpenTimeout = timeout, CloseTimeout = timeout, SendTimeout = timeout };
        }

        private static ClusterMember Member(string hostname, string serverName)
        {
            return new ClusterMember { Hostname = hostname, ServerName = serverName };
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private class Parser : IClusterManagementConfigFileParser
        {
            public Parser(long time, params ClusterMember[] members)
            {
                Time = time;
                Members = new List<ClusterMember>(members);
            }

            public long? Time { get; set; }

            public List<ClusterMember> Members { get; set; }

            public long? GetLastUpdatedFileTimeUtc() => Time;

            public List<ClusterMember> ParseClusterMembers() => Members;
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        private class MemoryDataStore : IRemoteDataStore
        {
            private readonly Dictionary<string, string> records = new Dictionary<string, string>();

            public DataStoreResult Retrieve(string key) => DataStoreResult.CreateDataResult(records[key]);

            public DataStoreResult Update(string key, string data)
            {
                records[key] = data;
                return DataStoreResult.CreateKeyResult(key);
            }
        }
    }
}
