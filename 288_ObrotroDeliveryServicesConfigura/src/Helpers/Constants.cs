namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    /// <summary>A set of constants that control the web service</summary>
    internal class Constants
    {
        /// <summary> The version header name key. </summary>
        public const string VersionNameKey = "DeliveryServicesVersion";

        /// <summary> The hostname header name key. </summary>
        public const string HostNameKey = "DeliveryServicesHostname";

        /// <summary> The hostname header namespace </summary>
        public const string HostHeaderNamespace = "http://Obrotro/DeliveryServices/ConfigurationReplication/";
    }
}
