/*
 * Registers the local cluster-join WCF service with the Windsor container, building it from the
 * service-control settings entry named by ServiceName; the pre- and post-registration hooks do
 * nothing.
 */
namespace Obrotro.DeliveryServices.ClusterService.Service
{
    using System.Linq;

    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    public class LocalServiceStartupModule : IStartupModule
    {
        public const string ServiceName = "clusterJoinServiceLocal";

        public void RegisterComponents()
        {
            Logger.TraceVerbose("[LocalHostingServiceStartupModule::RegisterComponents] Registering WCF services");

            var windsor = WindsorServiceLocatorInitializer.Locator.Container;

            var services = ServiceLocation.GetInstance<ServiceControlsSettings>();
            Logger.TraceVerbose("[LocalHostingServiceStartupModule::RegisterComponents] {0} services found", services.Count);

            // Yields null when no entry has this name; the ServiceLocalImpl constructor reads
            // settings.Endpoint, so that case fails when the component is created.
            var settings = services.FirstOrDefault(s => s.Name == ServiceName);

            // The factory lambda runs when Windsor resolves the component, not here.
            windsor.Register(
                Component.For<IWcfServiceControl>()
                    .Named(ServiceName)
                    .UsingFactoryMethod(() => new ServiceLocalImpl(settings)));
        }

        public void PreRegisterComponents()
        {
        }

        public void PostRegisterComponents()
        {
        }
    }
}
