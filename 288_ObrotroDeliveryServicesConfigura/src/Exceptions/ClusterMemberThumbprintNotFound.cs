/*
 * Exception about a cluster member whose thumbprint was not found. It records that member's host
 * name in the exception's Data dictionary rather than in a field.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class ClusterMemberThumbprintNotFound : Exception
    {
        private const string ClusterHostnameKey = "ClusterMemberHostname";

        /// <summary>
        ///     Gets or sets the host name of the cluster member that caused this exception
        /// </summary>
        public string ClusterMemberHostname
        {
            get
            {
                // Returns null when no name has been stored, or when the key holds something other
                // than a string.
                string clusterMemberHostname = Data[ClusterHostnameKey] as string;
                return clusterMemberHostname;
            }
            set { Data[ClusterHostnameKey] = value; }
        }

        public ClusterMemberThumbprintNotFound()
        {
        }

        /// <summary>
        /// Only the two overloads taking a hostname set ClusterMemberHostname; the rest carry just
        /// a message and an optional inner exception.
        /// </summary>
        public ClusterMemberThumbprintNotFound(string hostname, string message, Exception innerException)
            : base(message, innerException)
        {
            ClusterMemberHostname = hostname;
        }

        public ClusterMemberThumbprintNotFound(string hostname, string message)
            : base(message)
        {
            ClusterMemberHostname = hostname;
        }

        public ClusterMemberThumbprintNotFound(string message)
            : base(message)
        {
        }

        public ClusterMemberThumbprintNotFound(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
