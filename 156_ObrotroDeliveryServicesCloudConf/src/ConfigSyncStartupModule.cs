namespace Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service
{
    using System.Diagnostics;
    using System.Linq;
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.BL;
    using Obrotro.DeliveryServices.Cloud.ConfigurationSync.Service.Clients;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHost.Configuration.Model;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// Registers the configuration sync service with the service host, with the process priority
    /// and timer settings of the host's appSettings.
    /// </summary>
    public class ConfigSyncStartupModule : IStartupModule
    {
        public const string ServiceName = "configurationSyncService";

        public void PreRegisterComponents()
        {
        }

        public void RegisterComponents()
        {
            var syncSettings = ConfigSyncSettings.ReadFromConfig();
            Process.GetCurrentProcess().PriorityClass = syncSettings.Priority;

            var settings = ServiceLocation.GetInstance<ServiceControlsSettings>().FirstOrDefault(s => s.Name == ServiceName);
            WindsorServiceLocatorInitializer.Locator.Container.Register(Component.For<IWcfServiceControl>().Named(ServiceName)
                .UsingFactoryMethod(() => new SyncService(settings, syncSettings, new ConfigSyncService(MultiTenantShardClientFactory.GetClient()))));
        }

        public void PostRegisterComponents()
        {
        }
    }
}
