/*
 * Registers the service monitor's WCF control in the Windsor container under a fixed name.
 * RegisterComponents finds the matching control settings, parses the monitor settings and builds a
 * timer factory and a service info provider. It then registers a factory method that wraps a
 * ServiceMonitor over those parts in a ServiceImpl. The pre- and post-registration hooks do
 * nothing.
 */
namespace Obrotro.DeliveryServices.ServiceMonitor.Service
{
    using System.Linq;
    using System.ServiceModel;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.ServiceMonitor.Configuration;
    using Obrotro.DeliveryServices.ServiceMonitor.Interfaces;
    using Obrotro.DeliveryServices.ServiceMonitor.Monitor;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// Registers service in dependency container
    /// </summary>
    public class ServiceMonitorStartupModule : IStartupModule
    {
        /// <summary>
        /// Used twice: to pick this service's entry from the control settings list by Name, and as
        /// the name of the registered component.
        /// </summary>
        public const string ServiceName = "serviceMonitorService";

        /// <summary>
        /// Register component(s) in dependency container
        /// </summary>
        public void RegisterComponents()
        {
            TraceHelper.Tracer.WriteVerbose("[StartupModule::RegisterComponents] Registering WCF services");

            var container = WindsorServiceLocatorInitializer.Locator.Container;
            var settingsList = ServiceLocation.GetInstance<ServiceControlsSettings>();

            TraceHelper.Tracer.WriteVerbose("[StartupModule::RegisterComponents] {0} services found", settingsList.Count);

            // Yields null when no entry has this name, and that value is passed to ServiceImpl
            // unchanged.
            var settings = settingsList.FirstOrDefault(s => s.Name == ServiceMonitorStartupModule.ServiceName);
            // These objects are created once, here, and captured by the factory lambda below, so
            // every ServiceImpl it builds shares them.
            var monitorSettings = new ServiceMonitorSettingsParser().CreateSettings();
            ITimerFactory timerFactory = new SystemTimerFactory();
            IServiceInfoProvider serviceInfoProvider = new ServiceControllerInfoProvider();
            // The component which monitors services. This service consumes and exposes status of monitored services.

            container.Register(Component.For<IWcfServiceControl>().Named(ServiceName).UsingFactoryMethod(() => new ServiceImpl(settings, new ServiceMonitor(monitorSettings.ServiceNames, timerFactory, serviceInfoProvider))));
        }

        /// <summary>
        /// Called before <see cref="RegisterComponents"/> gets called
        /// </summary>
        public void PreRegisterComponents()
        {
        }
        /// <summary>
        /// Called after <see cref="RegisterComponents"/> gets called
        /// </summary>
        public void PostRegisterComponents()
        {
        }
    }
}
