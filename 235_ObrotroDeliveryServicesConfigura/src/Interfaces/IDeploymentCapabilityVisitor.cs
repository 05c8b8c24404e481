using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces
{
    /// <summary>
    ///     This is the interface that all capability visitors should implement.
    /// </summary>
    public interface IDeploymentCapabilityVisitor
    {
        /// <summary>
        ///     Gets the capability for the service.
        /// </summary>
        /// <param name="management">The framework management.</param>
        /// <returns>The capability for a service.</returns>
        DeploymentCapability GetCapability(IFrameworkManagement management);
    }
}
