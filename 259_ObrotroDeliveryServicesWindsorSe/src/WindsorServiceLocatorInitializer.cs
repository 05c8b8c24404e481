/*
 * Holds one process-wide WindsorServiceLocator, built from the "container" config section when
 * this class is first used, and plugs it into the CommonServiceLocator. Initialize must run before
 * ServiceLocator.Current is read, and every provider call returns that same instance.
 */
namespace Obrotro.DeliveryServices.WindsorServiceLocator
{
    using Microsoft.Practices.ServiceLocation;

    /// <summary>
    /// Provides Service Locator initialization with a Windsor container.
    /// </summary>
    public static class WindsorServiceLocatorInitializer
    {
        #region fields
        private static readonly WindsorServiceLocator locator = new WindsorServiceLocator();
        #endregion
        #region properties
        public static WindsorServiceLocator Locator
        {
            get
            {
                return locator;
            }
        }
        #endregion
        #region methods
        public static void Initialize()
        {
            ServiceLocator.SetLocatorProvider(GetProvider());
        }

        private static ServiceLocatorProvider GetProvider()
        {
            return () => Locator;
        }
        #endregion
    }
}
