// Stand-in for Microsoft.Practices.ServiceLocation (CommonServiceLocator 1.x, not served): the old names
// the parts compile against, handing on to the served CommonServiceLocator 2.0.5, so that a provider set
// here is the one CommonServiceLocator.ServiceLocator.Current (and the suite's ServiceLocation) answers with.
namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The service locator contract; its members are those of CommonServiceLocator.IServiceLocator.
    /// </summary>
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }

    /// <summary>
    /// Returns the current service locator.
    /// </summary>
    public delegate IServiceLocator ServiceLocatorProvider();

    public static class ServiceLocator
    {
        /// <summary>
        /// Sets the provider that CommonServiceLocator.ServiceLocator.Current calls; null clears it.
        /// </summary>
        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(newProvider == null ? null : new CommonServiceLocator.ServiceLocatorProvider(() => newProvider()));
        }
    }
}
