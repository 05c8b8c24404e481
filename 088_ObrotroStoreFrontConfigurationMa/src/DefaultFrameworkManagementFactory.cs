/*
 * Builds a FrameworkManagement around the framework controller from the DSRegistry registry, and
 * makes a new instance on every Create call.
 */
namespace Obrotro.StoreFront.ConfigurationManager
{
    using Obrotro.DeliveryServices.Framework.Install;

    using Obrotro.StoreFront.ConfigurationManager.Interfaces;
    using Obrotro.StoreFrontConfiguration.Interfaces;

    public class DefaultFrameworkManagementFactory : IFrameworkManagementFactory
    {
        public IFrameworkManagement Create()
        {
            return new FrameworkManagement(DSRegistry.GetRegistry().FrameworkController);
        }
    }
}
