namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    /// <summary>
    /// Contains the constants used for cluster configuration.
    /// </summary>
    public static class Constants
    {
       
        /// <summary>
        /// Defines scheme for DNS communication.
        /// </summary>
        public const string UriSchemeHttp = "http";

        /// <summary>
        /// Gets the secure scheme for DNS communication.
        /// </summary>
        public const string UriSchemeHttps = "https";

        #region Constants that serve as node names in the deliveryServices.config file

        /// <summary>
        /// The name of the SyncInformation element. 
        /// </summary>
        public const string SyncInformationElementName = "syncInformation";

        /// <summary>
        /// The name of the Members element. This is a collection of member elements.
        /// </summary>
        public const string MembersCollectionElementName = "members";

        /// <summary>
        /// The name of a single member element.
        /// </summary>
        public const string MemberElementName = "member";

        /// <summary>
        /// The name of a the hostname attribute on a member element.
        /// </summary>
        public const string HostnameAttributeName = "hostname";

        /// <summary>
        /// The name of a the server name attribute on a member element.
        /// </summary>
        public const string ServerNameAttributeName = "servername";

        /// <summary>
        /// The name of a the certificate thumbprint attribute on a member element.
        /// </summary>
        public const string CertificateThumbprintAttributeName = "certificateThumbprint";

        /// <summary>
        /// The name of a the live attribute on a member element.
        /// </summary>
        public const string IsLiveAttributeName = "isLive";

        /// <summary>
        /// The name of the address attribute on a cluster element.
        /// </summary>
        public const string AddressAttributeName = "clusterAddress";

        /// <summary>
        /// The name of the cluster element.
        /// </summary>
        public const string ClusterElementName = "cluster";

        /// <summary>
        /// The name of the deliveryservices cluster section.
        /// </summary>
        public const string DeliveryServicesClusterSection = "obrotro.deliveryservices/clusterInformation";

        /// <summary>
        /// The name of the deliveryservices config group.
        /// </summary>
        public const string DeliveryServicesGroupName = "obrotro.deliveryservices";

        /// <summary>
        /// The name of the deliveryservices config section.
        /// </summary>
        public const string DeliveryServicesSectionName = "clusterInformation";

        /// <summary>
        /// The default cluster address.
        /// </summary>
        public const string DefaultClusterAddress = "http://localhost";

        /// <summary>
        /// Gets the cluster configuration file name.
        /// </summary>
        public const string DeliveryServicesClusterConfigFileName = "Obrotro.DeliveryServices.ClusterManagement.Configuration.dll.config";

        #endregion
    }
}
