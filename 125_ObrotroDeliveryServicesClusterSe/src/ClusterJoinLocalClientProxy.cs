namespace Obrotro.DeliveryServices.ClusterService.ClientProxy
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Obrotro.DeliveryServices.ClusterService.Contract;

    /// <summary>   A cluster join local client proxy. </summary>
    public class ClusterJoinLocalClientProxy : ClientBase<IClusterJoinLocal>, IClusterJoinLocal
    {
        /// <summary>   Constructor. </summary>
        public ClusterJoinLocalClientProxy()
        {
        }

        /// <summary>   Constructor. </summary>
        ///
        /// <param name="binding">          The binding. </param>
        /// <param name="endpointAddress">  The endpoint address. </param>
        public ClusterJoinLocalClientProxy(Binding binding, EndpointAddress endpointAddress)
            : base(binding, endpointAddress)
        {
        }

        /// <summary>   Start the cluster join process. </summary>
        ///
        /// <param name="joinRequest">  The details of the cluster to be joined. </param>
        ///
        /// <returns>   Status after the method returns. </returns>
        public ClusterResponse StartJoinCluster(ClusterJoinRequest joinRequest)
        {
            // Returns once the service replies, which may be before the join itself has finished.
            return this.Channel.StartJoinCluster(joinRequest);
        }

        /// <summary>   Gets the join status. </summary>
        ///
        /// <returns>   The join status. </returns>
        public ClusterJoinResponse GetJoinStatus()
        {
            // Asks the service for the current state of the join.
            return this.Channel.GetJoinStatus();
        }

        /// <summary>   Gets the cluster passcode. </summary>
        ///
        /// <returns>   The passcode. </returns>
        public ClusterPasscodeResponse GetPasscode()
        {
            // The passcode is returned exactly as the service sends it.
            return this.Channel.GetPasscode();
        }
    }
}
