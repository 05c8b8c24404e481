using System.Reflection;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Web.Tests
{
    /// <summary>
    /// Gives a startup module's test a new Windsor container: the locator's container is process-wide, and the
    /// modules register fixed component names, so a second module test in the same run would clash.
    /// </summary>
    internal static class FreshWindsorLocator
    {
        public static void Initialize()
        {
            typeof(WindsorServiceLocatorInitializer).GetField("locator", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, new Obrotro.DeliveryServices.WindsorServiceLocator.WindsorServiceLocator());
            WindsorServiceLocatorInitializer.Initialize();
        }
    }
}
