using System.Configuration;
using Obrotro.StoreFrontConfiguration.Logging;

namespace Obrotro.StoreFront.Model.WindowsServices.Cluster
{
    /// <summary>
    /// A .NET class representing the configuration of the StoreFront cluster service
    /// </summary>
    public class ClusterService : StoreFrontWindowsService
    {
        /// <summary>
        /// Initializes a new instance of the ClusterService class.
        /// </summary>
        /// <param name="configuration">The Configuration to be associated with the new model.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="featureInstanceId">The feature instance identifier.</param>
        public ClusterService(Configuration configuration, System.Guid tenantId, System.Guid featureInstanceId)
            : base(configuration, tenantId, featureInstanceId)
        {
        }
    }
}
