// Stand-in for ServiceLocation of the suite's Obrotro.DeliveryServices.ServiceLocator assembly (not in
// the repository): resolving every registration of a service, handing on to the CommonServiceLocator
// provider that the host sets.
namespace Obrotro.DeliveryServices.ServiceLocator
{
    using System.Collections.Generic;
    using CommonServiceLocator;

    public static partial class ServiceLocation
    {
        /// <summary>
        /// Every registered service of the type; empty when there is none.
        /// </summary>
        public static IEnumerable<T> GetAllInstances<T>()
        {
            return ServiceLocator.Current.GetAllInstances<T>();
        }
    }
}
