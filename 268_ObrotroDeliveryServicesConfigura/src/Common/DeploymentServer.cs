using System;

namespace Obrotro.DeliveryServices.ConfigurationApi.Data.Common
{
    /// <summary>
    /// Represents a server that's part of a deployment.
    /// </summary>
    [Serializable]
    public class DeploymentServer
    {
        /// <summary>
        /// The server's host name.
        /// </summary>
        public string hostName { get; set; }
    }
}
