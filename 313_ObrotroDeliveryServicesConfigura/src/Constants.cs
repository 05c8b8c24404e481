// ReSharper disable InconsistentNaming
namespace Obrotro.DeliveryServices.ConfigurationReplication.Contract
{
    /// <summary>
    /// Configuration Replication Service Constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// The Obrotro Delivery Services Configuration Replication Service uses two endpoints.
        /// HTTP for CDS 3.0 to CDS 4.0 communication only and Net.Tcp for CDS 3.0 to CDS 3.0 and CDS 4.0 communication.
        /// </summary>
        public const string Z3ServiceUriFormat = "http://{0}/Obrotro/DeliveryServices/ConfigurationReplication";

        /// <summary>
        /// Net.Tcp endpoint uri string format
        /// </summary>
        public const string ServiceUriFormat = "net.tcp://{0}/Obrotro/ConfigurationReplication";
    }
    // ReSharper restore InconsistentNaming
}
