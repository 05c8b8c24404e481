using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Security.Permissions;
using Obrotro.DeliveryServices.ConfigurationReplication.BL;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.Framework.Abstractions;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.ConfigurationReplication.Configuration;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using CDiagnostics = Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation;
using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;


namespace Obrotro.DeliveryServices.ConfigurationReplication.WCF
{

    /// <summary>
    /// Service for inter server configuration replication and control.
    /// </summary>
    [ServiceBehavior(UseSynchronizationContext = false, InstanceContextMode = InstanceContextMode.PerCall, IncludeExceptionDetailInFaults = true)]
    public class ConfigurationReplication : IConfigurationReplication
    {
        #region Members

        /// <summary>
        /// Tracer.
        /// </summary>
        private static readonly CDiagnostics.Tracer Tracer = ConfigurationReplicationTracer.Tracer;
       
        /// <summary>
        /// Server configuration reader.
        /// </summary>
        private IServerConfiguration configurationReader;

        /// <summary>
        /// RemoteHostname.
        /// </summary>        
        private string remoteHostname;

        #endregion

        #region Public Methods


        /// <summary>
        /// Runs once per AppDomain, so the state store and local version are shared by all per-call
        /// instances; VerifyIsAuthorized compares every caller's version against the value captured
        /// here.
        /// </summary>
        static ConfigurationReplication()
        {
            PersistServiceState = new PersistServiceState();
            LocalPlatformVersion = FrameworkControllerBase.FrameworkVersion;

        }

        /// <summary>
        /// Gets Local Platform Version.
        /// </summary>
        static Version LocalPlatformVersion { get; set; }

        /// <summary>
        /// Gets or Sets Persist Service State.
        /// </summary>
        static internal IPersistServiceState PersistServiceState { get;private set; }

        /// <summary>
        /// Gets the remote procedure hostname.
        /// </summary>
        string RemoteHostname
        {
            // Reads the DeliveryServicesHostname header on first use and caches it in the field.
            // With PerCall instancing the cache lasts one operation, and while the header is
            // missing each read retries and throws RemoteHostNameUnavailable.
            get { return remoteHostname ?? (remoteHostname = GetRemoteHostname()); }
        }

        /// <summary>
        /// Local configuration.
        /// </summary>
        private IServerConfiguration ConfigurationReader
        {
            get
            {
                try
                {
                    // The reader is built lazily, so operations that never touch
                    // ConfigurationReader, such as StartUpdateAllServers, do not fetch the
                    // framework controller from DSRegistry.
                    if (configurationReader == null)
                    {
                        Tracer.WriteVerbose("ConfigurationReplication::ConfigurationReader: Creating the server configuration DSRegistry for {0}", RemoteHostname);
                        // The framework controller comes from DSRegistry, which each operation's
                        // finally block closes once the call ends.
                        IFrameworkController frameworkController = DSRegistry.GetRegistry().FrameworkController;
                        configurationReader = new ServerConfiguration(frameworkController);
                    }

                    return configurationReader;
                }
                catch(Exception ex)
                {
                    // A failure while creating the reader is logged as Delivery Services
                    // unavailable and surfaces as a FaultException with only the message; the
                    // calling operation's catch then wraps it again with the same message.
                    ConfigurationReplicationLogger.DeliveryServicesUnavailable(ex);
                    throw new FaultException(ex.Message);
                }
            }
        }

        #endregion
        /// <summary>
        /// Gets a full configuration file for the node.
        /// </summary>
        /// <param name="instanceId">instance ID for the node.</param>
        /// <returns>XML document.</returns>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            // Returned as null only if the reader itself returns null; on any failure
            // HandleRemoteReplicationError throws, so this default is never returned after an
            // error.
            string configFile = null;

            try
            {
                Tracer.WriteVerbose("GetFeatureConfigurationFile: {0}", RemoteHostname);

                // VerifyAccess allows pulls while this server is Idle or InProgress, so a remote
                // member can fetch configuration while a sync runs here; the stage below is
                // recorded only after access passes.
                VerifyAccess();
                // Records under the caller's hostname which stage of its pull it has reached; each
                // pull operation writes its own stage value before reading.
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.Configuration);

                configFile = ConfigurationReader.FeatureConfigurationFile(instanceId);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveFeatureConfiguration(ex);
                // Records the error against the calling server and always throws a FaultException,
                // so the return below runs only on success.
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                // Runs on success and failure alike, including when the call failed before the
                // ConfigurationReader getter touched DSRegistry.
                DSRegistry.Close();
            }

            return configFile;
        }

        /// <summary>
        /// Gets framework tenants information.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            FrameworkTenantsInfo tenantsInfo = null;

            try
            {
                Tracer.WriteVerbose("GetFrameworkTenants: {0}", RemoteHostname);
                                
                VerifyAccess();
                // Writes the same per-host status entry that RemoteServerSyncNotify later
                // overwrites with the caller's own progress reports.
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.FrameworkTenants);

                tenantsInfo = ConfigurationReader.GetFrameworkTenants();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstantiatedFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return tenantsInfo;
        }

        /// <summary>
        /// Gets instantiated feature classes and associated tenancy information.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            FeatureInstancesInfo instancesInfo = null;

            try
            {
                Tracer.WriteVerbose("GetInstantiatedFeatureClasses: {0}", RemoteHostname);
                
                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.FeatureInstances);
                
                // Each call asks IisManagerFactory for a new IIS manager rather than keeping one
                // on the per-call instance.
                instancesInfo = ConfigurationReader.InstantiatedFeatureClasses(IisManagerFactory.Create());
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstantiatedFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return instancesInfo;
        }

        /// <summary>
        /// Gets instantiated classes and associated assembly and stream files needed to download feature classes.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            FeatureClassesInfo featureClasses = null;

            try
            {
                Tracer.WriteVerbose("GetInstalledFeatureClasses: {0}", RemoteHostname);

                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.Features);                

                // AccountManager is built over a new IIS manager on every call and handed to the
                // reader for the installed-class lookup.
                IAccountManager accountManager = new AccountManager(IisManagerFactory.Create());
                featureClasses = ConfigurationReader.InstalledFeatureClasses(accountManager);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetrieveInstalledFeatureClasses(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {                
                DSRegistry.Close();
            }

            return featureClasses;
        }

        /// <summary>
        /// Requests to clear cluster member details cache.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT AUTHORITY\Network Service"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT-Autorität\Netzwerkdienst"),
         PrincipalPermission(SecurityAction.Demand, Name = @"AUTORITE NT\SERVICE RÉSEAU"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT AUTHORITY\Servicio de red")]
        public void ClearClusterMemberDetailsCache()
        {
            try
            {
                Tracer.WriteVerbose("RefreshClusterMemberCache: {0}", RemoteHostname);

                // Skips the update-status gate and calls VerifyIsAuthorized directly, so the cache
                // can be purged while a sync is running; version and cluster membership are still
                // checked.
                VerifyIsAuthorized();
                ConfigurationReaderBL.PurgeClusterMemberCache();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RefreshClusterMemberCache(ex);
                // Errors here are only logged and returned as a fault; nothing is written to
                // PersistServiceState.
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Start configuration replication to all remote servers in the cluster.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public void StartUpdateAllServers()
        {
            try
            {
                Tracer.WriteVerbose("StartUpdateAllServers: {0}", RemoteHostname);
                // VerifyLocalAccess requires the controller to be Idle. Example: a start request
                // while the status is InProgress fails with the ConfigurationUnavailable message,
                // and HandleLocalReplicationError then marks the overall sync as Errored.
                VerifyLocalAccess();

                ConfigurationSyncController.UpdateAllServers(RemoteHostname);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.StartUpdateAllServers(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Start configuration replication to a named server in the cluster.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public void StartUpdateServer(string clusterMemberHostname)
        {
            try
            {
                Tracer.WriteVerbose("StartUpdateServer: {0} <- {1}", RemoteHostname, clusterMemberHostname);
                VerifyLocalAccess();
                // Refuses a target hostname that has no stored certificate thumbprint by throwing
                // ClusterMemberNotExist, which the catch records as a local error and returns as a
                // fault.
                CertifyClusterMember(clusterMemberHostname);
                // Reached only after both the local access check and the membership check of the
                // target host pass.
                ConfigurationSyncController.UpdateServer(RemoteHostname, clusterMemberHostname);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.StartUpdateServer(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Begins updating the host configuration.        
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state)
        {
            // Created before the access check so it can carry the endpoint into the work item; it
            // is returned only when queueing succeeds, because every failure path throws.
            var asyncResult = new ServiceStatus.GetUpdateConfigurationAsyncResult(callback, state) {ServerEndPoint = serverEndPoint};

            try
            {
                Tracer.WriteVerbose("ConfigurationReplication::BeginUpdateConfiguration: Queueing work item ConfigurationSyncController.UpdateHostConfiguration");

                VerifyLocalAccess();

                // Queues the work on a thread-pool thread with asyncResult passed as the state
                // argument, so this method returns at once and EndUpdateConfiguration collects the
                // outcome.
                ThreadPool.QueueUserWorkItem(asr =>
                {
                    // RemoteHostname was cached by VerifyLocalAccess above, so this read on the
                    // worker thread uses the stored value rather than the incoming message
                    // headers.
                    ConfigurationReplicationLogger.ConfigurationReplicationStart(RemoteHostname);

                    // Traces which principal the worker thread runs as, for diagnosing
                    // authorisation of the queued work.
                    Tracer.WriteVerbose("Thread principal: {0}", Thread.CurrentPrincipal.Identity.Name);
                    Tracer.WriteVerbose("IsAuthenticated: {0}", Thread.CurrentPrincipal.Identity.IsAuthenticated);
                    Tracer.WriteVerbose("AuthType: {0}", Thread.CurrentPrincipal.Identity.AuthenticationType);

                    // Default used only if neither the call nor the catch assigns a status before
                    // the finally block runs.
                    ServiceStatus.UpdateStatus status = ServiceStatus.UpdateStatus.Unknown;
                    var updateResult = (ServiceStatus.GetUpdateConfigurationAsyncResult) asr;
                    try
                    {
                        Tracer.WriteVerbose("ConfigurationReplication::BeginUpdateConfiguration: Executing ConfigurationSyncController.UpdateHostConfiguration work item");
                        status = ConfigurationSyncController.UpdateHostConfiguration(synchronisationVersion, updateResult.ServerEndPoint);
                    }
                    catch (Exception ex)
                    {
                        // The exception is stored on the async result instead of escaping the work
                        // item, and EndUpdateConfiguration turns its message into a fault.
                        updateResult.UpdateException = ex;
                        // On failure the reported status is whatever the controller holds at that
                        // moment, not a fixed Errored.
                        status = ConfigurationSyncController.CurrentUpdateStatus;

                        Tracer.WriteError("ConfigurationReplication::BeginUpdateConfiguration: Exception executing ConfigurationSyncController.UpdateHostConfiguration work item. {0}", ex);
                        ConfigurationReplicationLogger.NotifyConfigurationUpdate(ex);
                    }
                    finally
                    {
                        Tracer.WriteVerbose("BeginUpdateConfiguration: Complete {0}, executing callback", status);
                        updateResult.UpdateStatusResult = status;
                        // EndUpdateConfiguration waits on AsyncWaitHandle with no timeout, so
                        // completion must be signalled on every path, including failure.
                        updateResult.OnCompleted();
                    }

                }, asyncResult);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.ConfigurationUpdateStarted(ex);
                // Reached when VerifyLocalAccess or queueing fails; the work item then never runs
                // and the caller gets a fault instead of an async result.
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return asyncResult;
        }

        /// <summary>
        /// Gets the configuration update status and respond to the initial request.
        /// </summary>
        /// <param name="asyncResult">Async result.</param>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public ServiceStatus.UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            // Only a placeholder: every failure path throws, so the value actually returned is the
            // one read from the async result.
            ServiceStatus.UpdateStatus status = ServiceStatus.UpdateStatus.Errored;

            try
            {
                // Requires Idle status, like the other local control operations.
                VerifyLocalAccess();

                ConfigurationReplicationLogger.ConfigurationReplicationEnd(RemoteHostname);
                // The cast assumes the IAsyncResult came from BeginUpdateConfiguration; the using
                // block disposes it once the status has been read.
                using (var updateResult = (ServiceStatus.GetUpdateConfigurationAsyncResult)asyncResult)
                {
                    // Blocks this call, with no timeout, until the queued work item has signalled
                    // completion.
                    updateResult.AsyncWaitHandle.WaitOne();
                    status = updateResult.UpdateStatusResult;

                    // When the work item recorded a failure, the stored exception's message
                    // becomes a fault. The catch below records it as a local sync error and
                    // rethrows a new fault with the same message.
                    if (!updateResult.Success)
                    {
                        throw new FaultException(updateResult.UpdateException.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.ConfigurationUpdateEnded(ex);
                HandleLocalReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return status;
        }

        /// <summary>
        /// Gets the status of the host configuration service.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT AUTHORITY\Network Service"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT-Autorität\Netzwerkdienst"),
         PrincipalPermission(SecurityAction.Demand, Name = @"AUTORITE NT\SERVICE RÉSEAU"),
         PrincipalPermission(SecurityAction.Demand, Name = @"NT AUTHORITY\Servicio de red")]
        public ServiceStatus.SynchronisationState GetServiceState()
        {
            try            
            {                
                Tracer.WriteVerbose("GetServiceState: {0}", RemoteHostname);

                // Like ClearClusterMemberDetailsCache, this bypasses the update-status gate, so
                // state can be queried while a sync runs.
                VerifyIsAuthorized();
                return ConfigurationSyncController.State;
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveServiceStatus(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Gets the Version of the host configuration service.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public string GetVersion()
        {
            // Returns the version captured by the static constructor without reading headers,
            // checking access or touching DSRegistry, so a caller with a different version can
            // still read it.
            return LocalPlatformVersion.ToString();
        }

        /// <summary>
        /// Resets the local server's cluster name to enable it to be removed from the cluster.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public void RemoveFromCluster()
        {
            try
            {
                Tracer.WriteVerbose("RemoveFromCluster: {0}", RemoteHostname);
                VerifyLocalAccess();

                // Requires Idle status first; failures go straight to a fault without updating
                // PersistServiceState, unlike the start operations.
                ConfigurationSyncController.RemoveServersFromCluster();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.ConfigurationUpdateStarted(ex);
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Gets store certifiates which are missing on the target machine.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints)
        {
            CertificatesInfo certificatesInfo = null;
            try
            {
                Tracer.WriteVerbose("GetMissingStoreCertificates: {0}", RemoteHostname);

                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.Certificates);

                // Both the thumbprints the caller already holds and the caller's hostname are
                // passed through to the reader.
                certificatesInfo = ConfigurationReader.GetMissingStoreCertificates(excludeCertThumbprints, RemoteHostname);
            }
            catch (Exception ex)
            {
                // This operation also writes the full exception, stack included, to the trace
                // before recording it.
                Tracer.WriteError("[ConfigurationReplication::GetMissingStoreCertificates] Exception {0}", ex);
                ConfigurationReplicationLogger.RetreiveStoreCertificates(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return certificatesInfo;
        }

        /// <summary>
        /// Gets Framework level properties.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            try
            {
                Tracer.WriteVerbose("GetFrameworkLevelProperties: {0}", RemoteHostname);

                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.FrameworkProperties);

                // Returns directly from the try; the finally block still closes DSRegistry after
                // the value is produced.
                return ConfigurationReader.GetFrameworkProperties();
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFrameworkLevelProperties(ex);
                HandleRemoteReplicationError(ex);
                // Never executes because HandleRemoteReplicationError always throws, but the
                // compiler cannot see that and requires a return on this path.
                return null;
            }
            finally
            {
                DSRegistry.Close();
            }
        }

        /// <summary>
        /// Gets the instance file for the given instance id.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            ReplicationFileInfo replicationFileInfo = null;

            try
            {
                Tracer.WriteVerbose("GetInstanceFile: {0}", RemoteHostname);

                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                                                              ServiceStatus.UpdateStatus.InstanceFiles);

                // The caller's template path is passed through unchanged, together with the
                // instance id.
                replicationFileInfo = ConfigurationReader.GetInstanceFile(instanceId, templatePath);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFeatureInstanceFile(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return replicationFileInfo;
        }

        /// <summary>
        /// Gets the replication file for the given file path.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            ReplicationFileInfo replicationFileInfo = null;

            try
            {
                Tracer.WriteVerbose("GetReplicationFile: {0}", RemoteHostname);

                VerifyAccess();
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname,
                    ServiceStatus.UpdateStatus.AdhocFolderFiles);

                replicationFileInfo = ConfigurationReader.GetReplicationFile(file);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.RetreiveFeatureInstanceFile(ex);
                HandleRemoteReplicationError(ex);
            }
            finally
            {
                DSRegistry.Close();
            }

            return replicationFileInfo;
        }

        /// <summary>
        /// Remote server sync notification with current progress details.
        /// </summary>
        /// <exception cref="FaultException" />
        [OperationBehavior]
        [PrincipalPermission(SecurityAction.Demand, Role = "ObrotroStoreFrontAdministrators")]
        public void RemoteServerSyncNotify(ServiceStatus.UpdateStatus status, int progress)
        {
            try
            {
                #region publish sync services events

                // Maps the reported status to cluster events: Errored and Complete both log a
                // remote sync end and InProgress logs a start. Any other status logs no event but
                // is still persisted below.
                switch (status)
                {
                    case ServiceStatus.UpdateStatus.Errored:
                    case ServiceStatus.UpdateStatus.Complete:
                        ConfigurationReplicationLogger.RemoteSyncEnded(RemoteHostname);
                        break;
                    case ServiceStatus.UpdateStatus.InProgress:
                        ConfigurationReplicationLogger.RemoteSyncStarted(RemoteHostname);
                        break;
                }

                #endregion

                Tracer.WriteVerbose("RemoteServerSyncNotify: {0}, total complete {1}", status, progress);

                // Keyed by the caller's hostname. Example: a call with Complete and 100 stores
                // Complete, 100 and the current time for that host, replacing the stage value the
                // pull operations wrote earlier.
                PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, status);
                PersistServiceState.SetServerLastUpdateProgress(RemoteHostname, progress);
                PersistServiceState.SetLastNotificationTime(RemoteHostname, SystemTime.Now);
            }
            catch (Exception ex)
            {
                ConfigurationReplicationLogger.SyncNotfificationProgressFailure(ex, RemoteHostname);
                throw new FaultException(ex.Message);
            }
            finally
            {
                DSRegistry.Close();
            }
        }
        #region Private methods

        /// <summary>
        /// Throw a fault exception with the sync error message and store the details.
        /// </summary>
        /// <param name="ex">Execption.</param> 
        private static void HandleLocalReplicationError(Exception ex)
        {
            // stop clusters in sync thrashing between good and error state
            PersistServiceState.SetLastSyncError(ex.Message);

            // update current sync state
            PersistServiceState.SetLastSyncEndTime(SystemTime.Now);
            PersistServiceState.SetLastUpdateStatus(ServiceStatus.UpdateStatus.Errored);            

            // Always throws, so every caller's catch ends here and only the exception message
            // reaches the client.
            throw new FaultException(ex.Message);
        }

        /// <summary>
        /// Per-server counterpart of HandleLocalReplicationError: records the message, end time and
        /// Errored status under the calling server's hostname, then always throws a FaultException
        /// with the message. The pull operations that remote cluster members call use it.
        /// </summary>
        private void HandleRemoteReplicationError(Exception ex)
        {
            // update current sync state
            PersistServiceState.SetServerLastSyncError(RemoteHostname, ex.Message);
            PersistServiceState.SetServerLastSyncEndTime(RemoteHostname, SystemTime.Now);
            PersistServiceState.SetServerLastUpdateStatus(RemoteHostname, ServiceStatus.UpdateStatus.Errored);            

            throw new FaultException(ex.Message);
        }

        /// <summary>
        /// Determine if a host has been configured in the cluster.
        /// </summary>
        /// <param name="hostname">Host name.</param>
        /// <exception cref="Exception" />
        static void CertifyClusterMember(string hostname)
        {
            // Looks the host up through ConfigurationReaderBL; a null or empty thumbprint means
            // the host is not a configured cluster member. Example: an unknown hostname returns no
            // thumbprint, and ClusterMemberNotExist is traced and thrown.
            IConfigurationReaderBL configurationReaderBl = new ConfigurationReaderBL();
            var hostCert = configurationReaderBl.GetClusterMemberCertificateThumbprint(hostname);

            if (string.IsNullOrEmpty(hostCert))
            {
                var ex = new ClusterMemberNotExist(hostname, Resources.ServiceConfiguration_ClusterMemberNotExist);
                Tracer.WriteError("ConfigurationReplication::CertifyClusterMember: Exception certifying cluster member {0}", ex);
                throw ex;
            }
        }

        /// <summary>
        /// Gets the remote procedure hostname.
        /// </summary>
        /// <exception cref="RemoteHostNameUnavailable" />
        static string GetRemoteHostname()
        {
            // FindHeader returns -1 when the incoming message has no header with this name and
            // namespace.
            int header = OperationContext.Current.IncomingMessageHeaders.FindHeader("DeliveryServicesHostname",
                                                                                    "http://Obrotro/DeliveryServices/ConfigurationReplication/");

            if (header != -1)
            {
                XmlReader reader = OperationContext.Current.IncomingMessageHeaders.GetReaderAtHeader(header);
                // Reads the header element's text and uses it as the hostname exactly as sent,
                // with no normalising.
                string hostname = reader.ReadElementContentAsString();
                return hostname;
            }

            throw new RemoteHostNameUnavailable(Resources.RemoteHostNameUnavailable);
        }

        /// <summary>
        /// Gets the remote procedure version.
        /// </summary>
        /// <exception cref="RemoteHostVersionUnavailable" />
        static Version GetRemoteVersion()
        {
            int header = OperationContext.Current.IncomingMessageHeaders.FindHeader("DeliveryServicesVersion",
                                                                                    "http://Obrotro/DeliveryServices/ConfigurationReplication/");

            if (header != -1)
            {
                XmlReader reader = OperationContext.Current.IncomingMessageHeaders.GetReaderAtHeader(header);
                string version = reader.ReadElementContentAsString();
                // The header text must parse as a Version; a malformed value makes the constructor
                // throw, which reaches the caller's catch like any other access failure.
                return new Version(version);
            }

            throw new RemoteHostVersionUnavailable(Resources.RemoteVersionUnavailable);
        }

        /// <summary>
        /// Verfies, local access is now allowed.
        /// </summary>
        private void VerifyLocalAccess()
        {
            // Local control operations need the controller fully Idle. Example: while InProgress,
            // this throws the ConfigurationUnavailable message formatted with InProgress.
            if (ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.Idle)
            {
                 var ex = new Exception(
                    string.Format(Resources.ConfigurationReplication_ConfigurationUnavailable,
                                  ConfigurationSyncController.CurrentUpdateStatus));
                Tracer.WriteError("ConfigurationReplication Configuration: Local access denied, {0}", ex);

                throw ex;
            }

            VerifyIsAuthorized();
        }

        /// <summary>
        /// Verifies, local access or remote access by a cluster member is now allowed.
        /// </summary>
        private void VerifyAccess()
        {
            // Pull operations are also allowed while InProgress, so remote members can keep
            // pulling while a sync runs; any other non-Idle status, such as Errored, is refused.
            if (ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.Idle &&
                ConfigurationSyncController.CurrentUpdateStatus != ServiceStatus.UpdateStatus.InProgress)
            {
                Exception ex = new Exception(
                    string.Format(Resources.ConfigurationReplication_ConfigurationUnavailable,
                    ConfigurationSyncController.CurrentUpdateStatus));
                
                Tracer.WriteError("ConfigurationReplication Configuration: Access denied, {0}", ex);
                throw ex;
            }

            VerifyIsAuthorized();
        }

        /// <summary>
        /// Verifies, if the remote/local machine - local process is authorized.
        /// </summary>
        private void VerifyIsAuthorized()
        {
            // Version check
            if (!LocalPlatformVersion.Equals(GetRemoteVersion()))
            {
                throw new RemoteHostVersionIncompatible(Resources.RemoteVersionIncompatible);
            }

            // Cluster member check
            CertifyClusterMember(RemoteHostname);
        }

        #endregion
    }
}
