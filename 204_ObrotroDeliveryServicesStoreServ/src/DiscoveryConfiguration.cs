using Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery;

namespace Obrotro.DeliveryServices.StoreServiceRecord.Web
{
    /// <summary>
    /// DiscoveryService represents the bundle of services required for the discovery
    /// </summary>
    public class DiscoveryConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets Disocvery Service Document
        /// </summary>
        public Discovery Discovery { get; set; }
        #endregion
    }
}
