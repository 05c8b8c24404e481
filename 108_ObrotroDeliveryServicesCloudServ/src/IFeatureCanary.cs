/*
 * Declares per-customer canary feature queries; NullFeatureCanary answers them with an empty list
 * and false.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    public interface IFeatureCanary
    {
        Task<List<string>> GetAllFeatureCanaryAsync(string customerId);

        Task<bool> IsCanaryEnabledAsync(string customerId, string name);
    }
}
