using Obrotro.DeliveryServices.ServiceLocator;

namespace Obrotro.DeliveryServices.CloudServices.Interfaces
{
    //DaaS change to fetch feature toggle service when available else null instance is returned
    public static class FeatureCanaryFactory
    {
        /// <summary>
        /// Never returns null, so callers can use the result without a null check.
        /// </summary>
        public static IFeatureCanary Create()
        {
            var client = ServiceLocation.GetInstanceOrDefault<IFeatureCanary>();
            return client ?? new NullFeatureCanary();
        }
    }
}
