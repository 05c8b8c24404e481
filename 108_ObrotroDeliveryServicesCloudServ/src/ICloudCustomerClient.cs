/*
 * Declares two asynchronous overloads taking a cloud customer and a feature canary, keyed by
 * integer store id or host string.
 */
using Obrotro.StoreFrontConfiguration.Interfaces;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    public interface ICloudCustomerClient
    {
        /// <summary>
        /// Both return a plain Task, so no value comes back.
        /// </summary>
        Task GetAsync(int storeId, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient);

        Task GetAsync(string hostbase, ICloudCustomer cloudCustomer, IFeatureCanary canaryClient);
    }
}
