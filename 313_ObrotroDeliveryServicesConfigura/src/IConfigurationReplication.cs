using System;
using System.Collections.Generic;
using System.ServiceModel;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Exposed service operations from the replication service
    /// </summary>
    [ServiceContract(Namespace = "http://localhost/Obrotro/DeliveryServices/ConfigurationReplication/")]
    public interface IConfigurationReplication
    {
        /// <summary>
        /// Retrives any feature configuration (web.config) file information for a specific featureInstance
        /// </summary>
        /// <param name="instanceId">The ID of the feature class to retrieve</param>
        /// <returns>The configuration file information</returns>
        [OperationContract]
        string GetFeatureConfigurationFile(Guid instanceId);

        /// <summary>
        /// Returns a collection of FrameworkTenantInfo objects representing Framework Tenants
        /// </summary>
        /// <returns>Collection of FrameworkTenantInfo objects representing Framework Tenants</returns>
        [OperationContract]
        FrameworkTenantsInfo GetFrameworkTenants();

        /// <summary>
        /// Get a list of returns FeatureClasses which is installed on this storefront instance.
        /// </summary>
        /// <returns>A FeatureClassesInfo list.</returns>
        [OperationContract]
        FeatureClassesInfo GetInstalledFeatureClasses();

        /// <summary>
        /// Get a list of FeatureInstances which are either deployed or not by the consumer.
        /// </summary>
        /// <remarks> A intantiated instance maybe not be not deployed (active on the IIS/IIS Express website) but still part of replication.
        /// </remarks>
        /// <returns>A list of FeatureInstances</returns>
        [OperationContract]
        FeatureInstancesInfo GetInstantiatedFeatureClasses();

        /// <summary>
        /// Update all servers within the Storefront cluster.
        /// </summary>
        [OperationContract]
        void StartUpdateAllServers();

        /// <summary>
        /// Clears any temp/static credentials which have been cached by the replication service.
        /// </summary>
        [OperationContract]
        void ClearClusterMemberDetailsCache();

        /// <summary>
        /// Update a server within the Storefront cluster.
        /// </summary>
        [OperationContract]
        void StartUpdateServer(string clusterMemberHostname);

        /// <summary>
        /// Update this server with information from another cluster member.
        /// </summary>
        /// <param name="synchronisationVersion">The expected version of the synchronisation targeted to this cluster member.</param>
        /// <param name="serverEndPoint"> End point for the cluster member location.</param>
        /// <returns>Returns the status of the update operation</returns>
        [OperationContract(AsyncPattern = true)]
        IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state);
        /// <summary>
        /// Completes BeginUpdateConfiguration and returns the status the update ended in. Under the
        /// WCF async pattern this method needs no OperationContract attribute of its own.
        /// </summary>
        UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult);

        /// <summary>
        /// Returns the status of the replication operation.
        /// </summary>
        /// <returns>The state of the replication operation.</returns>
        [OperationContract]
        SynchronisationState GetServiceState();

        /// <summary>
        /// Returns the service version
        /// </summary>
        /// <returns>The service version.</returns>
        [OperationContract]
        string GetVersion();

        /// <summary>
        /// Remove the current server from the storefront cluster
        /// </summary>
        [OperationContract]
        void RemoveFromCluster();

        /// <summary>
        /// If a certificate is missing from the cluter member -- this method should be used to sync the data.
        /// The method calls requires RemoteServerSyncNotify to let the main cluster member know of changes
        /// </summary>
        /// <param name="excludeCertThumbprints">The exclude cert thumbprints.</param>
        /// <returns></returns>
        [OperationContract]
        CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints);

        /// <summary>
        /// Return the Framework Level Properties
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        FrameworkLevelProperties GetFrameworkLevelProperies();
        
        /// <summary>
        /// Get the web.config file for the given instance
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="templatePath">The template path for the specific instance</param>
        /// <returns>File information</returns>
        [OperationContract]
        ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath);
        
        /// <summary>
        /// Returns file information for a given path.
        /// </summary>
        /// <param name="file">The UNC file path</param>
        /// <returns>Representation of the file</returns>
        [OperationContract]
        ReplicationFileInfo GetReplicationFile(string file);

        /// <summary>
        /// This method used by a member within a cluster during 'Certificates' phase of synchronisation
        /// Allowing it to notify the main cluster member when changes have been made during sync.
        /// </summary>
        /// <param name="status">the status of sync on the remote server</param>
        /// <param name="progress">The progress of sync on the remote server</param>
        [OperationContract]
        void RemoteServerSyncNotify(UpdateStatus status, int progress);
    }
}
