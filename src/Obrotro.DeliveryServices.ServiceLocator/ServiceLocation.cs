// Stand-in for ServiceLocation of the suite's Obrotro.DeliveryServices.ServiceLocator assembly (not in
// the repository): the static entry the parts resolve services through, handing on to the
// CommonServiceLocator provider that the host sets (ServiceLocator.SetLocatorProvider).
namespace Obrotro.DeliveryServices.ServiceLocator
{
    using CommonServiceLocator;

    public static partial class ServiceLocation
    {
        /// <summary>
        /// True once the host has set a locator provider.
        /// </summary>
        public static bool Exists
        {
            get { return ServiceLocator.IsLocationProviderSet; }
        }

        /// <summary>
        /// The registered service, or default(T) when there is no locator or no such service.
        /// </summary>
        public static T GetInstanceOrDefault<T>()
        {
            if (!Exists)
            {
                return default(T);
            }

            try
            {
                return ServiceLocator.Current.GetInstance<T>();
            }
            catch (System.Exception e) when (e is ActivationException || e.GetType().Name == "ComponentNotFoundException")
            {
                // Windsor's locator lets its not-found exception through unwrapped.
                return default(T);
            }
        }
    }
}
