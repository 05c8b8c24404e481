/*
 * FeatureCanaryFactory falls back to this IFeatureCanary when none is registered, so every canary
 * reads as off.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    public class NullFeatureCanary : IFeatureCanary
    {
        public async Task<List<string>> GetAllFeatureCanaryAsync(string customerId)
        {
            // A new list on each call, so callers may modify it.
            return new List<string>();
        }

        public async Task<bool> IsCanaryEnabledAsync(string customerId, string name)
        {
            return false;
        }
    }
}
