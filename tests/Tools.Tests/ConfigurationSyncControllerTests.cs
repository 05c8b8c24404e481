using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation;
using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Xunit;

namespace Tools.Tests.ConfigurationReplication
{
    /// <summary>
    /// A cluster member's update from a source server (288's ConfigurationSyncController), with the source and the
    /// local synchroniser recorded, and the service's own registry state store.
    /// </summary>
    public class ConfigurationSyncControllerTests : IDisposable
    {
        readonly string config = Path.Combine(Path.GetTempPath(), "crsync-" + Guid.NewGuid().ToString("N") + ".config");

        public ConfigurationSyncControllerTests()
        {
            File.WriteAllText(config, $@"<configuration>
  <configSections>
    <sectionGroup name=""obrotro.deliveryservices"">
      <section name=""replicationServiceClient"" type=""{typeof(ConfigurationReplicationClientSettingsConfigurationSection).AssemblyQualifiedName}"" />
    </sectionGroup>
  </configSections>
  <obrotro.deliveryservices>
    <replicationServiceClient><clientEndpoint uri=""net.tcp://127.0.0.1:1/Obrotro/ConfigurationReplication"" authenticationMode=""none"" /></replicationServiceClient>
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

        [Fact]
        public void UpdateAppliesTheSourceConfigurationAndReportsEachStepToIt()
        {
            var source = new Source();
            var sync = new Sync();
            var store = new PersistServiceState();
            var level = Guid.NewGuid();

            Assert.Equal(UpdateStatus.Complete, ConfigurationSyncController.UpdateHostConfiguration(level, sync, source, store));

            Assert.Equal(new[] { "properties", "tenants", "certificates", "pools" }, sync.Calls.ToArray());
            Assert.Equal(new[] { UpdateStatus.InProgress, UpdateStatus.FrameworkProperties, UpdateStatus.FrameworkTenants, UpdateStatus.AdhocFolderFiles, UpdateStatus.Features, UpdateStatus.Certificates, UpdateStatus.RestartServices, UpdateStatus.Complete }, source.Notified.ToArray());
            Assert.Equal(100, source.LastProgress);
            Assert.Equal(level, store.GetSynchronisationLevel());
            Assert.Equal("source1", store.GetLastSyncSourceServer());
            Assert.Equal(UpdateStatus.Idle, ConfigurationSyncController.CurrentUpdateStatus);
        }

        [Fact]
        public void AFailedStepEndsTheUpdateInErrorAndKeepsTheLevel()
        {
            var store = new PersistServiceState();
            var before = store.GetSynchronisationLevel();
            var source = new Source();

            var error = Assert.Throws<InvalidOperationException>(() => ConfigurationSyncController.UpdateHostConfiguration(Guid.NewGuid(), new Sync { FailTenants = true }, source, store));

            Assert.Equal(UpdateStatus.Errored, source.Notified[source.Notified.Count - 1]);
            Assert.Equal(UpdateStatus.Errored, store.GetLastUpdateStatus());
            Assert.Equal(error.Message, store.GetLastSyncError());
            Assert.Equal(before, store.GetSynchronisationLevel());
            // The next update may start.
            Assert.Equal(UpdateStatus.Idle, ConfigurationSyncController.CurrentUpdateStatus);
        }

        class Source : IConfigurationReplication
        {
            public readonly List<UpdateStatus> Notified = new List<UpdateStatus>();
            public int LastProgress;
            public void RemoteServerSyncNotify(UpdateStatus status, int progress) { Notified.Add(status); LastProgress = progress; }
            public SynchronisationState GetServiceState() => new SynchronisationState("source1", UpdateStatus.InProgress, 0, UpdateStatus.Idle, null, DateTime.Now, DateTime.Now, null, Guid.Empty, null, 0, DateTime.Now);
            public FrameworkLevelProperties GetFrameworkLevelProperies() => new FrameworkLevelProperties();
            public FrameworkTenantsInfo GetFrameworkTenants() => new FrameworkTenantsInfo();
            public FeatureClassesInfo GetInstalledFeatureClasses() => new FeatureClassesInfo();
            public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints) => new CertificatesInfo("source1");
            public string GetFeatureConfigurationFile(Guid instanceId) => throw new NotImplementedException();
            public FeatureInstancesInfo GetInstantiatedFeatureClasses() => throw new NotImplementedException();
            public void StartUpdateAllServers() => throw new NotImplementedException();
            public void ClearClusterMemberDetailsCache() => throw new NotImplementedException();
            public void StartUpdateServer(string clusterMemberHostname) => throw new NotImplementedException();
            public IAsyncResult BeginUpdateConfiguration(Guid v, string e, AsyncCallback c, object s) => throw new NotImplementedException();
            public UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult) => throw new NotImplementedException();
            public string GetVersion() => throw new NotImplementedException();
            public void RemoveFromCluster() => throw new NotImplementedException();
            public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath) => throw new NotImplementedException();
            public ReplicationFileInfo GetReplicationFile(string file) => throw new NotImplementedException();
        }

        class Sync : IConfigurationSync
        {
            public readonly List<string> Calls = new List<string>();
            public bool FailTenants;
            public void SynchroniseFrameworkProperties(FrameworkLevelProperties p) => Calls.Add("properties");
            public void SynchroniseTenants(FrameworkTenantsInfo t) { if (FailTenants) throw new InvalidOperationException("tenant store unavailable"); Calls.Add("tenants"); }
            public int SynchroniseFeatures(FeatureClassesInfo c) => 0;
            public void SynchroniseCertificates(CertificatesInfo c) => Calls.Add("certificates");
            public void StartApplicationPools() => Calls.Add("pools");
            public void DetermineAdhocDirectoryFilesToSynchronise(string d, List<ReplicationFileInfo> r, ReplicationFileInfos n, ReplicationFileInfos x) { }
            public void SynchroniseDeletedReplicatedFolderFiles(ReplicationFileInfos d) { }
            public List<Guid> SynchroniseInstances(FeatureInstancesInfo i) => throw new NotImplementedException();
            public void SynchroniseGroups(FeatureClassesInfo c) => throw new NotImplementedException();
            public string GetLocalConfigurationFileHash(Guid i) => throw new NotImplementedException();
            public void SynchroniseConfigurationFiles(Guid i, string c) => throw new NotImplementedException();
            public string DetermineInstanceFilesToSynchronise(FeatureInstanceInfo i, ReplicationFileInfos n, ReplicationFileInfos d) => throw new NotImplementedException();
            public void SynchroniseUpdatedInstanceFile(string l, ReplicationFileInfo f, Guid t) => throw new NotImplementedException();
            public void SynchroniseDeletedInstanceFiles(string l, ReplicationFileInfos d, Guid t) => throw new NotImplementedException();
            public void SynchroniseReplicatedFolderFile(ReplicationFileInfo f) => throw new NotImplementedException();
            public void RemoveServersFromCluster() => throw new NotImplementedException();
        }
    }
}
