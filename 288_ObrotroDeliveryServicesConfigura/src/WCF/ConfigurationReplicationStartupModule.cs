namespace Obrotro.DeliveryServices.ConfigurationReplication.WCF
{
    using Castle.MicroKernel.Registration;
    using Obrotro.DeliveryServices.ServiceHosting.WindowsServiceHostingApi;
    using Obrotro.DeliveryServices.ServiceLocator;
    using Obrotro.DeliveryServices.WindsorServiceLocator;

    /// <summary>
    /// The service host's module for configuration replication (named by the feature's ConfigurationReplication.merge.xml):
    /// registers the replication controller and opens the replication service once all modules have registered.
    /// </summary>
    public class ConfigurationReplicationStartupModule : IStartupModule
    {
        public void PreRegisterComponents()
        {
        }

        public void RegisterComponents()
        {
            WindsorServiceLocatorInitializer.Locator.Container.Register(
                Component.For<ConfigurationReplicationController>().Named("configurationReplicationController"));
        }

        public void PostRegisterComponents()
        {
            ServiceLocation.GetInstance<ConfigurationReplicationController>().StartService();
        }
    }
}
