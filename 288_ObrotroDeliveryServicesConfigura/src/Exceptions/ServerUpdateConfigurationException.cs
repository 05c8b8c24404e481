/*
 * Exception that can record the remote endpoint involved. The endpoint is stored as a string in
 * the exception's Data dictionary under the RemoteEndpoint key.
 */
namespace Obrotro.DeliveryServices.ConfigurationReplication.Exceptions
{
    using System;

    [Serializable]
    public class ServerUpdateConfigurationException : Exception
    {
        private const string RemoteEndpointKey = "RemoteEndpoint";

        /// <summary>
        ///     Gets or sets the remote endpoint that caused this exception
        /// </summary>
        public string RemoteEndpoint
        {
            get
            {
                // Null when no endpoint was supplied, or when the stored value is not a string.
                string remoteEndpoint = Data[RemoteEndpointKey] as string;
                return remoteEndpoint;
            }
            set { Data[RemoteEndpointKey] = value; }
        }

        public ServerUpdateConfigurationException()
        {
        }

        /// <summary>
        /// The two overloads taking remoteEndpoint set it after the base constructor runs; the
        /// other overloads leave it unset.
        /// </summary>
        public ServerUpdateConfigurationException(string remoteEndpoint, string message, Exception innerException)
            : base(message, innerException)
        {
            RemoteEndpoint = remoteEndpoint;
        }

        public ServerUpdateConfigurationException(string remoteEndpoint, string message)
            : base(message)
        {
            RemoteEndpoint = remoteEndpoint;
        }

        public ServerUpdateConfigurationException(string message)
            : base(message)
        {
        }

        public ServerUpdateConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
