// The suite's IDeploymentDataProvider (Obrotro.DeliveryServices.ConfigurationApi.Interfaces, held by no part):
// what 235's SdkDeploymentDataProvider offers the configuration API.
namespace Obrotro.DeliveryServices.ConfigurationApi.Interfaces
{
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Common;
    using Obrotro.DeliveryServices.ConfigurationApi.Data.Unauthenticated;

    /// <summary>
    /// Provides the deployment summary that the configuration API hands out to unauthenticated callers.
    /// </summary>
    public interface IDeploymentDataProvider
    {
        /// <summary>
        /// Gets the summary of the deployment, its stores and their web receiver sites.
        /// </summary>
        DeploymentResult<UnauthenticatedSummary> GetSummary();
    }
}
