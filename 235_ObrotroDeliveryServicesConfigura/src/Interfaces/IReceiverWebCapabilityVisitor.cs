using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
using Obrotro.StoreFront.Model.ReceiverForWeb;
using Obrotro.StoreFront.Model.Store;
using Obrotro.StoreFrontConfiguration.Interfaces;

namespace Obrotro.DeliveryServices.ConfigurationApi.Provider.Interfaces
{
    /// <summary>
    ///     Interface defining the contract for a service visitor interface.
    /// </summary>
    public interface IReceiverWebCapabilityVisitor
    {
        /// <summary>
        ///     Gets the capability.
        /// </summary>
        /// <param name="management">The management.</param>
        /// <param name="store">The store.</param>
        /// <param name="receiverService">The receiver service.</param>
        /// <returns>The capability for the service given.</returns>
        DeploymentCapability GetCapability(IFrameworkManagement management, StoreService store,
            WebReceiverService receiverService);
    }
}
