// Stand-in for ServiceLocation of the suite's Obrotro.DeliveryServices.ServiceLocator assembly (not in
// the repository): resolving a named registration, or default(T), through the host's provider.
namespace Obrotro.DeliveryServices.ServiceLocator
{
    using CommonServiceLocator;

    public static partial class ServiceLocation
    {
        /// <summary>
        /// The service registered under the given name, or default(T) when there is no locator or no such service.
        /// </summary>
        public static T GetInstanceOrDefault<T>(string key)
        {
            if (!Exists)
            {
                return default(T);
            }

            try
            {
                return ServiceLocator.Current.GetInstance<T>(key);
            }
            catch (System.Exception e) when (e is ActivationException || e.GetType().Name == "ComponentNotFoundException")
            {
                return default(T);
            }
        }
    }
}
