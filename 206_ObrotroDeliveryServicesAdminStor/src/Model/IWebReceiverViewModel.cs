using Obrotro.DeliveryServices.Admin.WebReceiver.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// Interface for a web receiver viewmodel
    /// </summary>
    public interface IWebReceiverViewModel : Utils.IServiceSummary
    {
        /// <summary>
        /// Site summary
        /// </summary>
        WebReceiverSiteSummary SiteSummary { get; }
    }
}
