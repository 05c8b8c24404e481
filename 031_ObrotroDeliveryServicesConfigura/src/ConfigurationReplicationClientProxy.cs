namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy
{
    using System;
    using System.ServiceModel;
    using System.Collections.Generic;

    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;

    /// <summary>
    /// Thin WCF client. Every member forwards straight to the channel, with no tracing, error
    /// handling or closing; ConfigurationReplicationProxyWrapper adds those. It implements the
    /// contract itself, so callers can hold either type as IConfigurationReplication.
    /// </summary>
    public class ConfigurationReplicationClientProxy : ClientBase<IConfigurationReplication>, IConfigurationReplication
    {
        /// <summary>
        /// ClientBase takes the binding and address from the application's endpoint configuration.
        /// The message limits below are therefore not applied on this path.
        /// </summary>
        public ConfigurationReplicationClientProxy()
        {
            
        }

        /// <summary>
        /// The limits are set on the binding object the caller passed in. Binding is a reference
        /// type, so that caller's instance is changed too and carries the new limits into any later
        /// use.
        /// </summary>
        public ConfigurationReplicationClientProxy(System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
            // Whole settings files and certificate lists travel in a single message. String, array
            // and message size caps are raised to Int32.MaxValue (2147483647, about 2 GB). The
            // HTTP bindings also switch to Mtom, which sends binary content as raw MIME parts
            // instead of base64 text. Binding types not matched here keep their own limits.
            if (binding is System.ServiceModel.BasicHttpBinding)
            {
                ((BasicHttpBinding)(binding)).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                ((BasicHttpBinding)(binding)).MaxReceivedMessageSize = 2147483647;
                ((BasicHttpBinding)(binding)).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                ((BasicHttpBinding)(binding)).MessageEncoding = WSMessageEncoding.Mtom;
            }
            else if (binding is System.ServiceModel.WSHttpBinding)
            {
                ((WSHttpBinding)binding).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                ((WSHttpBinding)binding).MaxReceivedMessageSize = 2147483647;
                ((WSHttpBinding)binding).MessageEncoding = WSMessageEncoding.Mtom;
                ((WSHttpBinding)binding).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                ((WSHttpBinding)(binding)).MessageEncoding = WSMessageEncoding.Mtom;
            }
            else if (binding is System.ServiceModel.NetNamedPipeBinding)
            {
                ((NetNamedPipeBinding)(binding)).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                ((NetNamedPipeBinding)(binding)).MaxReceivedMessageSize = 2147483647;
                ((NetNamedPipeBinding)(binding)).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            }
            else if (binding is System.ServiceModel.NetTcpBinding)
            {
                ((NetTcpBinding)(binding)).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                ((NetTcpBinding)(binding)).MaxReceivedMessageSize = 2147483647;
                ((NetTcpBinding)(binding)).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            }
            else if (binding is System.ServiceModel.NetPeerTcpBinding)
            {
                ((NetPeerTcpBinding)(binding)).ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                ((NetPeerTcpBinding)(binding)).MaxReceivedMessageSize = 2147483647;
                ((NetPeerTcpBinding)(binding)).ReaderQuotas.MaxArrayLength = Int32.MaxValue;
            }
            // Set for every binding, including types that matched none of the branches above. Send
            // and open timeouts keep their defaults.
            binding.ReceiveTimeout = TimeSpan.FromMinutes(5);
        }
        
        /// <summary>
        /// Returns the feature configuration file
        /// </summary>
        /// <param name="instanceId">The instance id of feature</param>
        /// <returns></returns>
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            return Channel.GetFeatureConfigurationFile(instanceId);
        }

        /// <summary>
        /// Returns the available framework tenants
        /// </summary>
        /// <returns></returns>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            return Channel.GetFrameworkTenants();
        }

        /// <summary>
        /// Returns the installed feature classes
        /// </summary>
        /// <returns></returns>
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            return Channel.GetInstalledFeatureClasses();
        }

        /// <summary>
        /// Returns the instantiated feature class instances
        /// </summary>
        /// <returns></returns>
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            return Channel.GetInstantiatedFeatureClasses();
        }

        /// <summary>
        /// Returns the store front version
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            return Channel.GetVersion();
        }

        /// <summary>
        /// Removes this server from the current cluster and joins a new cluster with a single member (being this server)
        /// </summary>
        public void RemoveFromCluster()
        {
            Channel.RemoveFromCluster();
        }

        /// <summary>
        /// Removes all of the cluster members from the ManageBllService's cache of cluster member details
        /// </summary>
        public void ClearClusterMemberDetailsCache()
        {
            Channel.ClearClusterMemberDetailsCache();
        }

        /// <summary>
        /// Initiates the replication process to all the servers in the service cluster asynchronously
        /// </summary>
        public void StartUpdateAllServers()
        {
            Channel.StartUpdateAllServers();
        }

        /// <summary>
        /// Starts replication on a destination store front service
        /// </summary>
        /// <param name="clusterMemberHostname"></param>
        public void StartUpdateServer(string clusterMemberHostname)
        {
            Channel.StartUpdateServer(clusterMemberHostname);
        }

        /// <summary>
        /// Launches the remote replication process. Client should use async calls to invoke this method.
        /// </summary>
        /// <param name="synchronisationVersion">The synchronisation version to be updated</param>
        /// <param name="serverEndPoint"></param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state)
        {
            // The IAsyncResult returned here is only valid with EndUpdateConfiguration on this
            // same proxy instance. The proxy must stay open until End is called.
            return Channel.BeginUpdateConfiguration(synchronisationVersion, serverEndPoint, callback, state);
        }

        /// <summary>
        /// Launches the remote replication process. Client should use async calls to invoke this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation's state.</param>
        /// <returns></returns>
        public ServiceStatus.UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            return Channel.EndUpdateConfiguration(asyncResult);
        }

        /// <summary>
        /// Returns the replication state of the service
        /// </summary>
        /// <returns>Returns the replication state of the service</returns>
        public ServiceStatus.SynchronisationState GetServiceState()
        {
            return Channel.GetServiceState();
        }

        /// <summary>
        /// Returns all the certificates signed with the store signing certificate, upon sender request provides the "missing" only. Instance affiliated profile certificates are not supported in this version
        /// </summary>
        /// <param name="excludeCertThumbprints">List of cert thumbprints to exclude from the results</param>
        /// <returns></returns>
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints)
        {
            return Channel.GetMissingStoreCertificates(excludeCertThumbprints);
        }

        /// <summary>
        /// Returns the framework level properties
        /// </summary>
        /// <returns></returns>
        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            return Channel.GetFrameworkLevelProperies();
        }

        /// <summary>
        /// Returns the instance specific file
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="templatePath">The file path</param>
        /// <returns>The replication file data</returns>
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            return Channel.GetInstanceFile(instanceId, templatePath);
        }

        /// <summary>
        /// Returns the file requested
        /// </summary>
        /// <param name="file">The file path</param>
        /// <returns>The replication file data</returns>
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            return Channel.GetReplicationFile(file);
        }

        /// <summary>
        /// the remote server sends the synchronisation progress updates to this method.
        /// </summary>
        /// <param name="status">The update status</param>
        /// <param name="progress">The progress as a percent.</param>
        public void RemoteServerSyncNotify(ServiceStatus.UpdateStatus status, int progress)
        {
            // Status and progress are passed through unchecked; no progress range is enforced on
            // this side.
            Channel.RemoteServerSyncNotify(status, progress);
        }
    }
}
