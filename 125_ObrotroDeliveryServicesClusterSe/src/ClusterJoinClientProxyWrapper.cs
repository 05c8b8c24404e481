namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System;
    using System.ComponentModel;
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.ClusterService.ClientProxy.Properties;
    using Obrotro.DeliveryServices.ClusterService.Contract;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Abstractions;
    using Obrotro.DeliveryServices.Wcf.Configuration.Interfaces;

    /// <summary>   A cluster join client proxy wrapper. </summary>
    [Localizable(false)]
    public class ClusterJoinClientProxyWrapper : ClientProxyBase35<IClientEndpoint, IClusterJoin>, IClusterJoin
    {
        #region Static Fields

        /// <summary>   The overridden store front version. </summary>
        private static Version overrideStoreFrontVersion;
        #endregion

        #region Constants

        /// <summary>   Name of the version key to use when sending messages. </summary>
        private const string VersionNameKey = "DeliveryServicesVersion";

        #endregion

        #region Public Properties

        /// <summary>   Gets or sets the version of StoreFront to use for cluster messages. </summary>
        ///
        /// <value> The store front version. </value>
        public Version StoreFrontVersion
        {
            // Falls back to the framework version whenever no override has been set.
            get
            {
                // The override is static, so one setter call changes the header sent by every
                // instance of this wrapper in the process.
                return ClusterJoinClientProxyWrapper.overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion;
            }

            set
            {
                // Setting null clears the override and brings back the framework version.
                ClusterJoinClientProxyWrapper.overrideStoreFrontVersion = value;
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>   Constructor. </summary>
        ///
        /// <param name="clientEndpoint">   The client endpoint. </param>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when the clientEndpoint is null. </exception>
        public ClusterJoinClientProxyWrapper(IClientEndpoint clientEndpoint)
            : base(clientEndpoint)
        {
            // This check runs only after the base constructor has already received the endpoint,
            // so a null endpoint is caught here unless the base throws first.
            if (clientEndpoint == null)
            {
                throw new ArgumentNullException("clientEndpoint");
            }
        }

        #endregion

        #region Methods

        /// <summary>   Creates a client. </summary>
        ///
        /// <param name="endpoint"> The endpoint. </param>
        ///
        /// <returns>   The new client. </returns>
        protected override ClientBase<IClusterJoin> CreateClient(IClientEndpoint endpoint)
        {
            // Setup a header containing the StoreFront version
            var addressHeader = AddressHeader.CreateAddressHeader(ClusterJoinClientProxyWrapper.VersionNameKey, "http://localhost/Obrotro/DeliveryServices/ClusterService", this.StoreFrontVersion.ToString());

            // The version goes out as an address header, so it is attached to every message sent
            // through this client. It is read at client creation, so an override set afterwards
            // affects only clients created later.
            return new ClusterJoinClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, addressHeader));
        }
        #endregion

        /// <summary>   Dispose. </summary>
        public void Dispose()
        {
        }
        #region IClusterJoin Members

        /// <summary>   Request authorization as a member of a cluster. </summary>
        ///
        /// <param name="clusterRequest">   Details of the authorization request. </param>
        ///
        /// <returns>   Details of the joiner and URIs for its kerberos endpoints. </returns>
        public ClusterAuthorizationResponse DoAuthorization(ClusterAuthorizationRequest clusterRequest)
        {
            // The proxy starts as null so that the finally block can tell whether one was ever
            // obtained.
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.DoAuthorization(clusterRequest);
            }
            catch (FaultException ex)
            {
                // Only FaultException is wrapped in ClusterException. Timeouts and communication
                // errors reach the caller unwrapped.
                Logger.TraceError("[ClusterJoinClientProxyWrapper::DoAuthorization] The following WCF fault occurred: {0}", ex);
                throw new ClusterException(Resources.DoAuthorization_Exception_Message, ex);
            }
            finally
            {
                // Runs on success and on failure alike, so each call gets a fresh proxy and never
                // reuses a channel.
                ClusterJoinClientProxyWrapper.CloseConnection(clientProxy, "DoAuthorization");
            }
        }

        /// <summary>   Gets the joiner's cluster details. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of security to retrieve details. </param>
        ///
        /// <returns>   Information about the cluster, this machine and its potential joiners. </returns>
        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.GetClusterDetails(clusterRequest);
            }
            catch (FaultException ex)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::GetClusterDetails] The following WCF fault occurred: {0}", ex);
                throw new ClusterException(Resources.GetClusterDetails_Exception_Message, ex);
            }
            finally
            {
                // The proxy is released here even when the cast or GetClientProxy threw, because
                // CloseConnection accepts null.
                ClusterJoinClientProxyWrapper.CloseConnection(clientProxy, "GetClusterDetails");
            }
        }

        /// <summary>   Confirm the setup created for the joiner by the host. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of successful setup for the joiner. </param>
        ///
        /// <returns>   Information that can be used to start the BackupRestoreService. </returns>
        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.ConfirmJoinerSetup(clusterRequest);
            }
            catch (FaultException ex)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::ConfirmJoinerSetup] The following WCF fault occurred: {0}", ex);
                throw new ClusterException(Resources.ConfirmJoinerSetup_Exception_Message, ex);
            }
            finally
            {
                ClusterJoinClientProxyWrapper.CloseConnection(clientProxy, "ConfirmJoinerSetup");
            }
        }

        /// <summary>   Confirm that the joiner has completed configuration. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of successful setup for the joiner. </param>
        ///
        /// <returns>   Information that can be used to start the BackupRestoreService. </returns>
        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            ClusterJoinClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.ConfirmSetupComplete(clusterRequest);
            }
            catch (FaultException ex)
            {
                Logger.TraceError("[ClusterJoinClientProxyWrapper::ConfirmSetupComplete] The following WCF fault occurred: {0}", ex);
                // This reuses the ConfirmJoinerSetup message, so a failure here reads the same as
                // a joiner-setup failure.
                throw new ClusterException(Resources.ConfirmJoinerSetup_Exception_Message, ex);
            }
            finally
            {
                ClusterJoinClientProxyWrapper.CloseConnection(clientProxy, "ConfirmSetupComplete");
            }
        }
        #endregion

        /// <summary>   Closes the connection. </summary>
        ///
        /// <param name="clientProxy">  The proxy to close. </param>
        /// <param name="proxyMethod">  The proxy method. </param>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            // A null proxy means acquisition failed, so there is nothing to release.
            if (clientProxy != null)
            {
                try
                {
                    // Calling Close on a faulted channel throws, so a faulted channel is aborted
                    // instead.
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        Logger.TraceVerbose("[ClusterJoinClientProxyWrapper::{0}] Aborting proxy", proxyMethod);
                        clientProxy.Abort();
                    }
                    else
                    {
                        Logger.TraceVerbose("[ClusterJoinClientProxyWrapper::{0}] Closing proxy", proxyMethod);
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    // Close can throw, for example on a timeout. Abort then makes sure the channel
                    // is torn down and that the finally block never throws over the original
                    // exception.
                    Logger.TraceWarning("[ClusterJoinClientProxyWrapper::{0}] Caught proxy close exception, aborting, state is {1}", proxyMethod, clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }
    }
}
