using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using Obrotro.StoreFrontConfiguration.Logging;

namespace Obrotro.StoreFront.Model.WindowsServices.ConfigurationReplication
{
    /// <summary>
    /// A .NET class representing the configuration of a StoreFront configuration replication service.
    /// </summary>
    public class ConfigurationReplicationService : StoreFrontWindowsService
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationReplicationService class.
        /// </summary>
        /// <param name="configuration">The Configuration to be associated with the new model.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="featureInstanceId">The feature instance identifier.</param>
        public ConfigurationReplicationService(Configuration configuration, System.Guid tenantId, System.Guid featureInstanceId)
            : base(configuration, tenantId, featureInstanceId)
        {
        }
    }
}
