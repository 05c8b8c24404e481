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

    /// <summary>   A cluster join local client proxy wrapper. </summary>
    [Localizable(false)]
    public class ClusterJoinLocalClientProxyWrapper : ClientProxyBase35<IClientEndpoint, IClusterJoinLocal>, IClusterJoinLocal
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
            get
            {
                // The override is static and kept separately from the one in the remote wrapper,
                // so setting one does not change the other.
                return ClusterJoinLocalClientProxyWrapper.overrideStoreFrontVersion ?? FrameworkControllerBase.FrameworkVersion;
            }

            set
            {
                // Affects all local wrapper instances, including clients created later from them.
                ClusterJoinLocalClientProxyWrapper.overrideStoreFrontVersion = value;
            }
        }
        #endregion

        #region Constructors and Destructors

        /// <summary>   Constructor. </summary>
        ///
        /// <param name="clientEndpoint">   The client endpoint. </param>
        ///
        /// <exception cref="ArgumentNullException">    Thrown when the clientEndpoint is null. </exception>
        public ClusterJoinLocalClientProxyWrapper(IClientEndpoint clientEndpoint)
            : base(clientEndpoint)
        {
            // Checked after the base constructor has already received the endpoint.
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
        protected override ClientBase<IClusterJoinLocal> CreateClient(IClientEndpoint endpoint)
        {
            // Setup a header containing the StoreFront version
            var addressHeader = AddressHeader.CreateAddressHeader(ClusterJoinLocalClientProxyWrapper.VersionNameKey, "http://localhost/Obrotro/DeliveryServices/ClusterService", this.StoreFrontVersion.ToString());

            // The version header goes out on the named-pipe messages too, matching the remote
            // proxy.
            return new ClusterJoinLocalClientProxy(endpoint.GetBinding(), new EndpointAddress(endpoint.Uri, addressHeader));
        }
        #endregion

        /// <summary>   Dispose. </summary>
        public void Dispose()
        {
        }

        #region IClusterJoinLocal Members

        /// <summary>   Start the cluster join process. </summary>
        ///
        /// <param name="joinRequest">  The details of the cluster to be joined. </param>
        ///
        /// <returns>   Status after the method returns. </returns>
        public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
        {
            // The proxy starts as null so that the finally block can skip closing it when
            // acquisition fails.
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.StartJoinCluster(joinRequest);
            }
            catch (FaultException ex)
            {
                // Only service faults are wrapped. Pipe and timeout errors reach the caller
                // unchanged.
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::StartJoinCluster] The following WCF fault occurred: {0}", ex);
                throw new ClusterException(Resources.StartJoinCluster_Exception_Message, ex);
            }
            finally
            {
                // The proxy is closed or aborted after every call, so none is left open.
                ClusterJoinLocalClientProxyWrapper.CloseConnection(clientProxy, "StartJoinCluster");
            }
        }

        /// <summary>   Gets the join status. </summary>
        ///
        /// <returns>   The join status. </returns>
        public ClusterJoinResponse GetJoinStatus()
        {
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.GetJoinStatus();
            }
            catch (FaultException ex)
            {
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::GetJoinStatus] The following WCF fault occurred: {0}", ex);
                // GetStatus_Exception_Message reads as a service-state failure, not a join
                // failure.
                throw new ClusterException(Resources.GetStatus_Exception_Message, ex);
            }
            finally
            {
                ClusterJoinLocalClientProxyWrapper.CloseConnection(clientProxy, "GetJoinStatus");
            }
        }

        /// <summary>   Gets the cluster passcode. </summary>
        ///
        /// <returns>   The passcode. </returns>
        public ClusterPasscodeResponse GetPasscode()
        {
            ClusterJoinLocalClientProxy clientProxy = null;
            try
            {
                clientProxy = (ClusterJoinLocalClientProxy)this.GetClientProxy(this.ClientSettings);
                return clientProxy.GetPasscode();
            }
            catch (FaultException ex)
            {
                Logger.TraceError("[ClusterJoinLocalClientProxyWrapper::GetPasscode] The following WCF fault occurred: {0}", ex);
                // The fault is kept as the inner exception, so the service detail survives the
                // wrapping.
                throw new ClusterException(Resources.GetPasscode_Exception_Message, ex);
            }
            finally
            {
                ClusterJoinLocalClientProxyWrapper.CloseConnection(clientProxy, "GetPasscode");
            }
        }
        #endregion

        /// <summary>   Closes the connection. </summary>
        ///
        /// <param name="clientProxy">  The proxy to close. </param>
        /// <param name="proxyMethod">  The proxy method. </param>
        private static void CloseConnection(ICommunicationObject clientProxy, string proxyMethod)
        {
            if (clientProxy != null)
            {
                try
                {
                    // Close on a faulted channel would throw, so a faulted channel is aborted
                    // instead.
                    if (clientProxy.State == CommunicationState.Faulted)
                    {
                        Logger.TraceVerbose("[ClusterJoinLocalClientProxyWrapper::{0}] Aborting proxy", proxyMethod);
                        clientProxy.Abort();
                    }
                    else
                    {
                        Logger.TraceVerbose("[ClusterJoinLocalClientProxyWrapper::{0}] Closing proxy", proxyMethod);
                        clientProxy.Close();
                    }
                }
                catch (Exception)
                {
                    // Abort follows any close failure, so cleanup never raises over the call's own
                    // exception.
                    Logger.TraceWarning("[ClusterJoinLocalClientProxyWrapper::{0}] Caught proxy close exception, aborting, state is {1}", proxyMethod, clientProxy.State);
                    clientProxy.Abort();
                }
            }
        }
    }
}
