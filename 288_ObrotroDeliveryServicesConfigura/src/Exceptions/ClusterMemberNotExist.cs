/*
 * Exception naming a cluster member host. The host name is kept in the exception's Data dictionary
 * under a fixed key, so it goes wherever the exception's Data goes.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class ClusterMemberNotExist : Exception
    {
        private const string ClusterHostnameKey = "ClusterMemberHostname";

        /// <summary>
        ///     Gets or sets the host name of the cluster member that caused this exception
        /// </summary>
        public string ClusterMemberHostname
        {
            get
            {
                // The as cast yields null when no host name was set, or when a value that is not a
                // string sits under the key.
                string clusterMemberHostname = Data[ClusterHostnameKey] as string;
                return clusterMemberHostname;
            }
            set { Data[ClusterHostnameKey] = value; }
        }

        public ClusterMemberNotExist()
        {
        }

        /// <summary>
        /// The hostname overloads store the name after the base constructor has set the message and
        /// inner exception; the other overloads leave it unset.
        /// </summary>
        public ClusterMemberNotExist(string hostname, string message, Exception innerException)
            : base(message, innerException)
        {
            ClusterMemberHostname = hostname;
        }

        public ClusterMemberNotExist(string hostname, string message)
            : base(message)
        {
            ClusterMemberHostname = hostname;
        }

        public ClusterMemberNotExist(string message)
            : base(message)
        {
        }

        public ClusterMemberNotExist(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
