// The replication service's own contracts, absent from the delivered files, written from the members their callers use.
namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using Obrotro.DeliveryServices.Web.IISInterfaces;

    /// <summary>
    /// Reads the local directory groups' accounts for replication.
    /// </summary>
    public interface IAccountManager
    {
        AccountsForReplication GetAccountsForGroup(string groupName);

        void StartApplicationPool(string appPoolName);

        void SynchroniseApplicationPools(string groupName, AppPoolInfo appPool);

        void SynchroniseUserAccounts(string groupName, List<AccountInfo> accounts, List<AppPoolInfo> appPools);
    }

    /// <summary>
    /// Reads this server's configuration for the cluster members that pull it.
    /// </summary>
    public interface IServerConfiguration
    {
        string FeatureConfigurationFile(Guid instanceId);

        FrameworkTenantsInfo GetFrameworkTenants();

        FeatureClassesInfo InstalledFeatureClasses(IAccountManager directoryQuery);

        FeatureInstancesInfo InstantiatedFeatureClasses(IIISManager iisManager);

        CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints, string remoteHost);

        FrameworkLevelProperties GetFrameworkProperties();

        ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath);

        ReplicationFileInfo GetReplicationFile(string file);
    }
}

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;

    /// <summary>
    /// Applies a primary server's configuration to this server.
    /// </summary>
    public interface IConfigurationSync
    {
        void SynchroniseTenants(FrameworkTenantsInfo tenants);

        int SynchroniseFeatures(FeatureClassesInfo classes);

        List<Guid> SynchroniseInstances(FeatureInstancesInfo instances);

        void StartApplicationPools();

        void SynchroniseGroups(FeatureClassesInfo classes);

        string GetLocalConfigurationFileHash(Guid instanceId);

        void SynchroniseConfigurationFiles(Guid instanceId, string configFile);

        void SynchroniseCertificates(CertificatesInfo certificatesInfo);

        void SynchroniseFrameworkProperties(FrameworkLevelProperties frameworkProperties);

        string DetermineInstanceFilesToSynchronise(FeatureInstanceInfo instance, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles);

        void DetermineAdhocDirectoryFilesToSynchronise(string directory, List<ReplicationFileInfo> remoteFiles, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles);

        void SynchroniseUpdatedInstanceFile(string deployLocation, ReplicationFileInfo updatedFile, Guid featureClassType);

        void SynchroniseDeletedInstanceFiles(string deployLocation, ReplicationFileInfos deletedFiles, Guid featureClassType);

        void SynchroniseReplicatedFolderFile(ReplicationFileInfo fileData);

        void SynchroniseDeletedReplicatedFolderFiles(ReplicationFileInfos deletedFiles);

        void RemoveServersFromCluster();
    }
}

namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using System;
    using System.Collections.Generic;
    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

    /// <summary>
    /// The replication service's persisted synchronisation state, for this server and per cluster member.
    /// </summary>
    public interface IPersistServiceState
    {
        IList<string> GetServerNames();

        void SetLastSyncSourceServer(string lastSourceServer);

        void SetServerLastSyncSourceServer(string server, string lastSourceServer);

        string GetLastSyncSourceServer();

        void SetLastSyncStartTime(DateTime lastStart);

        void SetServerLastSyncStartTime(string server, DateTime lastStart);

        DateTime GetLastSyncStartTime();

        DateTime GetServerLastSyncStartTime(string server);

        void SetLastSyncEndTime(DateTime lastEnd);

        void SetLastNotificationTime(string server, DateTime lastNotify);

        DateTime GetLastNotificationTime(string server);

        void SetServerLastSyncEndTime(string server, DateTime lastEnd);

        DateTime GetLastSyncEndTime();

        DateTime GetServerLastSyncEndTime(string server);

        void SetLastSyncError(string errorMsg);

        void SetServerLastSyncError(string server, string errorMsg);

        string GetLastSyncError();

        string GetServerLastSyncError(string server);

        void SetLastUpdateStatus(ServiceStatus.UpdateStatus lastStatus);

        void SetServerLastUpdateStatus(string server, ServiceStatus.UpdateStatus lastStatus);

        void SetServerLastUpdateProgress(string server, int progress);

        int GetServerLastUpdateProgress(string server);

        ServiceStatus.UpdateStatus GetLastUpdateStatus();

        ServiceStatus.UpdateStatus GetServerLastUpdateStatus(string server);

        void SetSynchronisationLevel(Guid lastSyncLevel);

        Guid GetSynchronisationLevel();
    }
}
