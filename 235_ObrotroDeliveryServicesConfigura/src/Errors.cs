// The error texts of the configuration API's summary (Errors.resx beside this file), read by SdkDeploymentDataProvider.
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    using System.Resources;

    /// <summary>
    /// Looks up the error messages of the deployment summary.
    /// </summary>
    internal static class Errors
    {
        private static readonly ResourceManager ResourceManager =
            new ResourceManager("Obrotro.DeliveryServices.ConfigurationApi.Provider.Errors", typeof(Errors).Assembly);

        internal static string ConfigurationReplicationNotRunning
        {
            get { return ResourceManager.GetString("ConfigurationReplicationNotRunning"); }
        }

        internal static string ConfigurationReplicationCommunicationError
        {
            get { return ResourceManager.GetString("ConfigurationReplicationCommunicationError"); }
        }
    }
}
