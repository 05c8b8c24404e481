// ReSharper disable once CheckNamespace
namespace Obrotro.DeliveryServices.ConfigurationApi.Provider
{
    /// <summary>
    /// General error identifiers
    /// </summary>
    public class SdkDeploymentDataProviderErrors
    {
        /// <summary>
        /// Error Id for when there was a fatal exception in collection
        /// </summary>
        public const string FatalCollectionException = "DataCollectionFailed";

        /// <summary>
        /// Could not contact the service failure
        /// </summary>
        public const string ConfigurationReplicationNotRunningId = "ConfigReplicationNotRunning";

        /// <summary>
        /// Could not communicate with the service
        /// </summary>
        public const string ConfigurationReplicationCommunicationId = "ConfigReplicationComms";
    }
}
