namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    using System;

    /// <summary>
    /// Used to check Cluster Configuration Exeption.
    /// </summary>
    public class ClusterConfigurationException : System.Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterConfigurationException"/> class.
        /// </summary>
        /// <param name="message">
        /// A message about the exception.
        /// </param>
        public ClusterConfigurationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterConfigurationException"/> class.
        /// </summary>
        /// <param name="message">
        /// A message about the exception.
        /// </param>
        /// <param name="innerException">
        /// Gets the Exception instance that caused the current exception.
        /// </param>
        public ClusterConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
