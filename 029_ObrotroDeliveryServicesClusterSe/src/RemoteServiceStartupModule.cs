/*
 * Registers the remote cluster-join WCF service with the Windsor container under ServiceName,
 * using the matching service-control settings entry. It mirrors the local module except for the
 * name and the ServiceImpl type it builds, and its pre- and post-registration hooks do nothing.
 */
namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System.Linq;

    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    public class RemoteServiceStartupModule : IStartupModule
    {
        public const string ServiceName = "clusterJoinService";

        public void RegisterComponents()
        {
            Logger.TraceVerbose("[RemoteServiceStartupModule::RegisterComponents] Registering WCF services");

            var windsor = WindsorServiceLocatorInitializer.Locator.Container;

            var services = ServiceLocation.GetInstance<ServiceControlsSettings>();
            Logger.TraceVerbose("[RemoteServiceStartupModule::RegisterComponents] {0} services found", services.Count);

            // Null when no entry is named clusterJoinService; the value is captured by the factory
            // below and handed to ServiceImpl without a check.
            var settings = services.FirstOrDefault(s => s.Name == ServiceName);

            windsor.Register(
                Component.For<IWcfServiceControl>()
                    .Named(ServiceName)
                    .UsingFactoryMethod(() => new ServiceImpl(settings)));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }
    }
}
