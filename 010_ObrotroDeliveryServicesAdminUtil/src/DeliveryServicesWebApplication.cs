using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    /// <summary>
    /// DeliveryServicesWebApplication - Web service model that extends IISSiteDetails to add Delivery Services specific details
    /// </summary>
    public class DeliveryServicesWebApplication : IISSiteDetails
    {
        /// <summary>
        /// Plain settable value; nothing in this class fills or checks it.
        /// </summary>
        public string DeployFolder { get; set; }
    }
}
