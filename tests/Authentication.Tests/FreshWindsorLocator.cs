using System.Reflection;
using Obrotro.DeliveryServices.WindsorServiceLocator;

namespace Authentication.Tests
{
    /// <summary>
    /// Gives a startup module's test a new Windsor container (as Web.Tests' FreshWindsorLocator): the locator's
    /// container is process-wide, and the modules register fixed component names.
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
