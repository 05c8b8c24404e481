using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Factories;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Xunit;

namespace Framework.Tests.ConfigurationReplication
{
    // The client proxy of the configuration replication service, against an in-process service on a free port.
    public class ConfigurationReplicationClientProxyTests : IDisposable
    {
        readonly int port;
        readonly string config = Path.Combine(Path.GetTempPath(), "crclient-" + Guid.NewGuid().ToString("N") + ".config");

        public ConfigurationReplicationClientProxyTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            File.WriteAllText(config, $@"<configuration>
  <configSections>
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""replicationServiceClient"" type=""{typeof(Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.ConfigurationReplicationClientSettingsConfigurationSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <obrotro.deliveryservices>
    <replicationServiceClient><clientEndpoint uri=""net.tcp://127.0.0.1:{port}/replication"" authenticationMode=""none"" portSharingEnabled=""false"" /></replicationServiceClient>
  </obrotro.deliveryservices>
</configuration>");
            ConfigurationUtil.OverrideConfiguration = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = config }, ConfigurationUserLevel.None);
        }

        public void Dispose()
        {
            ConfigurationUtil.OverrideConfiguration = null;
            File.Delete(config);
        }

        static ConfigurationReplicationProxyWrapper Wrapper() =>
            new ConfigurationReplicationProxyWrapper(new ConfigurationReplicationClientSettingsConfigurationParser().CreateConfigurationReplicationClientSettings());

        ServiceHost Host()
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var host = new ServiceHost(typeof(Service));
            host.AddServiceEndpoint(typeof(IConfigurationReplication), binding, $"net.tcp://127.0.0.1:{port}/replication");
            host.Open();
            return host;
        }

        [Fact]
        public void CallsGoThroughConfiguredEndpoint()
        {
            using (var host = Host())
            {
                Assert.Equal("7.1", Wrapper().GetVersion());
                host.Close();
            }
        }

        [Fact]
        public void ConfigurationUpdateReportsRemoteStatusOrFaulted()
        {
            using (var host = Host())
            {
                Assert.Equal(UpdateStatus.Complete, Update().ResultStatus);
                host.Close();
            }
            var failed = Update();
            Assert.Equal(UpdateStatus.Faulted, failed.ResultStatus);
            Assert.NotEmpty(failed.ErrorMessage);
        }

        static UpdateEventArgs Update()
        {
            UpdateEventArgs result = null;
            var done = new ManualResetEvent(false);
            var wrapper = Wrapper();
            wrapper.ExecuteConfigurationUpdateCompleted += (s, e) => { result = e; done.Set(); };
            wrapper.ExecuteConfigurationUpdate(Guid.NewGuid(), "http://member/");
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Equal("http://member/", result.ServerEndPoint);
            return result;
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        public class Service : IConfigurationReplication
        {
            public string GetVersion() => "7.1";

            public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state)
            {
                var r = new GetUpdateConfigurationAsyncResult(callback, state) { ServerEndPoint = serverEndPoint, UpdateStatusResult = UpdateStatus.Complete };
                ThreadPool.QueueUserWorkItem(_ => r.OnCompleted());
                return r;
            }

            public UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult) => ((GetUpdateConfigurationAsyncResult)asyncResult).UpdateStatusResult;

            public string GetFeatureConfigurationFile(Guid instanceId) => throw new NotImplementedException();
            public FrameworkTenantsInfo GetFrameworkTenants() => throw new NotImplementedException();
            public FeatureClassesInfo GetInstalledFeatureClasses() => throw new NotImplementedException();
            public FeatureInstancesInfo GetInstantiatedFeatureClasses() => throw new NotImplementedException();
            public void StartUpdateAllServers() => throw new NotImplementedException();
            public void ClearClusterMemberDetailsCache() => throw new NotImplementedException();
            public void StartUpdateServer(string clusterMemberHostname) => throw new NotImplementedException();
            public SynchronisationState GetServiceState() => throw new NotImplementedException();
            public void RemoveFromCluster() => throw new NotImplementedException();
            public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints) => throw new NotImplementedException();
            public FrameworkLevelProperties GetFrameworkLevelProperies() => throw new NotImplementedException();
            public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath) => throw new NotImplementedException();
            public ReplicationFileInfo GetReplicationFile(string file) => throw new NotImplementedException();
            public void RemoteServerSyncNotify(UpdateStatus status, int progress) => throw new NotImplementedException();
        }
    }
}
