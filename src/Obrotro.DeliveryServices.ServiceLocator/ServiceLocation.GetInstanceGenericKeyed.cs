// Stand-in for ServiceLocation of the suite's Obrotro.DeliveryServices.ServiceLocator assembly (not in
// the repository): resolving a named registration by its static type, handing on to the host's provider.
namespace Obrotro.DeliveryServices.ServiceLocator
{
    using CommonServiceLocator;

    public static partial class ServiceLocation
    {
        /// <summary>
        /// The registration of the service type under the given name; throws when the locator has none.
        /// </summary>
        public static T GetInstance<T>(string key)
        {
            return ServiceLocator.Current.GetInstance<T>(key);
        }
    }
}
