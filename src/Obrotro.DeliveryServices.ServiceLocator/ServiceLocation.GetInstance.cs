// Stand-in for ServiceLocation of the suite's Obrotro.DeliveryServices.ServiceLocator assembly (not in
// the repository): resolving a service by its run-time type, handing on to the CommonServiceLocator
// provider that the host sets.
namespace Obrotro.DeliveryServices.ServiceLocator
{
    using System;
    using CommonServiceLocator;

    public static partial class ServiceLocation
    {
        /// <summary>
        /// The default registration of the service type; throws when the locator has none.
        /// </summary>
        public static object GetInstance(Type serviceType)
        {
            return ServiceLocator.Current.GetInstance(serviceType);
        }

        /// <summary>
        /// The registration of the service type under the given name; throws when the locator has none.
        /// </summary>
        public static object GetInstance(Type serviceType, string key)
        {
            return ServiceLocator.Current.GetInstance(serviceType, key);
        }
    }
}
