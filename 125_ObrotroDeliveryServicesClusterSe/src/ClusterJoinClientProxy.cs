namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.ClusterService.Contract;
    
    /// <summary>   A cluster join client proxy. </summary>
    public class ClusterJoinClientProxy : ClientBase<IClusterJoin>, IClusterJoin
    {
        /// <summary>   Constructor. </summary>
        public ClusterJoinClientProxy()
        {
        }

        /// <summary>   Constructor. </summary>
        ///
        /// <param name="binding">          The binding. </param>
        /// <param name="endpointAddress">  The endpoint address. </param>
        public ClusterJoinClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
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
            // Channel calls raise FaultException for service faults, and the wrapper is what
            // translates them.
            return this.Channel.DoAuthorization(clusterRequest);
        }

        /// <summary>   Gets the joiner's cluster details. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of security to retrieve details. </param>
        ///
        /// <returns>   Information about the cluster, this machine and its potential joiners. </returns>
        public ClusterDetailsResponse GetClusterDetails(ClusterDetailsRequest clusterRequest)
        {
            // Passes straight through to the channel, with no handling of its own.
            return this.Channel.GetClusterDetails(clusterRequest);
        }

        /// <summary>   Confirm the setup created for the joiner by the host. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of successful setup for the joiner. </param>
        ///
        /// <returns>   Information that can be used to start the BackupRestoreService. </returns>
        public ClusterConfirmResponse ConfirmJoinerSetup(ClusterConfirmRequest clusterRequest)
        {
            // Passes straight through to the channel, with no handling of its own.
            return this.Channel.ConfirmJoinerSetup(clusterRequest);
        }

        /// <summary>   Confirm that the joiner has completed configuration. </summary>
        ///
        /// <param name="clusterRequest">   Confirmation of successful setup for the joiner. </param>
        ///
        /// <returns>   Information that can be used to start the BackupRestoreService. </returns>
        public ClusterResponse ConfirmSetupComplete(ClusterCompleteRequest clusterRequest)
        {
            // Passes straight through to the channel, with no handling of its own.
            return this.Channel.ConfirmSetupComplete(clusterRequest);
        }
        #endregion
    }
}
