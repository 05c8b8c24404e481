/*
 * Wraps the WCF client for the configuration replication contract so that each operation opens a
 * fresh proxy, traces the call, and closes or aborts the proxy afterwards. Synchronous operations
 * keep their proxy in a local variable and release it in a finally block. The asynchronous update
 * pair instead shares one proxy through the asyncClientProxyInstance field, from
 * BeginUpdateConfiguration to EndUpdateConfiguration or to the ExecuteConfigurationUpdate
 * callback. Proxies come from the base class for the endpoint in the client settings, and
 * CreateClient stamps each one with this server's hostname and version. The outcome of
 * ExecuteConfigurationUpdate is reported through the ExecuteConfigurationUpdateCompleted event
 * rather than by a return value or an exception.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Security.Principal;

    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Framework;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Wcf.Configuration;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;
    using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
    using ServiceStatus = Obrotro.DeliveryServices.ConfigurationReplication.Contract.ServiceStatus;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.ConfigurationReplication.ClientProxy.Helpers;

    /// <summary>
    /// Represents a proxy for the storefront cluster service
    /// </summary>
    public class ConfigurationReplicationProxyWrapper : ClientProxyBase35<IConfigurationReplicationClientSettings, IConfigurationReplication>, IConfigurationReplication, IDisposable
    {
        #region Variables and Constants

        /// <summary>
        /// The tracer instance
        /// </summary>
        private static readonly Tracer Tracer = ClientProxyTracer.Tracer;

        /// <summary>
        /// The Client Impersonation Level
        /// </summary>
        private const TokenImpersonationLevel Level = TokenImpersonationLevel.Impersonation;

        /// <summary>
        /// HostName Key
        /// </summary>
        private const string HostNameKey = "DeliveryServicesHostname";
        
        /// <summary>
        /// Version Key
        /// </summary>
        private const string VersionNameKey = "DeliveryServicesVersion";

        /// <summary>
        /// Header Namespace
        /// </summary>
        private const string HeaderNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";

        /// <summary>
        /// Override StoreFront version property
        /// </summary>
        private static Version overrideStoreFrontVersion = null;
        
        /// <summary>
        /// Storefront instance version
        /// </summary>
        public Version StoreFrontVersion
        {
            get
            {
                // Falls back to the framework version whenever no override is set, so assigning
                // null restores the default. The backing field is static, so an override set
                // through one wrapper applies to every wrapper in the process, including the
                // version header that CreateClient adds.
                return overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion;
            }

            set
            {
                overrideStoreFrontVersion = value;
            }
        }


        /// <summary>
        /// The instance proxy
        /// </summary>
        private ConfigurationReplicationClientProxy asyncClientProxyInstance;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the ConfigurationReplicationProxyWrapper class.
        /// </summary>
        /// <param name="serviceSettings">The client settings.</param>
        public ConfigurationReplicationProxyWrapper(IConfigurationReplicationClientSettings serviceSettings)
            : base(serviceSettings)
        {
        }

        /// <summary>
        /// Finalizes an instance of the ConfigurationReplicationProxyWrapper class.
        /// </summary>
        ~ConfigurationReplicationProxyWrapper()
        {
            // Runs on the finalizer thread and releases only the asynchronous proxy, because the
            // proxies made for synchronous calls are closed before those calls return.
            this.Close();
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised when a configuration update is completed
        /// </summary>
        public event ExecuteConfigurationUpdateEventHandler ExecuteConfigurationUpdateCompleted;

        #endregion

        /// <summary>
        /// Close the channel
        /// </summary>
        public void Close()
        {
            Tracer.WriteInformation("Closing proxy wrapper:");
            // Going through CloseConnection means a faulted proxy is aborted rather than closed,
            // and nothing happens when no asynchronous call is pending and the field is null.
            ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "AysncProxy");
            // Clearing the field stops a later Close, Dispose or fault handler from acting on this
            // proxy again.
            this.asyncClientProxyInstance = null;
        }

        /// <summary>
        /// Raised when the client encounters a Timeout
        /// </summary>
        public void RaiseTimeoutExceeded()
        {
            // Unlike Close, this method leaves asyncClientProxyInstance set after closing, so the
            // field keeps referring to the closed or aborted proxy until something replaces or
            // clears it.
            if (this.asyncClientProxyInstance != null)
            {
                try
                {
                    Tracer.WriteVerbose(string.Format("Closing '{0}' proxy due to timeout exception", this.asyncClientProxyInstance));
                    // A faulted channel cannot be closed gracefully, because WCF's Close on a
                    // faulted communication object throws, so it is aborted directly.
                    if (this.asyncClientProxyInstance.State == CommunicationState.Faulted)
                    {
                        this.asyncClientProxyInstance.Abort();
                    }
                    else
                    {
                        this.asyncClientProxyInstance.Close();
                    }
                }
                catch (Exception)
                {
                    // If Close itself fails, for example on a timeout or a communication error,
                    // Abort releases the channel without waiting. The warning records the state
                    // the proxy was in before the abort.
                    Tracer.WriteWarning("GetInstalledFeatureClasses: Aborting '{0}' client proxy", this.asyncClientProxyInstance.State);
                    this.asyncClientProxyInstance.Abort();
                }
            }
        }

        /// <summary>
        /// Returns the feature configuration file
        /// </summary>
        /// <param name="instanceId">The instance id of feature</param>
        /// <returns></returns>
        public string GetFeatureConfigurationFile(Guid instanceId)
        {
            Tracer.WriteVerbose("GetFeatureConfigurationFile");
            // Declared outside the try block so that the finally block can reach it. It stays null
            // if GetClientProxy throws, and CloseConnection then skips it.
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                // Each call gets its own opened proxy, so synchronous calls never share a channel
                // with each other or with the asynchronous update.
                proxy = this.GetClientProxy();
                string result = proxy.GetFeatureConfigurationFile(instanceId);
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetFeatureConfigurationFile: An error occurred executing the method. '{0}'", exception);
                // The error is logged and then rethrown with a bare throw, which keeps the
                // original exception and its stack trace for the caller.
                throw;
            }
            finally
            {
                // Runs on success and on failure alike, so the proxy is closed after the result
                // has been read, or aborted if the call left it faulted.
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetFeatureConfigurationFile");
            }
        }

        /// <summary>
        /// Returns the available framework tenants
        /// </summary>
        /// <returns></returns>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            Tracer.WriteVerbose("GetFrameworkTenants");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                FrameworkTenantsInfo result = proxy.GetFrameworkTenants();
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetFrameworkTenants: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                // The finally block runs after the return expression has been evaluated, so the
                // tenants are already received when the proxy is closed.
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetFrameworkTenants");
            }
        }

        /// <summary>
        /// Returns the store front version
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            Tracer.WriteVerbose("GetVersion");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // Asks the remote service for its version, which is separate from
                // StoreFrontVersion, the local value sent in the request header.
                string result = proxy.GetVersion();
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetVersion: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetVersion");
            }
        }

        /// <summary>
        /// Removes this server from the current cluster and joins a new cluster with a single member (being this server)
        /// </summary>
        public void RemoveFromCluster()
        {
            Tracer.WriteVerbose("RemoveFromCluster");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // Nothing is returned, so the caller learns of success only by the absence of an
                // exception.
                proxy.RemoveFromCluster();
            }
            catch (Exception exception)
            {
                Tracer.WriteError("RemoveFromCluster: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "RemoveFromCluster");
            }
        }

        /// <summary>
        /// Returns the installed feature classes
        /// </summary>
        /// <returns></returns>
        public FeatureClassesInfo GetInstalledFeatureClasses()
        {
            Tracer.WriteVerbose("GetInstalledFeatureClasses");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                FeatureClassesInfo result = proxy.GetInstalledFeatureClasses();
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetInstalledFeatureClasses: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetInstalledFeatureClasses");
            }
        }

        /// <summary>
        /// Returns the instantiated feature class instances
        /// </summary>
        /// <returns></returns>
        public FeatureInstancesInfo GetInstantiatedFeatureClasses()
        {
            Tracer.WriteVerbose("GetInstantiatedFeatureClasses");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                FeatureInstancesInfo result = proxy.GetInstantiatedFeatureClasses();

                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetInstantiatedFeatureClasses: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetInstantiatedFeatureClasses");
            }
        }

        /// <summary>
        /// Launches the remote replication process. Client should use async calls to invoke this method.
        /// </summary>
        /// <param name="synchronisationVersion">The synchronisation version to be updated</param>
        /// <param name="serverEndPoint"></param>
        /// <param name="callback"></param>
        /// <param name="state">The instance state</param>
        /// <returns></returns>
        public IAsyncResult BeginUpdateConfiguration(Guid synchronisationVersion, string serverEndPoint, AsyncCallback callback, object state)
        {
            Tracer.WriteVerbose("BeginUpdateConfiguration");

            try
            {
                // The proxy goes into the shared field rather than a local variable, because
                // EndUpdateConfiguration or the ExecuteConfigurationUpdate callback must complete
                // the call on the same proxy. Starting a second asynchronous update replaces the
                // field before the first one has ended.
                this.asyncClientProxyInstance = this.GetClientProxy();

                // The callback and state pass straight through to WCF, which invokes the callback
                // when the reply arrives, possibly on another thread.
                return this.asyncClientProxyInstance.BeginUpdateConfiguration(synchronisationVersion, serverEndPoint, callback, state);
            }
            catch (Exception exception)
            {
                Tracer.WriteError("BeginUpdateConfiguration: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                // The proxy is kept only while it is still Opened, which is the normal state after
                // a successful begin. In any other state, such as Faulted, it is aborted and the
                // field is cleared, so End and the callback then find null.
                if (this.asyncClientProxyInstance != null && this.asyncClientProxyInstance.State != CommunicationState.Opened)
                {
                    Tracer.WriteWarning("BeginUpdateConfiguration: Aborting '{0}' client proxy", this.asyncClientProxyInstance.State);
                    this.asyncClientProxyInstance.Abort();
                    this.asyncClientProxyInstance = null;
                }
            }
        }

        /// <summary>
        /// Launches the remote replication process. Client should use async calls to invoke this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation's state.</param>
        /// <returns></returns>
        public ServiceStatus.UpdateStatus EndUpdateConfiguration(IAsyncResult asyncResult)
        {
            Tracer.WriteVerbose("EndUpdateConfiguration");

            try
            {
                // Requires an earlier successful BeginUpdateConfiguration on this wrapper. If the
                // field is null, for instance after Close or after the begin step aborted the
                // proxy, the call fails with a NullReferenceException, which is logged and
                // rethrown.
                ServiceStatus.UpdateStatus result = this.asyncClientProxyInstance.EndUpdateConfiguration(asyncResult);
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("EndUpdateConfiguration: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                // The shared proxy is closed here, but the field is not cleared.
                ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "EndUpdateConfiguration");
            }
        }

        /// <summary>
        /// Removes all of the cluster members from the ManageBllService's cache of cluster member details
        /// </summary>
        public void ClearClusterMemberDetailsCache()
        {
            Tracer.WriteVerbose("ClearClusterMemberDetailsCache");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                proxy.ClearClusterMemberDetailsCache();
            }
            catch (Exception exception)
            {
                Tracer.WriteError("ClearClusterMemberDetailsCache: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "ClearClusterMemberDetailsCache");
            }
        }

        /// <summary>
        /// Returns the replication state of the service
        /// </summary>
        /// <returns>Returns the replication state of the service</returns>
        public ServiceStatus.SynchronisationState GetServiceState()
        {
            Tracer.WriteVerbose("GetServiceState");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                ServiceStatus.SynchronisationState result = proxy.GetServiceState();

                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetServiceState: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetServiceState");
            }
        }

        /// <summary>
        /// Returns all the certificates signed with the store signing certificate, upon sender request provides the "missing" only. Instance affiliated profile certificates are not supported in this version
        /// </summary>
        /// <param name="excludeCertThumbprints">List of cert thumbprints to exclude from the results</param>
        /// <returns></returns>
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints)
        {
            Tracer.WriteVerbose("GetMissingStoreCertificates");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // The exclusion list is forwarded exactly as given; the wrapper neither copies it
                // nor checks it for null or duplicates.
                CertificatesInfo result = proxy.GetMissingStoreCertificates(excludeCertThumbprints);

                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetMissingStoreCertificates: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetMissingStoreCertificates");
            }
        }

        /// <summary>
        /// Starts replication on a single server in the service cluster
        /// </summary>
        public void StartUpdateServer(string clusterMemberHostname)
        {
            Tracer.WriteVerbose("StartUpdateServer");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // The hostname is forwarded without validation, so a null or empty value reaches
                // the service unchanged.
                proxy.StartUpdateServer(clusterMemberHostname);
            }
            catch (Exception exception)
            {
                Tracer.WriteError("StartUpdateServer: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "StartUpdateServer");
            }
        }

        /// <summary>
        /// Initiates the replication process to all the servers in the service cluster asynchronously
        /// </summary>
        public void StartUpdateAllServers()
        {
            Tracer.WriteVerbose("StartUpdateAllServers");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                proxy.StartUpdateAllServers();
            }
            catch (Exception exception)
            {
                Tracer.WriteError("StartUpdateAllServers: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "StartUpdateAllServers");
            }
        }

        /// <summary>
        /// Returns the framework level properties
        /// </summary>
        /// <returns></returns>
        public FrameworkLevelProperties GetFrameworkLevelProperies()
        {
            Tracer.WriteVerbose("GetFrameworkLevelProperies");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                FrameworkLevelProperties result = proxy.GetFrameworkLevelProperies();
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetFrameworkLevelProperies: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetFrameworkLevelProperies");
            }
        }

        /// <summary>
        /// Returns the instance specific file
        /// </summary>
        /// <param name="instanceId">The instance id</param>
        /// <param name="templatePath">The template path</param>
        /// <returns>The replication file data</returns>
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            Tracer.WriteVerbose("GetInstanceFile");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // Large file content depends on the raised message size and reader quotas that the
                // ConfigurationReplicationClientProxy constructor sets for the binding types it
                // recognises.
                ReplicationFileInfo result = proxy.GetInstanceFile(instanceId, templatePath);
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetInstanceFile: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetInstanceFile");
            }
        }

        /// <summary>
        /// Returns the file requested
        /// </summary>
        /// <param name="file">The file path</param>
        /// <returns>The replication file data</returns>
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            Tracer.WriteVerbose("GetReplicationFile");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // As in GetInstanceFile, the file data comes back through a fresh proxy, which the
                // finally block closes once the service call has returned.
                ReplicationFileInfo result = proxy.GetReplicationFile(file);
                return result;
            }
            catch (Exception exception)
            {
                Tracer.WriteError("GetReplicationFile: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "GetReplicationFile");
            }
        }

        /// <summary>
        ///  The remote server sends the synchronisation progress updates to this method.
        /// </summary>
        /// <param name="status">The current synchronisation status</param>
        /// <param name="progress">The progress counter</param>
        public void RemoteServerSyncNotify(ServiceStatus.UpdateStatus status, int progress)
        {
            Tracer.WriteVerbose("RemoteServerSyncNotify");
            ConfigurationReplicationClientProxy proxy = null;

            try
            {
                proxy = this.GetClientProxy();
                // The status and the progress integer are forwarded without any range check.
                proxy.RemoteServerSyncNotify(status, progress);
            }
            catch (Exception exception)
            {
                Tracer.WriteError("RemoteServerSyncNotify: An error occurred executing the method. '{0}'", exception);
                throw;
            }
            finally
            {
                ConfigurationReplicationProxyWrapper.CloseConnection(proxy, "RemoteServerSyncNotify");
            }
        }

        /// <summary>
        /// Launches the remote replication process
        /// </summary>
        /// <param name="synchronisationVersion">The synchronisation version to be updated</param>
        /// <param name="serverEndPoint"></param>
        public void ExecuteConfigurationUpdate(Guid synchronisationVersion, string serverEndPoint)
        {
            try
            {
                // Starts the update without blocking and passes null as the async state, so the
                // lambda relies on the captured serverEndPoint and on the asyncClientProxyInstance
                // field rather than on asResult.AsyncState.
                this.BeginUpdateConfiguration(
                    synchronisationVersion,
                    serverEndPoint,
                    (asResult) =>
                    {
                        Tracer.WriteVerbose("ExecuteConfigurationUpdate: executing callback");

                        // This initial value is always replaced: EndUpdateConfiguration either
                        // returns a status, or it throws and the catch block sets Faulted.
                        ServiceStatus.UpdateStatus result = ServiceStatus.UpdateStatus.UpToDateAtRemote;
                        Exception updateException = null;

                        try
                        {
                            // The field is read when the callback runs, so at that moment it must
                            // still hold the proxy that began this call.
                            result = this.asyncClientProxyInstance.EndUpdateConfiguration(asResult);
                        }
                        catch (Exception exception)
                        {
                            updateException = exception;
                            result = ServiceStatus.UpdateStatus.Faulted;
                            Tracer.WriteError("ExecuteConfigurationUpdate: An error occurred executing the method. '{0}'", exception);
                        }
                        finally
                        {
                            // The proxy is closed, or aborted, before any handler is invoked.
                            ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "ExecuteConfigurationUpdate");

                            // ErrorMessage holds the exception message when End threw and an empty
                            // string on success, so handlers tell the outcomes apart by
                            // ResultStatus and ErrorMessage.
                            UpdateEventArgs args = new UpdateEventArgs(serverEndPoint, result) { ErrorMessage = updateException == null ? string.Empty : updateException.Message };
                            // Handlers run on whatever thread completes the WCF call, and an
                            // exception thrown by a handler propagates out of the callback.
                            if (this.ExecuteConfigurationUpdateCompleted != null)
                            {
                                ExecuteConfigurationUpdateCompleted(this, args);
                            }
                        }
                    },
                    null);
            }
            catch (Exception exception)
            {
                // Reached when the begin step throws, for example when the proxy cannot be opened.
                // The exception is not rethrown; the failure reaches the caller only through the
                // event, with status Faulted.
                ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "ExecuteConfigurationUpdate");

                UpdateEventArgs args = new UpdateEventArgs(serverEndPoint, ServiceStatus.UpdateStatus.Faulted) { ErrorMessage = exception.Message };
                if (this.ExecuteConfigurationUpdateCompleted != null)
                {
                    ExecuteConfigurationUpdateCompleted(this, args);
                }
            }
        }

        /// <summary>
        /// Close the channel
        /// </summary>
        public void Dispose()
        {
            // Releases the asynchronous proxy in the same way as Close but, unlike Close, leaves
            // the field set.
            ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "AsyncProxy");
        }

        #region Implementation

        /// <summary>
        /// Creates a Client
        /// </summary>
        /// <param name="endpoint">The client endpoint</param>
        /// <returns></returns>
        protected override ClientBase<IConfigurationReplication> CreateClient(IClientEndpoint endpoint)
        {
            // The hostname and version become address headers on the endpoint address, which WCF
            // adds as SOAP headers to every message sent through this proxy, so the service can
            // tell which server and version is calling.
            AddressHeader hostNameHeader = AddressHeader.CreateAddressHeader(ConfigurationReplicationProxyWrapper.HostNameKey, ConfigurationReplicationProxyWrapper.HeaderNamespace, ServerInfo.LocalServer.Hostname);
            AddressHeader versionHeader = AddressHeader.CreateAddressHeader(ConfigurationReplicationProxyWrapper.VersionNameKey, ConfigurationReplicationProxyWrapper.HeaderNamespace, this.StoreFrontVersion.ToString());
            // The binding from endpoint.GetBinding() goes to the
            // ConfigurationReplicationClientProxy constructor, which raises its size quotas for
            // the recognised binding types and sets a five-minute receive timeout.
            return new ConfigurationReplicationClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, new[] { hostNameHeader, versionHeader }));
        }

        /// <summary>
        /// The channel factory faulted.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The EventArgs</param>
        private void ChannelFactoryFaulted(object sender, EventArgs e)
        {
            // Subscribed in GetClientProxy to every proxy's channel factory. Whichever factory
            // raises the event, it closes the proxy held in the asynchronous field and leaves
            // proxies held in local variables to their own finally blocks.
            Tracer.WriteError("The Client proxy faulted.");
            ConfigurationReplicationProxyWrapper.CloseConnection(this.asyncClientProxyInstance, "AsyncProxy");
        }

        /// <summary>
        /// Returns a client proxy.
        /// </summary>
        /// <returns>Returns a client proxy.</returns>
        private ConfigurationReplicationClientProxy GetClientProxy()
        {
            // The base-class overload supplies the client for the configured endpoint. The cast
            // throws InvalidCastException if a client of any other type comes back.
            ConfigurationReplicationClientProxy clientProxy = (ConfigurationReplicationClientProxy)this.GetClientProxy(this.ClientSettings.Endpoint);
            // The handler is attached before Open, so it is already in place for any fault from
            // the moment the channel is opened.
            clientProxy.ChannelFactory.Faulted += this.ChannelFactoryFaulted;

            // The impersonation level is set only when credentials exist. Impersonation lets the
            // service act as the calling Windows identity on its own machine.
            if (clientProxy.ClientCredentials != null)
            {
                Tracer.WriteInformation("Setting client proxy allowed impersonation level");

                clientProxy.ClientCredentials.Windows.AllowedImpersonationLevel = ConfigurationReplicationProxyWrapper.Level;
            }

            Tracer.WriteInformation("Opening client proxy.");
            // The proxy is opened eagerly, so connection failures surface here, inside each
            // caller's try block, rather than on the first operation.
            clientProxy.Open();
            return clientProxy;
        }

        /// <summary>
        /// The close connection.
        /// </summary>
        /// <param name="clientProxy">The client proxy.</param>
        /// <param name="proxyMethod">The proxy method name</param>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            // Used by every operation and by Close, Dispose and the fault handler. A null proxy,
            // as when GetClientProxy failed, is ignored.
            if (clientProxy != null)
            {
                try
                {
                    Tracer.WriteVerbose(string.Format("Closing '{0}' proxy", proxyMethod));
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        clientProxy.Abort();
                    }
                    else
                    {
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    // Any failure from Close falls back to Abort. That keeps a failing Close from
                    // escaping a caller's finally block and replacing the exception that block is
                    // about to rethrow.
                    Tracer.WriteWarning("GetInstalledFeatureClasses: Aborting '{0}' client proxy", clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }

        #endregion
    }


    #region Supporting Types

    /// <summary>
    /// Execute Configuration Update event handler
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="args">The arguments</param>
    public delegate void ExecuteConfigurationUpdateEventHandler(Object sender, UpdateEventArgs args);

    /// <summary>
    /// Update notify
    /// </summary>
    public class UpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the UpdateEventArgs class.
        /// </summary>
        /// <param name="serverEndPoint"></param>
        /// <param name="resultStatus">The result status.</param>
        public UpdateEventArgs(string serverEndPoint, ServiceStatus.UpdateStatus resultStatus)
        {
            // Only the constructor sets ServerEndPoint and ResultStatus. ErrorMessage stays
            // settable and is filled in by ExecuteConfigurationUpdate.
            this.ServerEndPoint = serverEndPoint;
            this.ResultStatus = resultStatus;
        }

        /// <summary>
        /// Gets the result status
        /// </summary>
        public ServiceStatus.UpdateStatus ResultStatus { get; private set; }

        /// <summary>
        /// Gets the server end point.
        /// </summary>
        public string ServerEndPoint { get; private set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage { get; set; }
    }

    #endregion
}
