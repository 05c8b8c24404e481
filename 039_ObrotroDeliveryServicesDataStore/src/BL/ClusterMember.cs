namespace Obrotro.DeliveryServices.DataStore.BL
{
    /// <summary>
    /// A server of the cluster as the cluster management file lists it.
    /// </summary>
    public class ClusterMember
    {
        /// <summary>
        /// Gets or sets the host name the member's DataStore service is reached at.
        /// </summary>
        public string Hostname { get; set; }

        /// <summary>
        /// Gets or sets the member's machine name, from which its service key is hashed.
        /// </summary>
        public string ServerName { get; set; }
    }
}
