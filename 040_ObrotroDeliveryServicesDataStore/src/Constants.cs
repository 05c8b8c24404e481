using System;

namespace Obrotro.DeliveryServices.DataStore.Contract
{
    /// <summary>
    ///  Constant values relevant to Data Store Contract
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Uri format to reach Obrotro Z-3  PSDS (proxy to CDS) from Obrotro Z-1 PSDS (proxy from older CDS clients).
        /// First placeholder is that of triton http port
        /// </summary>
        public const string Z3ServiceUriFormat = "http://{0}/Obrotro/DeliveryServices/DataStore";
        /// <summary>
        /// Uri format to connect to Obrotro Z-1 PSDS (Proxy to default Data Store)
        /// First placeholder is that of self machine name
        /// </summary>
        public const string ServiceUriFormat = "net.tcp://{0}/Obrotro/DataStore";
    }
}
